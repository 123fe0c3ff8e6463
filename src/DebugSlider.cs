/*
 * Copies the slider's current value into a text label whenever OnValueChange is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class DebugSlider : MonoBehaviour
	{
		public Slider input;
		public Text label;
		public Text currentValue;

		public void OnValueChange()
		{
			currentValue.text = input.value.ToString();
		}
	}
}
