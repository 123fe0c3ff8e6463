/*
 * One row widget serves the friend, search, outgoing-request and approval lists. Each Init variant
 * fills the same friend fields, picks the ok button label and the status reported by an icon tap,
 * and wires the buttons to the given callbacks. The button lambdas read friendData when they fire,
 * not when they are created. Elapsed-time texts are measured against ServerTime.now through
 * GetLast.
 */
using UnityEngine;
using System;
using Jalsato.Service.Noraneco.GameData;	// 注意：機能名によって Data → GameData にする
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;	// ウィジェットの名前空間

namespace Jalsato.Service.Noraneco {
	// リストアイテムクラス
	public class UIFriendListItem : MonoBehaviour {
		public CommonIconWidget		friendCharacterIconWidget;	//キャラクターアイコン
		public CommonButtonWidget	okButtonWidget;		// ok
		public CommonButtonWidget	noButtonWidget;		// いいえ
		public Jalsato.Service.Common.UIText   	friendNameValue;	//フレンド名
		public Jalsato.Service.Common.UIText   	friendRankValue;	//フレンドランク
		public Jalsato.Service.Common.UIText   	friendIntroduction;	//フレンド紹介
		public Jalsato.Service.Common.UIText   	friendLastplaytime;	//フレンド最終プレイ日時
		public Jalsato.Service.Common.UIText   	friendRequestTime;	//フレンド申請日時
		
		/// <summary>
		/// Read by the button lambdas at tap time, so a reused row always reports the friend from
		/// its latest Init call.
		/// </summary>
		private Friend friendData;

		private void SetupIcon(Master.Object.Element masterObject) {
			friendCharacterIconWidget.InitializeCharacterMode(masterObject);
			// The icon is set up in character mode and its element info is then hidden.
			friendCharacterIconWidget.HideElementInfo();
		}
		
		public void InitForFriendList(Friend friend, System.Action<Friend> onPush, System.Action<Friend, FriendStatus> onIconPush){
			friendData = friend;
			
			// With a null friend the texts and the icon handler keep whatever they held before;
			// only the ok button is rewired, and its callback then receives null.
			if( friend != null ) {
				SetupIcon(friend.character.masterObject);
				friendNameValue.text = friend.name;
				friendRankValue.text = friend.rank.ToString();

				friendIntroduction.text = friend.comment;
				friendLastplaytime.text = GetLastPlayTime(friend.lastAccessedAt);
				okButtonWidget.buttonLabel.text = MasterText.Localize("friend_desc_0027");
				friendCharacterIconWidget.button.onPressAction = ()=>{
					if(onIconPush != null){
						// The status is what tells the variants apart for the icon callback:
						// Friend here, None for search, Requesting for outgoing requests,
						// Requested for approval.
						onIconPush(friendData, FriendStatus.Friend);
					}
				};
			}
			
			// This is assigned outside the null check, so the ok button is rewired on every call.
			okButtonWidget.button.onUpAction = ()=>{
				if(onPush != null){
					onPush(friendData);
				}
			};
		}
		
		public void InitForSearchFriendList(Friend friend, System.Action<Friend> onPush, System.Action<Friend, FriendStatus> onIconPush){
			friendData = friend;
			
			if( friend != null ) {
				SetupIcon(friend.character.masterObject);
				friendNameValue.text = friend.name;
				friendRankValue.text = friend.rank.ToString();
				friendIntroduction.text = friend.comment;
				friendLastplaytime.text = GetLastPlayTime(friend.lastAccessedAt);
				okButtonWidget.buttonLabel.text = MasterText.Localize("friend_desc_0003");
				friendCharacterIconWidget.button.onPressAction = ()=>{
					if(onIconPush != null){
						onIconPush(friendData, FriendStatus.None);
					}
				};
			}
			
			okButtonWidget.button.onUpAction = ()=>{
				if(onPush != null){
					onPush(friendData);
				}
			};

		}
		
		public void InitForApplyingFriendList(Friend friend, System.Action<Friend> onPush, System.Action<Friend, FriendStatus> onIconPush){
			friendData = friend;
			
			if( friend != null ) {
				SetupIcon(friend.character.masterObject);
				friendNameValue.text = friend.name;
				friendRankValue.text = friend.rank.ToString();
				friendIntroduction.text = friend.comment;
				friendLastplaytime.text = GetLastPlayTime(friend.lastAccessedAt);
				// Only the outgoing-request and approval variants fill the request-time text.
				friendRequestTime.text = GetRequestTime(friend.createdAt);
				okButtonWidget.buttonLabel.text = MasterText.Localize("friend_desc_0004");
				friendCharacterIconWidget.button.onPressAction = ()=>{
					if(onIconPush != null){
						onIconPush(friendData, FriendStatus.Requesting);
					}
				};
			}
			
			okButtonWidget.button.onUpAction = ()=>{
				if(onPush != null){
					onPush(friendData);
				}
			};
		}
			
		public void InitForApprovalFriendList(Friend friend, System.Action<Friend> onOk, System.Action<Friend> onNo, System.Action<Friend, FriendStatus> onIconPush){
			friendData = friend;
			
			if( friend != null ) {
				SetupIcon(friend.character.masterObject);
				friendNameValue.text = friend.name;
				friendRankValue.text = friend.rank.ToString();
				friendIntroduction.text = friend.comment;
				friendLastplaytime.text = GetLastPlayTime(friend.lastAccessedAt);
				friendRequestTime.text = GetRequestTime(friend.createdAt);
				okButtonWidget.buttonLabel.text = MasterText.Localize("friend_desc_0005");
				noButtonWidget.buttonLabel.text = MasterText.Localize("friend_desc_0006");
				friendCharacterIconWidget.button.onPressAction = ()=>{
					if(onIconPush != null){
						onIconPush(friendData, FriendStatus.Requested);
					}
				};
			}
			
			okButtonWidget.button.onUpAction = ()=>{
				if(onOk != null){
					onOk(friendData);
				}
			};
			// Only the approval variant wires the no button; in the other variants it keeps any
			// earlier handler.
			noButtonWidget.button.onUpAction = ()=>{
				if(onNo != null){
					onNo(friendData);
				}
			};
		}
		
		private string GetLastPlayTime(int time) {
			return string.Format(MasterText.Localize("friend_desc_0007"), GetLast(ServerTime.now, time));
		}
		
		private string GetRequestTime(int time) {
			return string.Format(MasterText.Localize("friend_desc_0041"), GetLast(ServerTime.now, time));
		}
		
		/// <summary>
		/// Both times go through ToJstDateTime, and the span is reported in its largest nonzero
		/// unit. Example: 26 hours gives Days 1, so "day ago" with 1; 90 minutes gives Hours 1; 30
		/// seconds gives Minutes 0, which is raised to 1.
		/// </summary>
		private string GetLast(int now, int last) {
			System.DateTime endTime = ServerTime.ToJstDateTime(last);
			System.DateTime startTime = ServerTime.ToJstDateTime(now);
			
			TimeSpan time = startTime - endTime;

			if (time.Days > 0) {
				return string.Format (MasterText.Localize ("present_box_day_ago"), time.Days);
			}

			if (time.Hours > 0) {
				return string.Format (MasterText.Localize ("present_box_hour_ago"), time.Hours);
			}

			int minutes = time.Minutes;
			// This also covers a last time later than now: the span is negative, so Days and Hours
			// fail their checks and the result is 1 minute.
			if (minutes <= 0) {
				minutes = 1;
			}

			return string.Format (MasterText.Localize ("present_box_minute_ago"), minutes);
		}
	}
}
