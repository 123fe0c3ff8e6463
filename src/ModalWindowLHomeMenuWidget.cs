/*
 * Holds the home menu's buttons, grouped into footer and menu sections, and locks the buttons
 * whose functions the tutorial manager reports as not yet unlocked. UpdateButtonLock runs
 * SetupMenuButtonLock for each gated button. That method clones the lock icon onto the button when
 * first needed and toggles whether the button can be pressed. The three badge setters hide their
 * badges.
 */
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;

using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowLHomeMenuWidget : Widget
	{
		// フッター
		public CommonButtonWidget openHome;
		public CommonButtonWidget openTitle;
		public RectTransform footer;

		// その他項目
		public CommonButtonWidget openOfficialPage;
		public CommonButtonWidget openCopyright;
		public CommonButtonWidget openCredit;
		public CommonButtonWidget openInquiry;
		public CommonButtonWidget openHelp;
		public CommonButtonWidget openOption;
		public CommonButtonWidget openFriend;
		public UIText batchFriendNum;

		// ゲーム項目
		public CommonButtonWidget openProfile;
		public CommonButtonWidget openNews;

		// Other項目
		public UIText otherTitleVaule;
		public UIButton other;

		// Shop項目
		public CommonButtonWidget openShop;
		public CommonButtonWidget openGacha;

		public UIText shopTitleVaule;
		public UIButton shop;

		// Deck項目
		public CommonButtonWidget openWeaponSale;
		public CommonButtonWidget openWeaponEvolve;
		public CommonButtonWidget openWeaponUpgrade;
		public CommonButtonWidget openCharaUpgrade;
		public CommonButtonWidget openCharaDeck;

		public UIText deckTitleVaule;
		public UIButton deck;

		// Event項目
		public CommonButtonWidget openItem;
		public CommonButtonWidget openPresentBox;
		public UIText batchPresentNum;
		public CommonButtonWidget openMission;
		public UIText batchMissionNum;
		public CommonButtonWidget openExpedition;
		public CommonButtonWidget openEvent;
		public CommonButtonWidget openGuild;
		public CommonButtonWidget openStory;

		// Main項目
		public UIText mainTitleVaule;
		public UIButton main;

		public RectTransform listContainer;
		public UIScrollView list;

		/// <summary>
		/// Template for the lock icons; UpdateButtonLock hides it, and only its clones are shown on
		/// buttons.
		/// </summary>
		public GameObject lockIcon;

		// 各メニューのロックアイコン
		GameObject lockEvent;
		/// <summary>
		/// These fields, like lockEvent above, cache the lock icon cloned for each button, so
		/// repeated UpdateButtonLock calls reuse one icon per button instead of adding more.
		/// </summary>
		GameObject lockGuild;
		GameObject lockExpedition;
		GameObject lockCharaUpgrade;
		GameObject lockWeaponUpgrade;
		GameObject lockWeaponEvolve;
		GameObject lockWeaponSale;

		public RectTransform batchMission;
		public RectTransform batchPresent;
		public RectTransform batchFriend;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		/// <summary>
		/// ボタンコンテントを更新する.必要に応じてロックをかける
		/// </summary>
		public void UpdateButtonLock()
		{
			// The template is hidden before any cloning, so each clone starts inactive and
			// SetupMenuButtonLock has to activate it.
			lockIcon.gameObject.SetActive(false);
			SetupMenuButtonLock(ref lockEvent, openEvent, TutorialManager.FunctionType.Event);
			SetupMenuButtonLock(ref lockGuild, openGuild, TutorialManager.FunctionType.Guild);
			SetupMenuButtonLock(ref lockExpedition, openExpedition, TutorialManager.FunctionType.Expedition);
			SetupMenuButtonLock(ref lockCharaUpgrade, openCharaUpgrade, TutorialManager.FunctionType.CharaUpgrade);
			SetupMenuButtonLock(ref lockWeaponUpgrade, openWeaponUpgrade, TutorialManager.FunctionType.WeaponUpgrade);
			SetupMenuButtonLock(ref lockWeaponEvolve, openWeaponEvolve, TutorialManager.FunctionType.WeaponEvolve);
			SetupMenuButtonLock(ref lockWeaponSale, openWeaponSale, TutorialManager.FunctionType.WeaponEvolve);

		}

		/// <summary>
		/// ボタンコンテント内のロックに必要な処理
		/// </summary>
		/// <param name="obj">Object.</param>
		/// <param name="button">Button.</param>
		/// <param name="type">Type.</param>
		private void SetupMenuButtonLock(ref GameObject obj, CommonButtonWidget button, TutorialManager.FunctionType type)
		{
			// 対象機能がロックされている
			if (!Singleton<TutorialManager>.Instance.IsUnlockedFunction(type))
			{
				// この画面での初回なら作る
				if (obj == null)
				{
					// An icon is created only when the function is locked and none exists yet. The
					// new object is written back through the ref parameter into the matching
					// field.
					var tmp = UnityEngine.GameObject.Instantiate(lockIcon);
					// Parented without keeping world position, then centered and moved to the last
					// sibling so it draws over the button's other children.
					tmp.transform.SetParent(button.transform, false);
					(tmp.transform as RectTransform).anchoredPosition = Vector2.zero;
					tmp.transform.SetAsLastSibling();
					tmp.SetActive(true);
					obj = tmp;
				}
				// ボタンを押せないようにする
				button.button.enabled = false;
			}
			// 未解放でない
			else
			{
				// この画面でロックアイコンを作っていたら非表示にする
				if (obj != null)
				{
					obj.gameObject.SetActive(false);
				}

				// ボタンを押せるようにする
				button.button.enabled = true;
			}
		}

		/// <summary>
		/// Each of the three badge setters only hides its badge object; the count argument does not
		/// change the outcome.
		/// </summary>
		public void SetMissionBadgeNum(int num)
		{
			batchMission.gameObject.SetActive(false);
		}

		public void SetPresentBadageNum(int num)
		{
			batchPresent.gameObject.SetActive(false);
		}

		public void SetFriendBadgeNum(int num)
		{
			batchFriend.gameObject.SetActive(false);
		}
	}
}
