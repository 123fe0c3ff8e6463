/*
 * Pairs a UI toggle with its label for DebugSettingWindow to read.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class DebugToggle : MonoBehaviour
	{
		public Toggle toggle;
		public Text label;
	}
}
