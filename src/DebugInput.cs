/*
 * Component holding an input field and a text label, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
	public class DebugInput : MonoBehaviour {
	
		public InputField input;
		public Text label;
	}
}
