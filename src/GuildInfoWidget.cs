/*
 * Shows a guild's info panel and the actions open to the current player. Init fills the texts from
 * the passed guild at once and starts a fetch of the full guild record. The fetch replaces the
 * stored guild on success and sets ready either way, and the member list waits on ready before it
 * opens. Ownership decides which buttons appear: the owner gets the settings menu and its badge,
 * everyone else gets a leave button. Menu windows get ShowGuildMenu as their return action, and a
 * successful leave clears guild chat state and then calls onChange.
 */
using System;
using System.Collections;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドインフォ画面パーツ。
	/// </summary>
	public class GuildInfoWidget : Widget
	{
		public UIImage bg;
		public CommonButtonWidget guildSetting;
		public CommonButtonWidget memberDetail;
		public CommonButtonWidget leave;
		public RectTransform buttonMenu;
		public UIImage line3;
		public UIText comment;
		public UIImage line2;
		public UIText lastTimeRankValue;
		public UIText lastTimeRankLabel;
		public RectTransform lastTimeRank;
		public UIText autoApprovalValue;
		public UIText autoApprovalLabel;
		public RectTransform autoApproval;
		public UIText guildMemberNumValue;
		public UIText guildMemberNumLabel;
		public RectTransform guildMemberNum;
		public UIText guildStyleValue;
		public UIText guildStyleLabel;
		public RectTransform guildStyle;
		public UIText guildMasterValue;
		public UIText guildMasterLabel;
		public RectTransform guildMaster;
		public UIImage line1;
		public UIText guildIdValue;
		public UIText guildIdLabel;
		public RectTransform guildId;
		public UIText guildName;
		public UIText rankNum;

		public GuildRankIconWidget rankIcon;

		/// <summary>
		/// Callback from Init; it is handed to the edit windows and called after a successful
		/// leave.
		/// </summary>
		private Action onChange;
		private Action<String, GameData.Guild.Member, Action> onShowDetail;

		private GameData.Guild guild;
		/// <summary>
		/// Set to false by Init and to true once the fetch callback runs, whether it succeeded or
		/// not.
		/// </summary>
		private bool ready = false;
		/// <summary>
		/// Optional; called with the fetched guild, and only when the fetch succeeds.
		/// </summary>
		public Action<GameData.Guild> onFinishGet;

		public RectTransform guildSettingBadge;

		private void GetGuildDetail(int gId)
		{
			// ready is set after any result, so a failed fetch still unblocks the member list,
			// which then uses the guild passed to Init.
			GameDataManager.Instance.player.GetGuildInfo(gId, delegate(ErrorCode e, Guild g){
				if ( e == ErrorCode.Ok ) {
					guild = g;
					if( onFinishGet != null ) {
						onFinishGet(g);
					}
				}
				ready = true;
			});
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="guild">Guild. ギルド情報</param>
		/// <param name="onChange">Dlg. ギルドインフォの変更時のコールバック</param>
		/// <param name="onShowDetail">Dlg. 詳細情報を出す際のコールバック</param>
		public void Init(GameData.Guild guild, System.Action onChange, System.Action<String, GameData.Guild.Member, Action> onShowDetail)
		{
			ready = false;
			GetGuildDetail(guild.id);

			this.guild = guild;
			this.onChange = onChange;
			this.onShowDetail = onShowDetail;

			// The icon uses last week's term id and the guild's last-week ranking.
			rankIcon.InitializeByRanking(GameDataManager.Instance.player.guildBattle.lastWeekGuildBattleTermId, guild.lastWeekRanking);

			guildIdValue.text = guild.id.ToString();

			GameData.Guild.Member owner = guild.GetOwner();

			guildName.text = guild.name;

			guildMasterValue.text = String.Empty;

			if( owner != null ) {
				guildMasterValue.text = owner.name;
			}

			guildStyleValue.text = UIGuildUtility.GetStyleString(guild.playStyle);
			autoApprovalValue.text = UIGuildUtility.GetApproveString(guild.joinApproval);
			// The capacity parameter falls back to 20 here if it is missing.
			guildMemberNumValue.text = string.Format(Master.MasterText.Localize("guild_desc_0002"), guild.memberCount, Master.MasterParameter.GetValue<int>("guild_member_capacity", 20));
			// A ranking of 0 or below shows "-- " inside the localized format; 1500 becomes
			// "1,500".
			string RaknNumString = guild.guildBattleRanking <= 0 ? "-- " : guild.guildBattleRanking.ToString("N0"); // 順位
			rankNum.text = string.Format(Master.MasterText.Localize("guild_desc_0001"), RaknNumString);
			string LastWeekString = guild.lastWeekRanking <= 0 ? "-- " : guild.lastWeekRanking.ToString("N0");  
			lastTimeRankValue.text = string.Format(Master.MasterText.Localize("guild_desc_0001"), LastWeekString);

			comment.text = guild.comment;

			memberDetail.button.onUpAction = ShowMemberDetail;
			// The player is the owner when the owner's player id equals the current user id; a
			// guild without an owner takes the else branch.
			if( owner != null && owner.playerId == NoranecoMain.Instance.UserId ) {
				// The handler is added on every Init as owner, and nothing here removes it, so
				// UpdateBadge checks for a destroyed widget.
				Singleton<GuildDataManager>.Instance.onUpdateBadge += UpdateBadge;
				// 自分がオーナーのとき
				if( guildSetting != null ) {
					guildSetting.gameObject.SetActive(true);
					// 新着通知
					guildSettingBadge.gameObject.SetActive(Singleton<GuildDataManager>.Instance.GetRequestToNum() > 0);				
					guildSetting.button.onUpAction = ShowGuildMenu;
				}
				if( memberDetail != null ) {
					memberDetail.gameObject.SetActive(true);
				}
				if( leave != null ) {
					leave.gameObject.SetActive(false);
				}
			} else {
				// 自分がオーナー以外
				if( guildSetting != null ) {
					guildSetting.gameObject.SetActive(false);
					guildSettingBadge.gameObject.SetActive(false);
				}
				if( memberDetail != null ) {
					memberDetail.gameObject.SetActive(true);
				}
				if( leave != null ) {
					leave.gameObject.SetActive(true);
					leave.button.onUpAction = ShowLeaveGuild;
				}
			}
		}
		/// <summary>
		/// ギルド設定メニューを表示
		/// </summary>
		private void ShowGuildMenu()
		{
			// メニューウィンドウを開く。
			ModalWindowSController modalS = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");

			// Each submenu window gets ShowGuildMenu as its return action, so leaving the submenu
			// brings the menu back.
			modalS.SetGuildMasterMenuMode( delegate() { // ギルド設定
					ModalWindowLController modalL = (ModalWindowLController)UIManager.instance.AddView("modalWindowL");
					modalL.SetGuildEditMode(guild, onChange, ShowGuildMenu);
				},
				delegate() { // メンバー設定
					ModalWindowLController modalL = (ModalWindowLController)UIManager.instance.AddView("modalWindowL");
					modalL.SetGuildMemberEditMode(onChange, ShowGuildMenu, onShowDetail);
				}
				,
				delegate() { // 参加審査
					ModalWindowLController modalL = (ModalWindowLController)UIManager.instance.AddView("modalWindowL");
					modalL.SetGuildJoinApprovalPendingMode(onChange, ShowGuildMenu, onShowDetail);
				}
				, delegate() { // ギルド脱退
					// The menu window is removed before the confirmation opens, and answering no
					// reopens the menu.
					UIManager.instance.RemoveView(modalS);
					ModalWindowSController modal = (ModalWindowSController)(UIManager.instance.AddView("modalWindowS"));
					string message = Master.MasterText.Localize("guild_desc_0005");
					// The owner's confirmation adds a second localized line to the leave message.
					message += Master.MasterText.Localize("guild_desc_0042");
					modal.SetMessageYesNoMode(Master.MasterText.Localize("guild_modal_title_0003"), message, string.Empty, LeaveGuild, ShowGuildMenu);
				}
			);
		}

		/// <summary>
		/// メンバー詳細を表示
		/// </summary>
		private void ShowMemberDetail()
		{
			// A coroutine is used so that a tap before the fetch finishes opens the window later
			// instead of right away.
			StartCoroutine(WaitForGetGuildInfo());
		}

		private IEnumerator WaitForGetGuildInfo()
		{
			// Polls once per frame until ready is set.
			while(!ready){
				yield return null;
			}
		
			ModalWindowLController modal = (ModalWindowLController)UIManager.instance.AddView("modalWindowL");
			modal.SetGuildMemberMode(guild, onShowDetail);
		}

		/// <summary>
		/// ギルド脱退ダイアログを表示
		/// </summary>
		private void ShowLeaveGuild()
		{
			ModalWindowSController modal = (ModalWindowSController)UIManager.instance.AddView("modalWindowS");
			// The no action is null, so declining only closes the dialog.
			modal.SetMessageYesNoMode(Master.MasterText.Localize("guild_modal_title_0003"), Master.MasterText.Localize("guild_desc_0005"), string.Empty, LeaveGuild, null);
		}

		/// <summary>
		/// ギルドを脱退する。
		/// </summary>
		private void LeaveGuild()
		{
			// The communication indicator covers the request and is stopped first in the callback,
			// whatever the outcome.
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.player.LeaveGuild(delegate(ErrorCode error) {
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
				if (error == ErrorCode.Ok) {
					// On success the guild chat is stopped, cleared and flagged as not a member
					// before the confirmation; its OK button calls onChange.
					Singleton<GuildChatManager>.Instance.Stop();
					Singleton<GuildChatManager>.Instance.Clear();
					Singleton<GuildChatManager>.Instance.SetMemberOfGuildFlag(false);

					ModalWindowSController modal = (ModalWindowSController)(UIManager.instance.AddView("modalWindowS"));
					modal.SetMessageOKMode(Master.MasterText.Localize("guild_modal_title_0004"), Master.MasterText.Localize("guild_desc_0006"), Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, onChange);
				}
				else {
					ModalWindowSController modal = (ModalWindowSController)(UIManager.instance.AddView("modalWindowS"));
					modal.SetMessageOKMode(Master.MasterText.Localize("guild_modal_title_0005"), Master.MasterText.Localize("guild_desc_0007"), Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null);
				}
			});
		}

		/// <summary>
		/// バッジ更新
		/// </summary>
		private void UpdateBadge(int num)
		{
			// Unity's overloaded equality treats a destroyed object as null, so a late badge event
			// returns here without touching the UI.
			if( this == null ) {
				return;
			}
			if( guildSetting != null ) {
				guildSettingBadge.gameObject.SetActive(num > 0);
			}
		}
	}
}
