/*
 * Three tutorial steps lead the player into weapon upgrading. Tutorial1500Event plays skit 17.
 * During the skit the home screen is kept transparent and the common frame is switched off. When
 * the skit finishes, the event advances tutorial progress. Tutorial1501Event and Tutorial1502Event
 * run coroutines on GameSceneManager, and these wait for taps. They place the tutorial frame's
 * guide button over a real control, wait for a tap and then run that control's action: first the
 * footer deck button, then the deck submenu's weapon-upgrade entry, then one chosen weapon's icon
 * in the upgrade list. Both keep the escape key disabled until their onFinish callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class Tutorial1500Event : TutorialSkitEvent
	{
		/// <summary>
		/// Passed to the base skit event as its first constructor argument.
		/// </summary>
		private static int GENERIC_SKIT_ID = 17;

		private TutorialFrameController tutorialFrame;

		/// <summary>
		/// ホーム
		/// </summary>
		private HomeController homeController;

		/// <summary>
		/// 共通フレーム
		/// </summary>
		private CommonFrameController commonFrame;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="sceneBitFlag">シーン識別用フラグ</param>
		public Tutorial1500Event(int sceneBitFlag) : 
				base(GENERIC_SKIT_ID, sceneBitFlag)
		{
		}

		/// <summary>
		/// Preload実行
		/// </summary>
		/// <returns>イベント</returns>
		public override IEnumerator Preload()
		{
			this.tutorialFrame = Common.UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			// Sorting order 9100 draws the frame's canvas above canvases with lower orders; the
			// frame is active but hidden while the skit plays.
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			tutorialFrame.Hide();

			this.homeController = Common.
				UIManager.instance.AddView("home", null) as HomeController;
			if (this.homeController != null) {
				// The home view is created now but kept invisible by zero alpha; Tutorial1501Event
				// sets alpha back to 1 when its demo starts.
				this.homeController.canvas.GetComponent<CanvasGroup>().alpha = 0.0f;
			}

			this.commonFrame = Common.UIManager.instance.
				GetView("commonFrame", null) as CommonFrameController;
			if (this.commonFrame != null) {
				// Header and footer stay off during the skit; Tutorial1501Event turns the common
				// frame back on.
				this.commonFrame.gameObject.SetActive(false);
			}

			yield return base.Preload();
		}

		/// <summary>
		/// On finish
		/// </summary>
		protected override void OnFinish()
		{
			// 次へ
			Singleton<TutorialManager>.Instance.SetNextProgress();
			// Progress is advanced first, so GoTutorial starts from the next step.
			Singleton<TutorialManager>.Instance.GoTutorial();

			this.SetFinish();
		}
	}

	// 武器強化開始
	public class Tutorial1501Event : UIEvent
	{
		/// <summary>
		/// A cancellable UI event with no skit; all of its work happens in Execute.
		/// </summary>
		public Tutorial1501Event(int sceneBitFlag) : 
			base(sceneBitFlag, EventType.Cancellable)
		{
		}

		public override void Execute()
		{
			// Escape stays disabled for the whole demo, and only the onFinish callback turns it
			// back on, so every exit from the coroutine must call that callback.
			GameSceneManager.Instance.SetEnableEscapeKey(false);
			// The coroutine runs on GameSceneManager, not on this event; its callback advances
			// progress, starts the next step and finishes the event.
			GameSceneManager.Instance.StartCoroutine(this.RunWeaponUpgradeDemo(
				() => {
					// 次へ進む
					Singleton<TutorialManager>.Instance.SetNextProgress();
					Singleton<TutorialManager>.Instance.GoTutorial();
					this.SetFinish();

					GameSceneManager.Instance.SetEnableEscapeKey(true);
				}
			));
		}

		/// <summary>
		/// Completion is reported only through onFinish. It is called at once when a view is
		/// missing; otherwise it is called from the final tap handler, after the coroutine has
		/// already ended.
		/// </summary>
		public IEnumerator RunWeaponUpgradeDemo(Action onFinish)
		{
			// HOME画面を表示する
			HomeController homeController = Common.
				UIManager.instance.AddView("home", null) as HomeController;
			if (homeController == null) {
				onFinish();
				yield break;
			}
			// Undoes the zero alpha that Tutorial1500Event's preload set.
			homeController.canvas.GetComponent<CanvasGroup>().alpha = 1.0f;

			TutorialFrameController tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			if (tutorialFrame == null) {
				onFinish();
				yield break;
			}

			// 共通ボタンを表示する
			CommonFrameController commonFrame = Common.
				UIManager.instance.GetView("commonFrame", null) as CommonFrameController;
			if (commonFrame != null) {
				commonFrame.gameObject.SetActive(true);
			}

			// フッターを開いてくださいった...
			bool finished = false;
			tutorialFrame.Show();
			tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			tutorialFrame.gameObject.SetActive(true);
			// The guide button is placed over the footer deck button, with the cursor 20 units
			// above it at angle 90.
			tutorialFrame.ShowGuidButton(homeController.footer.openDeck.gameObject);
			Vector3 targetPosition = homeController.footer.openDeck.transform.position;
			targetPosition.y += 20.0f;
			tutorialFrame.ShowCursor(targetPosition, 90.0f);
			// The tap only hides the frame and sets the flag; the deck submenu is opened below.
			tutorialFrame.guidButton.onUpAction = () => {
				tutorialFrame.Hide();
				finished = true;
			};

			// Polls once per frame until the tap arrives; the captured flag is reset and reused
			// for the next wait.
			while (!finished) {
				yield return null;
			}

			// メニューを開く
			finished = false;
			// Waits for the submenu's show animation to report completion before pointing at its
			// entries.
			homeController.subMenuDeck.OnShowAnimation(() => {
				finished = true;
			});

			while (!finished) {
				yield return null;
			}

			// 武器強化のボタンを押してください...
			yield return null;
			// If the weapon-upgrade tip is still pending, its advanced progress is recorded and
			// the home buttons' lock state is refreshed before the guide is shown.
			if (Singleton<TutorialManager>.Instance.
					ShouldShowTips(TutorialManager.TIPS_ID_WEAPON_UPGRADE_NEW)) {
				Singleton<TutorialManager>.Instance.
					DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_WEAPON_UPGRADE_NEW);
				homeController.UpdateButtonLock();
			}

			tutorialFrame.Show();
			// The next widget is cancelled before the guide button is reused for the upgrade
			// entry; this cursor has no offset.
			tutorialFrame.toNextWidget.Cancel();
			tutorialFrame.ShowGuidButton(homeController.subMenuDeck.goWeaponUpgrade.gameObject);
			targetPosition = homeController.subMenuDeck.goWeaponUpgrade.transform.position;
			tutorialFrame.ShowCursor(targetPosition, 90.0f);
			// This handler replaces the one set earlier. The coroutine ends right after this
			// assignment, and onFinish runs only when the entry is tapped.
			tutorialFrame.guidButton.onUpAction = () => {
				GameSceneManager.Instance.GetTemporaryBackground().
					animator.Play("ShowStart");
				// ホーム画面のアニメーションの都合上、チュートリアルフレームを非表示
				tutorialFrame.Hide();
				onFinish();
			};
		}
	}

	// ターゲットマスターの武器を強化してもらう
	public class Tutorial1502Event : UIEvent
	{
		/// <summary>
		/// Master weapon id of the one weapon the player is pointed at; owned weapons are matched
		/// by this id.
		/// </summary>
		public const int TARGE_MASTER_WEAPON_ID = 10000110;

		private TutorialFrameController tutorialFrame;

		public Tutorial1502Event(int sceneBitFlag) : 
				base(sceneBitFlag, EventType.Cancellable)
		{
		}

		// 準備開始
		public override IEnumerator Preload()
		{
			// Disabled in Preload and re-enabled only by the onFinish callback that Execute
			// passes.
			GameSceneManager.Instance.SetEnableEscapeKey(false);

			// 透明な画面を表示
			this.tutorialFrame = Common.
				UIManager.instance.AddView("tutorialFrame", null) as TutorialFrameController;
			this.tutorialFrame.GetComponent<Canvas>().sortingOrder = 9100;
			this.tutorialFrame.gameObject.SetActive(true);
			// The frame is shown at once and stays up until the guide tap or a failure path.
			this.tutorialFrame.Show();

			yield return base.Preload();
		}

		public override void Execute()
		{
			GameSceneManager.Instance.StartCoroutine(this.RunWeaponUpgradeDemo(
				() => {
					// Unlike Tutorial1501Event, this callback does not advance tutorial progress.
					SetFinish();
					GameSceneManager.Instance.SetEnableEscapeKey(true);
				}
			));
		}

		/// <summary>
		/// Each failure path logs a warning, removes the tutorial frame and calls onFinish. The
		/// success path only hides and clears the frame.
		/// </summary>
		public IEnumerator RunWeaponUpgradeDemo(Action onFinish)
		{
			WeaponUpgradeListController weaponUpgradeList = Common.
				UIManager.instance.GetView("weaponUpgradeList", null) as WeaponUpgradeListController;
			if (weaponUpgradeList == null) {
				Debug.LogWarning("not found weaponUpgradeList.");
				Common.UIManager.instance.RemoveView(this.tutorialFrame);
				onFinish();
				yield break;
			}

			// ターゲットの武器を発見する
			int weaponIndex = 0;
			IWeapon weapon = null;
			// weaponIndex counts every entry, nulls included, so it is the match's position in the
			// data list; for example, a match at the third entry leaves weaponIndex at 2.
			foreach (IWeapon owendWeapon in
					weaponUpgradeList.listWidget.weaponUpgradeList.GetDataList()) {
				if (owendWeapon != null && 
					owendWeapon.masterWeapon.id == TARGE_MASTER_WEAPON_ID) {
					weapon = owendWeapon;
					break;
				}
				weaponIndex++;
			}

			if (weapon == null) {
				Debug.LogWarning("not found weapon.");
				Common.UIManager.instance.RemoveView(this.tutorialFrame);
				onFinish();
				yield break;
			}

			// Relies on the container's children being in the same order as the data list.
			Transform weaponIconTransform = weaponUpgradeList.listWidget.weaponUpgradeList.
				listContainer.transform.GetChild(weaponIndex);
			if (weaponIconTransform == null) {
				Debug.LogWarning("not found listNode.");
				Common.UIManager.instance.RemoveView(this.tutorialFrame);
				onFinish();
				yield break;
			}

			CommonIconWidget weappnIcon = weaponIconTransform.
				GetComponentInChildren<CommonIconWidget>();
			if (weappnIcon == null) {
				Debug.LogWarning("not found icon.");
				Common.UIManager.instance.RemoveView(this.tutorialFrame);
				onFinish();
				yield break;
			}

			// Waits 0.3 s before showing the guide.
			yield return new WaitForSeconds(0.3f);

			tutorialFrame.toNextWidget.Cancel();
			tutorialFrame.ShowGuidButton(weappnIcon.gameObject);
			Vector3 targetPosition = weappnIcon.transform.position;
			targetPosition.x += 20.0f;
			// The cursor sits 20 units right of and 20 units below the icon, at angle 0.
			targetPosition.y -= 20.0f;
			tutorialFrame.ShowCursor(targetPosition, 0.0f);

			// The guide button carries its own icon widget, filled with the same weapon and level
			// so it looks like the real icon.
			CommonIconWidget copiedWeaponIcon = tutorialFrame.guidButton.
				GetComponent<CommonIconWidget>();
			copiedWeaponIcon.InitializeWeaponMode(weapon);
			copiedWeaponIcon.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);

			bool finished = false;
			tutorialFrame.guidButton.onUpAction = () => {
				tutorialFrame.Hide();
				tutorialFrame.Clear();
				// Runs the real icon's button action, so the list reacts as if that icon had been
				// tapped.
				weappnIcon.button.onUpAction();
				finished = true;
			};

			while (!finished) {
				yield return null;
			}

			// Waits one frame, then for any camera fade, then 0.2 s more, so the switch to the
			// destination view happens before onFinish.
			yield return null;
			while (CameraFade.IsFading()) {
				yield return null;
			}

			// 遷移先に切り替えないと...
			yield return new WaitForSeconds(0.2f);

			onFinish();
		}
	}
}
