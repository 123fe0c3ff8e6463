/*
 * Plays a tutorial skit, then guides the player to the back button in the common frame header.
 * Releasing the guide removes the overlay, advances the tutorial manager, and starts the next
 * tutorial step. If no common frame exists, it advances at once with no guide.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Master=Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class Tutorial502Event : TutorialSkitEvent
	{
		private static int GENERIC_SKIT_ID = 10;

		public Tutorial502Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag){}

		protected override void OnFinish()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			CommonFrameController frame = UIManager.instance.GetView(CommonFrameVC.CLASS_NAME) as CommonFrameController;
			if(frame == null)
			{
				// Same progression as the tap path, so the tutorial does not stall without a
				// frame.
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				SetFinish();
				return;
			}
			
			var tutorialFrame = UIManager.instance.AddView(TutorialUIVC.CLASS_NAME) as TutorialFrameController;
			tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();

			var topBackButton = frame.header.backButton;
			tutorialFrame.ShowGuidButton(topBackButton.gameObject);
			// The cursor is placed at the guide button itself, with no offset.
			tutorialFrame.ShowCursor(tutorialFrame.guidButton.transform.position);

			tutorialFrame.guidButton.onUpAction = ()=>
			{
				// The guide is disabled and deactivated before anything else, so it stops taking
				// taps.
				tutorialFrame.guidButton.enabled = false;
				tutorialFrame.guidButton.gameObject.SetActive(false);
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				UIManager.instance.RemoveView(tutorialFrame);
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				SetFinish();
			};
		}
	}
}
