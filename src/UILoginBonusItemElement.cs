/*
 * Shows one day's reward in the login bonus list. InitForItemList stores the element and detail
 * callbacks, fills the icon and quantity through Setup, and writes the day title. CheckProgress
 * then compares the element's required day with the player's progress to choose today, past or
 * future. Each choice sets the icon state, the glow and an animator state. The public Play methods
 * drive later effects, and PlayAlreadyReceived acts only if the last check chose past. Character
 * and weapon rewards become tappable and open a detail view that calls the stored open and close
 * callbacks.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	///  ログインボーナスのリストのアイテム.
	/// </summary>
	public class UILoginBonusItemElement : MonoBehaviour
	{
		/// 本日はアイテム1の状態
		private enum State
		{
			NotReceive,   //  本日はアイテム1も受け取っていない状態
			Today,        //  本日はアイテム1の状態
			AlreadyReceived, //  本日はアイテム1受け取り済みの状態
		}

		///////////////////////////////////////////////////////////////////////
		/// オブジェクト参照設定
		///////////////////////////////////////////////////////////////////////
		/// ログインボーナスの報酬.
		public CommonIconWidget targetRewardIconWidget;
		public UIText titleValue;
		public UIText itemNameValue;
		public Animator reciveAnimator;
		public RectTransform alreadyReceivedMark;

		// 本日の演出.
		public RawImage effectImage;
		public UIImage glowImage;

		/// <summary>
		/// Set by PlayCheckMarkToday and cleared by Clear. CheckProgress reads it so today's entry
		/// is redrawn in its finished look instead of with the check mark hidden.
		/// </summary>
		private bool alreadyPlayEffect;

		private State state;

		/// <summary>
		/// 全表示情報をクリアする.
		/// </summary>
		public void Clear()
		{
			// Resets only the state, the effect flag and the glow; the animator and effect objects
			// keep their current look.
			state = State.NotReceive;
			alreadyPlayEffect = false;

			glowImage.enabled = false;
		}

		// リストで表示させる場合の初期化処理.
		public void InitForItemList(int progress, Master.LoginBonus.Element loginBonus, System.Action onOpenDetail, System.Action onCloseDetail)
		{
			this.onOpenDetail = onOpenDetail;
			this.onCloseDetail = onCloseDetail;
			this.loginBonus = loginBonus;

			// Keeps the effect overlay from taking pointer hits.
			effectImage.raycastTarget = false;

			Setup(loginBonus);

			// The localized format receives the required day as {0}; a requirement of 3 fills in
			// 3.
			titleValue.text = string.Format(MasterText.Localize("login_bonus_day_count"), loginBonus.requirement);

			// Runs after Setup, because it enables or disables the icon widget that Setup has just
			// configured.
			CheckProgress(progress, loginBonus);
		}

		/// <summary>
		/// 本日のものを更新.
		/// </summary>
		public void PlayEffectToday()
		{
			glowImage.enabled = true;
			effectImage.gameObject.SetActive(true);
			targetRewardIconWidget.Enable();
		}

		/// <summary>
		/// 本日のチェックマーク演出.
		/// </summary>
		public void PlayCheckMarkToday()
		{
			// Turns the check mark back on after CheckProgress hid it for today and starts the
			// ShowStart animation. It also records the flag so a later re-init shows today as
			// already checked.
			alreadyReceivedMark.GetComponentInChildren<UIImage>().enabled = true;
			reciveAnimator.Play("ShowStart");
			alreadyPlayEffect = true;
			effectImage.gameObject.SetActive(false);
			targetRewardIconWidget.Enable();
		}

		/// <summary>
		/// 既に受け取っているものを更新用.
		/// </summary>
		public void PlayAlreadyReceived()
		{
			// Acts only for past entries, as judged by the most recent CheckProgress.
			if (state != State.AlreadyReceived)
			{
				return;
			}

			effectImage.gameObject.SetActive(false);
			targetRewardIconWidget.Disable();
			reciveAnimator.Play("ReceivedIdle");
		}

		/// <summary>
		///  進捗状態をチェック.
		/// </summary>
		private void CheckProgress(int progress, Master.LoginBonus.Element loginBonus)
		{
			// With progress 3, an element requiring day 3 is today, day 2 is past and day 4 is
			// future.
			if (loginBonus.requirement == progress)
			{
				// 本日
				if (alreadyPlayEffect)
				{
					glowImage.enabled = true;
					reciveAnimator.Play("ShowIdle");
				}
				else
				{
					alreadyReceivedMark.GetComponentInChildren<UIImage>().enabled = false;// チェックマークを表示しない
				}

				effectImage.gameObject.SetActive(false);
				targetRewardIconWidget.Enable();
				state = State.Today;
			}
			else if (loginBonus.requirement < progress)
			{
				// 過去
				effectImage.gameObject.SetActive(false);
				targetRewardIconWidget.Disable();
				reciveAnimator.Play("ReceivedIdle");
				state = State.AlreadyReceived;
				glowImage.enabled = false;
			}
			else
			{
				// 未来
				effectImage.gameObject.SetActive(false);
				targetRewardIconWidget.Enable();
				reciveAnimator.Play("HideIdle");
				state = State.NotReceive;
				glowImage.enabled = false;
			}
		}

		private void Setup(Master.LoginBonus.Element loginBonus)
		{
			UIUtility.SetupLoginBonusCommonIcon(targetRewardIconWidget, loginBonus);

			// The quantity text is optional; a quantity of 5 reads "x5".
			if (this.itemNameValue != null)
			{
				itemNameValue.text = string.Format("x{0}", loginBonus.quantity);
			}

			// Only character and weapon rewards get a tap action, which matches the two branches
			// of ShowRewardDetail.
			if (loginBonus.category == Master.LoginBonus.Category.Character ||
				loginBonus.category == Master.LoginBonus.Category.Weapon)
			{
				targetRewardIconWidget.EnableTap();
				targetRewardIconWidget.button.onUpAction = this.ShowRewardDetail;
			}
			else
			{
				targetRewardIconWidget.DisableTap();
			}
		}

		void ShowRewardDetail()
		{
			// Any other category opens nothing.
			if (loginBonus.category == Master.LoginBonus.Category.Character)
			{
				UIUtility.ShowRewardCharaDetail(loginBonus.rewardId, onOpenDetail, onCloseDetail);
			}
			else if (loginBonus.category == Master.LoginBonus.Category.Weapon)
			{
				UIUtility.ShowWeaponDetail(loginBonus.rewardId, 1, 1, onOpenDetail, onCloseDetail);
			}
		}

		///////////////////////////////////////////////////////////////////////
		/// 汎用パラメータ格納.
		///////////////////////////////////////////////////////////////////////
		/// <summary>
		/// ログインボーナス.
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
