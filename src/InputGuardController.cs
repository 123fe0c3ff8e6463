/*
 * Raises this view's canvas to sorting order 15102 on Awake, above every other canvas order set
 * here.
 */
namespace Jalsato.Service.Noraneco {
	using UnityEngine;

	public class InputGuardController : NoranecoViewController {
		public InputGuardController() {
		}

		protected override void Awake() {
			base.Awake();
			GetComponent<Canvas>().sortingOrder = 15102;
		}
	}
}
