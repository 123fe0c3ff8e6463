/*
 * Plays a tutorial skit over a home screen that is loaded but invisible. Preload adds the overlay
 * hidden, adds the home view at alpha 0, and deactivates the common frame. The fields hold these
 * views until OnFinish. When the skit ends, home and the frame are made visible, and the player is
 * guided to the footer's open-story button. Releasing the guide advances the tutorial manager and
 * starts the next step.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Service.Noraneco.GameData;
using Master=Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class Tutorial600Event : TutorialSkitEvent
	{
		private static int GENERIC_SKIT_ID = 11;
		private TutorialFrameController tutorialFrame = null;
		private HomeController homeController = null;
		private CommonFrameController commonFrame = null;

		public Tutorial600Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag){}

		public override IEnumerator Preload()
		{
			tutorialFrame = UIManager.instance.AddView(TutorialUIVC.CLASS_NAME) as TutorialFrameController;
			tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			tutorialFrame.gameObject.SetActive(true);
			// Hidden here, unlike in the other tutorials, so nothing of the overlay shows until
			// the skit ends.
			tutorialFrame.Hide();
			homeController = UIManager.instance.AddView(HomeVC.CLASS_NAME) as HomeController;
			if (homeController != null)
			{
				// The CanvasGroup alpha hides the home view while it stays active and laid out.
				homeController.canvas.GetComponent<CanvasGroup>().alpha = 0f;
			}
			// The frame is looked up, not added. It may be absent, so both uses are null-checked.
			commonFrame = UIManager.instance.GetView(CommonFrameVC.CLASS_NAME) as CommonFrameController;
			if (commonFrame != null)
			{
				commonFrame.gameObject.SetActive(false);
			}
			
			yield return base.Preload();
		}

		protected override void OnFinish()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			// homeController is used without a null check here, though Preload allowed it to be
			// null.
			homeController.canvas.GetComponent<CanvasGroup>().alpha = 1f;
			if (commonFrame != null)
			{
				commonFrame.gameObject.SetActive(true);
			}
			tutorialFrame.Show();

			tutorialFrame.ShowGuidButton(homeController.footer.openStory.gameObject);
			var targetPosition = homeController.footer.openStory.transform.position;
			// Cursor sits 20 units above the button, with the second argument set to 90.
			targetPosition.y += 20;
			tutorialFrame.ShowCursor(targetPosition, 90);

			tutorialFrame.guidButton.onUpAction = ()=>
			{
				// Disabled first so a second tap cannot advance progress twice.
				tutorialFrame.guidButton.enabled = false;
				Singleton<TutorialManager>.Instance.SetNextProgress();
				Singleton<TutorialManager>.Instance.GoTutorial();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				SetFinish();
			};
		}
	}
}
