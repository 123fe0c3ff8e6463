/*
 * Sets up the guild menu modal. Init stores four callbacks and reads the player's guild. It then
 * shows either the owner or the member set of buttons and binds each one to its callback. Next it
 * seeds the pending-request badge from GuildDataManager's request count and registers SetBadge as
 * onUpdateRequest. Owners also subscribe to onUpdateBadge. OnDestroy clears the one and
 * unsubscribes the other, so the manager stops calling into this widget.
 */
using UnityEngine;
using Jalsato.Service.Common;
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSGuildMasterMenuWidget : Widget
	{
		public CommonButtonWidget	leave;
		public CommonButtonWidget	openPendingMember;
		public UIText				batchPendingMenberNum;
		public RectTransform		pendingMenber;

		public CommonButtonWidget	memberOption;
		public CommonButtonWidget	guildOption;
		public CommonButtonWidget	leaveButton;
		public CommonButtonWidget	guildSettingButton;
		public CommonButtonWidget	requestUserListButton;
		public CommonButtonWidget	memberSettingButton;
		public RectTransform		requestBatch;
		public UIText				batchPendingMemberNum;

		/// <summary>
		/// Read once in Init; only the owner path uses it, to count members.
		/// </summary>
		Guild						guildData;
		Action						openGuildSettings;
		Action						openMemberEdit;
		Action						openApproval;
		Action						openLeave;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(bool isOwner, Action openGuildSettings, Action openMemberEdit, Action openApproval, Action openLeave)
		{
			guildData					= GameDataManager.Instance.player.guild;
			this.openGuildSettings		= openGuildSettings;
			this.openMemberEdit			= openMemberEdit;
			this.openApproval			= openApproval;
			this.openLeave				= openLeave;

			if (isOwner)
			{
				InitForOwner();
			}
			else
			{
				InitForMember();
			}

			SetBadge(GuildDataManager.Instance.GetRequestToNum());
			// Plain assignment, so it replaces whatever handler onUpdateRequest held; OnDestroy
			// sets it back to null.
			GuildDataManager.Instance.onUpdateRequest = SetBadge;
		}

		void OnDestroy()
		{
			GuildDataManager.Instance.onUpdateRequest = null;
			// Removing a handler that was never added, as on the member path, does nothing, so
			// this is fine for members too.
			GuildDataManager.Instance.onUpdateBadge -= SetBadge;
		}

		private void SetBadge(int num)
		{
			// this != null uses Unity's overloaded equality, so a callback arriving after the
			// widget is destroyed returns without touching the UI.
			if (this != null && requestBatch != null && batchPendingMemberNum != null)
			{
				// The count is capped for display, e.g. 150 shows "99". Zero or less hides the
				// badge but still writes the text.
				if (num > 99)
				{
					num = 99;
				}
				requestBatch.gameObject.SetActive(num > 0);
				batchPendingMemberNum.text	= num.ToString();
			}
		}

		void InitForMember()
		{
			leaveButton.gameObject.SetActive(true);
			guildSettingButton.gameObject.SetActive(false);
			requestUserListButton.gameObject.SetActive(false);
			memberSettingButton.gameObject.SetActive(false);

			// Members only get the leave button.
			leaveButton.button.onUpAction = openLeave;
		}

		void InitForOwner()
		{
			GuildDataManager.Instance.onUpdateBadge += SetBadge;

			int memberNum									= guildData.members.Count;

			// Owners can leave only when they are the guild's sole member; the layout then moves
			// leave to (221,-128) and the pending group to the origin, otherwise the pending group
			// sits at (220,0).
			leaveButton.gameObject.SetActive(memberNum == 1);
			guildSettingButton.gameObject.SetActive(true);
			requestUserListButton.gameObject.SetActive(true);
			memberSettingButton.gameObject.SetActive(true);

			if (memberNum == 1)
			{
				leaveButton.GetComponent<RectTransform>().anchoredPosition		= new Vector2(221f, -128f);
				pendingMenber.GetComponent<RectTransform>().anchoredPosition	= Vector3.zero;
			}
			else
			{
				pendingMenber.GetComponent<RectTransform>().anchoredPosition	= new Vector2(220f, 0f);
			}

			leaveButton.button.onUpAction = openLeave;
			requestUserListButton.button.onUpAction = openApproval;
			memberSettingButton.button.onUpAction = openMemberEdit;
			guildSettingButton.button.onUpAction = openGuildSettings;
		}
	}
}
