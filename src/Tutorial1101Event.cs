/*
 * Extends TutorialSkitEvent with GENERIC_SKIT_ID. When OnFinish runs, it disables the escape key
 * and starts RunECharaUpgradeDemo. The demo finds the character matching CHARACTER_ID_YUGO or
 * CHARACTER_ID_YUGO_EVOLVED in the character upgrade list, and the player must tap it through the
 * tutorial frame. The frame is added hidden in Preload, then shown over the real icon with a copy
 * of that icon on the guide button. onFinish, which finishes the event and re-enables the escape
 * key, runs on every exit path, including each early return when a view, the character or its icon
 * is missing.
 */
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;
using System.Collections;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

	/// <summary>
	/// スキットの後に、キャラ強化チュートリアルの演出を行います。
	/// </summary>
	public class Tutorial1101Event : TutorialSkitEvent {

		private static int GENERIC_SKIT_ID = 12;
		private TutorialFrameController tutorialFrame;

		public Tutorial1101Event(int sceneBitFlag) : base(GENERIC_SKIT_ID, sceneBitFlag) {
		}

		public override IEnumerator Preload() {
			tutorialFrame = UIManager.instance.AddView("tutorialFrame", GENERIC_SKIT_ID.ToString()) as TutorialFrameController;

			// PopupUI の最上段の子供のUIよりそれっぽい最大値を設定
			tutorialFrame.GetComponent<UnityEngine.Canvas>().sortingOrder = 9100;

			tutorialFrame.gameObject.SetActive(true);
			// Kept hidden until RunECharaUpgradeDemo has found the icon and calls Show.
			tutorialFrame.Hide();
			yield return base.Preload();
		}

		protected override void OnFinish()
		{
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);

			// キャラ強化がIN
			SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(RunECharaUpgradeDemo(() => {
				SetFinish();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				return;
			}));
		}

		// ユゴーの強化画面を控えている法術符を流用しており、法術符がIDなのでcharacterIdで管理する
		// 交換条件全部インできるので、Evolvedは不要となるがとりあえず保険で残しておく
		public static int CHARACTER_ID_YUGO = 1000008;
		public static int CHARACTER_ID_YUGO_EVOLVED = 1100008;

		public IEnumerator RunECharaUpgradeDemo(System.Action onFinish) {

			CommonFrameController commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
			if (commonFrame == null) {
				onFinish();
				yield break;
			}
			// The header menu button is made non-interactive for the demo; this method does not
			// turn it back on.
			commonFrame.header.openMenu.interactable = false;

			CharaUpgradeListController charaUpgradeList = UIManager.instance.GetView("charaUpgradeList") as CharaUpgradeListController;
			if (charaUpgradeList == null) {
				onFinish();
				yield break;
			}

			// charaIndex counts the entries before the match, so it is the match's position in the
			// data list and is used as the child index in listContainer: a match at the third
			// entry gives index 2.
			int charaIndex = 0;
			ICharacter chara = null;
			foreach (UICharaUpgradeListData item in charaUpgradeList.listWidget.charaIconList.GetDataList()) {
				if (item.chara.masterObject.id == CHARACTER_ID_YUGO || item.chara.masterObject.id == CHARACTER_ID_YUGO_EVOLVED) {
					chara = item.chara;
					break;
				}
				charaIndex++;
			}

			if (chara == null) {
				Debug.LogWarning("not found character.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			Transform charaIconTransform = charaUpgradeList.listWidget.charaIconList.listContainer.transform.GetChild(charaIndex);
			if (charaIconTransform == null) {
				Debug.LogWarning("not found listNode.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}
			CommonIconWidget charaIcon = charaIconTransform.GetComponentInChildren<CommonIconWidget>();
			if (charaIcon == null) {
				Debug.LogWarning("not found charaIcon.");
				UIManager.instance.RemoveView(tutorialFrame);
				onFinish();
				yield break;
			}

			// wait layout
			yield return new WaitForSeconds(0.5f);

			tutorialFrame.Show();
			tutorialFrame.toNextWidget.Cancel();
			tutorialFrame.ShowGuidButton(charaIcon.gameObject);
			// The real icon is hidden while its copy on the guide button stands in for it; the tap
			// handler makes it visible again.
			charaIcon.SetVisible(false);

			Vector3 targetPosition = charaIcon.transform.position;
			// The cursor target is moved 20 units right and 20 units down from the icon's
			// position.
			targetPosition.x += 20.0f;
			targetPosition.y -= 20.0f;
			tutorialFrame.ShowCursor(targetPosition, 0.0f);

			CommonIconWidget copiedCharaIcon = tutorialFrame.guidButton.GetComponent<CommonIconWidget>();
			// The copy on the guide button is filled from the same character, with its level and
			// level maximum, so it looks like the hidden icon.
			copiedCharaIcon.InitializeCharacterMode(chara);
			copiedCharaIcon.ShowLevel(chara.level, chara.GetLevelMax());

			bool finished = false;
			tutorialFrame.guidButton.onUpAction = () => {
				// Calling the real icon's own onUpAction makes the tap act as if the player had
				// touched the list entry.
				charaIcon.button.onUpAction();
				tutorialFrame.Hide();
				charaIcon.SetVisible(true);
				finished = true;
				return;
			};

			while (!finished) {
				yield return null;
			}

			// カメラフェードの後にTutorialFrameを破棄
			while (CameraFade.IsFading()) {
				yield return null;
			}

			UIManager.instance.RemoveView(tutorialFrame);

			onFinish();
		}
	}
}
