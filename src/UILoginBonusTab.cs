/*
 * One week's tab in the login bonus screen. It is drawn as a base and an off variant, and
 * EnableTab shows exactly one of them. Init stores the progress, the zero-based week, the reward
 * element and the callbacks, fills both icons with the same reward, labels both variants and binds
 * the tab button. A tap passes the stored values to onTab and then shows this tab as selected.
 * Switching other tabs off is left to the caller.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ログインボーナスのリストのタブ.
	/// </summary>
	public class UILoginBonusTab : MonoBehaviour
	{
		///////////////////////////////////////////////////////////////////////
		/// オブジェクト参照設定
		///////////////////////////////////////////////////////////////////////
		public RectTransform baseTab;
		public RectTransform offTab;
		public UIText baseTabWeekValue;
		public UIText offTabWeekValue;
		public CommonIconWidget baseTabIconWidget;
		public CommonIconWidget offTabIconWidget;

		/// <summary>
		/// タブボタン.
		/// </summary>
		public UIButton tabButton;

		/// <summary>
		/// タブがタップされた時.
		/// </summary>
		Action<int, int, System.Action, System.Action> onTab;

		/// <summary>
		/// 初期化処理.
		/// </summary>
		public void Init(int progress, int week, Master.LoginBonus.Element loginBonus, Action<int, int,System.Action,System.Action> onTab, System.Action onOpenDetail, System.Action onCloseDetail)
		{
			this.onOpenDetail = onOpenDetail;
			this.onCloseDetail = onCloseDetail;

			this.loginBonus = loginBonus;

			this.progress = progress;
			weekIndex = week;
			this.onTab = onTab;

			Setup(loginBonus);

			// The week is zero-based, so the label shows week + 1; week 0 reads as 1.
			string	tabText = string.Format(MasterText.Localize("login_bonus_loop_count"), (week + 1));
			baseTabWeekValue.text = tabText;
			offTabWeekValue.text = tabText;

			// Each Init rebinds the button, replacing any earlier handler on it.
			tabButton.onUpAction = OnTab;
		}

		void OnTab()
		{
			// The callback is optional; without it a tap only changes this tab's look.
			if (onTab != null)
			{
				onTab(progress, weekIndex, onOpenDetail, onCloseDetail);
			}

			// Runs even without a callback, so the tap always shows the base variant.
			EnableTab(true);
		}

		public void EnableTab(bool enable)
		{
			// true shows the base variant and hides the off one; false does the reverse.
			baseTab.gameObject.SetActive(enable);
			offTab.gameObject.SetActive(!enable);
		}

		private void Setup(Master.LoginBonus.Element loginBonus)
		{
			UIUtility.SetupLoginBonusCommonIcon(baseTabIconWidget, loginBonus);
			UIUtility.SetupLoginBonusCommonIcon(offTabIconWidget, loginBonus);

			// Unlike the list element, both icons get the tap action whatever the category. For
			// categories other than character and weapon, ShowRewardDetail does nothing.
			baseTabIconWidget.button.onUpAction = this.ShowRewardDetail;
			offTabIconWidget.button.onUpAction = this.ShowRewardDetail;
		}

		void ShowRewardDetail()
		{
			if (loginBonus.category == Master.LoginBonus.Category.Character)
			{
				UIUtility.ShowRewardCharaDetail(loginBonus.rewardId, onOpenDetail, onCloseDetail);
			}
			else if(loginBonus.category == Master.LoginBonus.Category.Weapon)
			{
				UIUtility.ShowWeaponDetail(loginBonus.rewardId, 1, 1, onOpenDetail, onCloseDetail);
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// 汎用パラメータ格納.
		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ログインボーナスの進捗状態.
		/// </summary>
		private int progress;

		/// <summary>
		/// ログインボーナスの週. 0週目(1週目)の場合は0となる.
		/// </summary>
		private int weekIndex;

		/// <summary>
		/// ログインボーナスのデータ.
		/// </summary>
		private Master.LoginBonus.Element loginBonus;

		/// <summary>
		/// 詳細表示が開かれた時.
		/// </summary>
		System.Action onOpenDetail;

		/// <summary>
		/// 詳細表示が閉じた時.
		/// </summary>
		System.Action onCloseDetail;
	}
}
