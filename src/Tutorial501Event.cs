/*
 * Plays a tutorial skit, then runs a guided three-step demo on the character deck screen. The
 * player is steered to tap the empty second slot, then a character that can join the deck, then
 * the OK button of the confirm modal. After that step, basic tutorial progress moves to Tutorial6.
 * Preload creates the tutorial overlay that the demo coroutine later drives, then lets the base
 * class load the skit. Each step hides the real control, shows a guide button in its place, and
 * waits on a shared flag that the guide's release handler sets. Every early exit logs a warning
 * and calls the completion callback so the event still finishes.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Service.Noraneco.GameData;
using Master=Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using System.Linq;

namespace Jalsato.Service.Noraneco
{
	public class Tutorial501Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base class as the generic storyboard id to load.
		/// </summary>
		private static int GENERIC_SKIT_ID = 9;
		private TutorialFrameController tutorialFrame = null;

		public Tutorial501Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag){}

		public override IEnumerator Preload()
		{
			tutorialFrame = UIManager.instance.AddView(TutorialUIVC.CLASS_NAME) as TutorialFrameController;
			// 9100 keeps the overlay below the storyboard, which the base class sets to 9102, so
			// the skit draws on top while it plays.
			tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Show();
			yield return base.Preload();
		}

		protected override void OnFinish()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			// The demo runs on the GameSceneManager because UIEvent is not a MonoBehaviour and
			// cannot host coroutines. The callback is what finally marks this event finished.
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(RunCharaDeckDemo(()=>
			{
				SetFinish();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			}));
		}

		public IEnumerator RunCharaDeckDemo(System.Action onFinish)
		{
			var charaDeck = UIManager.instance.GetView(CharaDeckVC.CLASS_NAME) as CharaDeckController;
			if(charaDeck == null)
			{
				Debug.LogWarning("not found charaDeck.");
				onFinish();
				yield break;
			}

			// Element 1 of each list, which is the second slot of the second unit. If a character
			// already sits there, the demo is skipped.
			var secondUnit = charaDeck.teamUnitWidget.charaDeckUnits[1].charaStatusUnits[1];
			if (secondUnit.character != null)
			{
				Debug.LogWarning("already character set.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			bool finished = false;
			var secondCharaButton = secondUnit.charaEmptyChange;

			tutorialFrame.ShowGuidButton(secondCharaButton.gameObject);
			// The real button is hidden so only the guide can be tapped. The guide's handler
			// restores it and forwards the tap.
			secondCharaButton.gameObject.SetActive(false);

			var targetPosition = secondCharaButton.transform.position;
			// Cursor sits 10 units below the button. The second argument is 0 here and for the
			// icon step, and 90 for the OK step.
			targetPosition.y -= 10;
			tutorialFrame.ShowCursor(targetPosition, 0);
			tutorialFrame.guidButton.onUpAction = ()=>
			{
				tutorialFrame.Hide();
				secondCharaButton.gameObject.SetActive(true);
				// The tap is forwarded to the UIButton on a child. That tap opens the list view
				// looked up below.
				secondCharaButton.GetComponentInChildren<UIButton>().onUpAction();
				finished = true;
			};

			while(finished == false)
				yield return null;

			// Half a second passes before the next view is looked up.
			yield return new WaitForSeconds(0.5f);

			var charaDeckList = UIManager.instance.GetView(CharaDeckListVC.CLASS_NAME) as CharaDeckListController;
			if(charaDeckList == null)
			{
				Debug.LogWarning("not found charaDeckList.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			var currentDeck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
			int charaIndex = 0;
			ICharacter chara = null;
			// Takes the first entry, in list order, that the deck accepts and does not already
			// hold. charaIndex counts the rejected entries before it, so it must line up with the
			// container's child order. For example, if entries 0 and 1 are rejected and entry 2
			// fits, charaIndex is 2 and GetChild(2) is used.
			foreach (var charaData in charaDeckList.charaListWidget.charaIconList.GetDataList())
			{
				if (currentDeck.CanSetCharacter(GameDataManager.Instance.player.characterDeckCollection.index, charaData.character) == ReturnCode.OK
					 && !currentDeck.Contains(charaData.character))
				{
					chara = charaData.character;
					break;
				}
				charaIndex++;
			}

			if (chara == null)
			{
				Debug.LogWarning("not found character.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			var charaIconTransform = charaDeckList.charaListWidget.charaIconList.listContainer.transform.GetChild(charaIndex);
			if (charaIconTransform == null)
			{
				Debug.LogWarning("not found listNode.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			var charaIcon = charaIconTransform.GetComponentInChildren<CommonIconWidget>();
			if(charaIcon == null)
			{
				Debug.LogWarning("not found charaIcon.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			finished = false;
			tutorialFrame.Show();

			tutorialFrame.toNextWidget.Cancel();

			tutorialFrame.ShowGuidButton(charaIcon.gameObject);
			// The real icon is hidden. The guide's own CommonIconWidget is filled with the same
			// character and level so it looks like the icon it covers.
			charaIcon.SetVisible(false);
			targetPosition = charaIcon.transform.position;
			// Cursor offset is +20 on x and -20 on y from the icon.
			targetPosition.x += 20;
			targetPosition.y -= 20;
			tutorialFrame.ShowCursor(targetPosition, 0);

			CommonIconWidget copiedCharaIcon = tutorialFrame.guidButton.GetComponent<CommonIconWidget>();
			copiedCharaIcon.InitializeCharacterMode(chara);
			copiedCharaIcon.ShowLevel(chara.level, chara.GetLevelMax());

			tutorialFrame.guidButton.onUpAction = ()=>
			{
				tutorialFrame.Hide();
				charaIcon.SetVisible(true);
				charaIcon.button.onUpAction();
				finished = true;
			};
			while(finished == false)
				yield return null;

			yield return new WaitForSeconds(0.5f);

			var modalWindowL = UIManager.instance.GetView(ModalWindowLVC.CLASS_NAME) as ModalWindowLController;
			if(modalWindowL == null)
			{
				Debug.LogWarning("not found modalWindowL.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}
			// The flag is reused for the third step, so it is reset before its handler is set.
			finished = false;
			tutorialFrame.Show();

			var okButton = modalWindowL.charaDeckListChangeConfirmWidget.ok;
			tutorialFrame.ShowGuidButton(okButton.gameObject);
			okButton.gameObject.SetActive(false);
			targetPosition = okButton.transform.position;
			targetPosition.y += 10;
			tutorialFrame.ShowCursor(targetPosition, 90);
			// Here the flag is set first. Progress to Tutorial6 is recorded only after the OK
			// handler runs, so no early exit ever advances it.
			tutorialFrame.guidButton.onUpAction = ()=>
			{
				finished = true;
				tutorialFrame.Hide();
				okButton.gameObject.SetActive(true);
				okButton.button.onUpAction();
				GameDataManager.Instance.player.basicTutorial.DoProgress(Player.BasicTutorial.Progress.Tutorial6);
			};

			while(finished == false)
				yield return null;

			yield return new WaitForSeconds(0.5f);

			// The callback set in OnFinish ends the event.
			onFinish();
		}
	}
}
