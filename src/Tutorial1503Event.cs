/*
 * Plays skit 18 with the tutorial frame shown and the header's menu button made non-interactable.
 * On finish it removes the tutorial frame, advances tutorial progress, starts the next step and
 * marks the event finished.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	// 武器強化終了
	public class Tutorial1503Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 18;

		private TutorialFrameController tutorialFrame;

		private CommonFrameController commonFrame;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneBitFlag">シーン識別用フラグ</param>
		public Tutorial1503Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// Preload実行
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			this.tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();

			this.commonFrame = Common.UIManager.instance.
				GetView("commonFrame", null) as CommonFrameController;
			if (this.commonFrame != null) {
				// Only the menu button is made non-interactable, and OnFinish does not switch it
				// back on; the rest of the common frame is untouched.
				this.commonFrame.header.openMenu.interactable = false;
			}

			yield return base.Preload();
		}

		/// <summary>
		/// On finish
		/// </summary>
		protected override void OnFinish()
		{
			// チュートリアルフレームを削除する
			Common.UIManager.instance.RemoveView(this.tutorialFrame);

			// 次へ
			Singleton<TutorialManager>.Instance.SetNextProgress();
			// Progress is advanced before GoTutorial, so the next step is the one started.
			Singleton<TutorialManager>.Instance.GoTutorial();

			this.SetFinish();
		}
	}
}
