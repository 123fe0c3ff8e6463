/*
 * Shows a download confirmation with caller-supplied texts, and yes and no buttons wired to the
 * given callbacks.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSDataDownloadWidget : Widget
	{
		public CommonButtonWidget no;
		public CommonButtonWidget yes;
		public UIImage underLine;
		public UIImage bg;
		public UIText fileSize;
		public UIText attention;
		public UIText description;
		public UIText caution;

		public void OnEntryAnimation() {
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation() {
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(string attention, string description, string fileSize, string caution, System.Action onOk, System.Action onNo) {
			
			yes.button.onUpAction = onOk;
			
			// A null onNo hides the no button, leaving a single yes button. onOk is assigned even
			// when it is null.
			if ( onNo == null ) {
				no.gameObject.SetActive (false);
			} else {
				no.button.onUpAction = onNo;
			}

			this.caution.text = caution;

			this.attention.text = attention;
			this.description.text = description;

			this.fileSize.text = fileSize;
		}

	}
}
