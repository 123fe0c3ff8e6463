/*
 * Keeps the client's copies of the friend, search-result, outgoing-request and incoming-request
 * lists, along with badge counters, and wraps the server calls that change them. Each RequestGet
 * method stores its callback in a field and hands a private Response method to GameDataManager's
 * player. That response stores the received list, then either shows a modal error or runs the
 * stored callback. The action methods wrap each server call in PlayUnderCommunication and
 * StopUnderCommunication, edit the matching local list on success, and call UpdateBadge to refresh
 * counts from the server. Most failures go through ShowError, which picks a localized dialog by
 * error code and action.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class FriendManager : Singleton<Jalsato.Service.Noraneco.FriendManager>
	{
		/// <summary>
		/// Identifies which action failed, so ShowErrorNotFound can pick the matching message for a
		/// NotFound error.
		/// </summary>
		public enum State
		{
			RequestFriend,
			ApproveFriend,
			CancelRequestFriend,
			CancelApproveFriend,
			BreakFriend
		}

		public enum Tab
		{
			FriendList,
			Search,
			Applying,
			Approve,
			Invite
		}

		public FriendManager.Tab tab;

		/// <summary>
		/// Set only by ResponseGetFriendList and null until then, so IsFriend and BecameFriend need
		/// RequestGetFriendList to have answered first.
		/// </summary>
		private List<Friend> friendList;

		private List<Friend> searchResultList;

		private List<Friend> applyingList;

		private List<Friend> approvalList;

		public int applyingBadgeNum { get; private set; }

		/// <summary>
		/// Pending incoming requests: taken from approvalList.Count, overwritten by the server's
		/// approvals count in GetFriendCount, and lowered by one on each local approve or reject.
		/// </summary>
		public int approvalBadgeNum { get; private set; }

		/// <summary>
		/// Changed only by BecameFriend, which adds one per approval made on this client;
		/// GetFriendCount does not reset it.
		/// </summary>
		public int friendBadgeNum { get; private set; }

		public int friendFirstHelperRewardNum { get; private set; }

		/// <summary>
		/// False from the moment RequestGetFriendList is called until its response arrives, then
		/// true even if that response was an error.
		/// </summary>
		public bool readyFriendList { get; private set; }

		/// <summary>
		/// Callbacks for pending list fetches; a new request replaces the stored callback, so a
		/// response runs whichever callback was stored last.
		/// </summary>
		private Action onGetFriendList;

		private Action<List<Friend>> onGetSearchList;

		private Action<List<Friend>> onGetApplyingList;

		private Action<List<Friend>> onGetApprovalList;

		/// <summary>
		/// Optional listener that UpdateBadge passes to GetFriendCount; if it is null the refreshed
		/// counts are still stored, but nobody is notified.
		/// </summary>
		public Action<ErrorCode, Player.FriendCount> onUpdateBadge;

		/// <summary>
		/// Linear scan by player id; requires friendList to have been set by a friend-list
		/// response.
		/// </summary>
		public bool IsFriend(int playerId)
		{
			foreach (var friend in friendList)
			{
				if (friend.playerId == playerId)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The three limits are read from the player data on each call rather than cached here.
		/// </summary>
		public int GetFriendCountMax()
		{
			return GameDataManager.Instance.player.GetFriendCountMax();
		}

		public int GetFriendRequestCountMax()
		{
			return GameDataManager.Instance.player.GetFriendRequestCountMax();
		}

		public int GetFriendApproveCountMax()
		{
			return GameDataManager.Instance.player.GetFriendApproveCountMax();
		}

		/// <summary>
		/// The getters return the stored list objects themselves, so edits by callers or by
		/// RemoveFromList are seen by every holder; a later response replaces the field with a new
		/// list instead.
		/// </summary>
		public List<Friend> GetFriendList()
		{
			return friendList;
		}

		public List<Friend> GetSearchResultList()
		{
			return searchResultList;
		}

		public List<Friend> GetApplyingList()
		{
			return applyingList;
		}

		public List<Friend> GetApprovalList()
		{
			return approvalList;
		}

		/// <summary>
		/// フレンド一覧を問い合わせサーバから取得し、ローカルに格納する。
		/// </summary>
		public void RequestGetFriendList(Action onGetFriendList)
		{
			readyFriendList = false;
			this.onGetFriendList = onGetFriendList;
			GameDataManager.Instance.player.GetFriendList(ResponseGetFriendList);
		}

		private void ResponseGetFriendList(ErrorCode errorCode, List<Friend> friendList)
		{
			// Both fields are set before the error check, so on failure the list becomes whatever
			// the server returned, and a dialog replaces the callback.
			readyFriendList = true;
			this.friendList = friendList;
			if (errorCode != ErrorCode.Ok)
			{
				ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow.SetMessageOKMode(string.Empty, MasterText.Localize("friend_desc_0049"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
			}
			else
			{
				// The callback gets no list; callers read it through GetFriendList.
				if (onGetFriendList != null)
				{
					onGetFriendList();
				}
			}
		}

		/// <summary>
		/// A purely numeric search string is sent as a player id with an empty name, and anything
		/// else as a name with id 0. For example "12345" gives id 12345 and name "", while "abc"
		/// gives id 0 and name "abc".
		/// </summary>
		public void RequestGetSearchList(string searchString, Action<List<Friend>> onGetSearchList)
		{
			this.onGetSearchList = onGetSearchList;
			int searchPlayerId = 0;
			string playerName = string.Empty;
			if (!TryGetSearchPlayerId(searchString, out searchPlayerId))
			{
				playerName = searchString;
			}
			GameDataManager.Instance.player.SearchFriend(searchPlayerId, playerName, ResponseGetSearchList);
		}

		private bool TryGetSearchPlayerId(string searchString, out int searchPlayerId)
		{
			// The initial 0 matches what int.TryParse leaves on failure; a leading sign such as
			// "-7" also parses as an id.
			searchPlayerId = 0;
			return int.TryParse(searchString, out searchPlayerId);
		}

		private void ResponseGetSearchList(ErrorCode errorCode, List<Friend> searchList)
		{
			searchResultList = searchList;
			// Search and applying-list errors show the error code's name as the dialog text, not a
			// localized message.
			if (errorCode != ErrorCode.Ok)
			{
				ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow.SetMessageOKMode(string.Empty, errorCode.ToString(), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
			}
			else
			{
				if (onGetSearchList != null)
				{
					onGetSearchList(searchResultList);
				}
			}
		}

		public void RequestGetApplyingList(Action<List<Friend>> onGetApplyingList)
		{
			this.onGetApplyingList = onGetApplyingList;
			GameDataManager.Instance.player.GetFriendRequestList(ResponseGetApplyingList);
		}

		private void ResponseGetApplyingList(ErrorCode errorCode, List<Friend> list)
		{
			applyingList = list;
			if (errorCode != ErrorCode.Ok)
			{
				ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow.SetMessageOKMode(string.Empty, errorCode.ToString(), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
			}
			else
			{
				if (onGetApplyingList != null)
				{
					onGetApplyingList(applyingList);
				}
			}
		}

		public void RequestGetApprovalList(Action<List<Friend>> onGetApprovalList)
		{
			this.onGetApprovalList = onGetApprovalList;
			GameDataManager.Instance.player.GetFriendApproveList(ResponseGetApprovalList);
		}

		private void ResponseGetApprovalList(ErrorCode errorCode, List<Friend> approvalList)
		{
			this.approvalList = approvalList;
			// The badge follows the received list only when one arrived; with a null list it keeps
			// its previous value while the field still becomes null.
			if (approvalList != null)
			{
				approvalBadgeNum = approvalList.Count;
			}
			if (errorCode != ErrorCode.Ok)
			{
				ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow.SetMessageOKMode(MasterText.Localize("friend_desc_0037"), MasterText.Localize("friend_desc_0038"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
			}
			else
			{
				if (onGetApprovalList != null)
				{
					onGetApprovalList(this.approvalList);
				}
			}
		}

		/// <summary>
		/// Removes the player from friendList and refreshes badges only on success. On failure
		/// ShowError gets no callback, so onFinish never runs and the caller only sees the dialog.
		/// StopUnderCommunication runs on both paths, closing the indicator opened above.
		/// </summary>
		public void RequestBreakFriend(int playerId, string friendName, Action<ErrorCode> onFinish)
		{
			GameSceneManager.Instance.PlayUnderCommunication(true);

			GameDataManager.Instance.player.BreakFriend(playerId, delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.Ok)
				{
					RemoveFromList(playerId, friendList);
					UpdateBadge();
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}
				else
				{
					ShowError(FriendManager.State.BreakFriend, errorCode, MasterText.Localize("friend_desc_0002"), friendName, null);
				}

				GameSceneManager.Instance.StopUnderCommunication();
			});
		}

		public void RequestBecomeFriend(Friend friend, Action<ErrorCode> onFinish)
		{
			RequestBecomeFriendByPlayerId(friend.playerId, friend.name, onFinish);
		}

		/// <summary>
		/// On success the target is removed from searchResultList so it no longer shows as a search
		/// hit; applyingList is not touched here. On failure onError is handed to ShowError, which
		/// runs it from the dialog only for the duplicate and full error codes.
		/// </summary>
		public void RequestBecomeFriendByPlayerId(int playerId, string friendName, Action<ErrorCode> onSuccess, Action<ErrorCode> onError = null)
		{
			GameSceneManager.Instance.PlayUnderCommunication(true);

			GameDataManager.Instance.player.RequestFriend(playerId, delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.Ok)
				{
					RemoveFromList(playerId, searchResultList);
					UpdateBadge();

					if (onSuccess != null)
					{
						onSuccess(errorCode);
					}
				}
				else
				{
					ShowError(FriendManager.State.RequestFriend, errorCode, MasterText.Localize("friend_desc_0003"), friendName, onError);
				}

				GameSceneManager.Instance.StopUnderCommunication();
			});
		}

		/// <summary>
		/// Removes the first entry whose playerId matches; a null or empty list is left unchanged.
		/// </summary>
		public void RemoveFromList(int playerId, List<Friend> list)
		{
			if (list == null)
			{
				return;
			}
			int num = list.Count;
			Friend targetFriend = null;
			for (int i = 0; i < num; i++)
			{
				targetFriend = list[i];
				if (playerId == targetFriend.playerId)
				{
					break;
				}
			}
			// The second playerId check is needed because when nothing matches, targetFriend is
			// left holding the last element: ids [4, 9] searched for 7 leave targetFriend at 9,
			// and nothing is removed.
			if (targetFriend != null && targetFriend.playerId == playerId)
			{
				list.Remove(targetFriend);
			}
		}

		/// <summary>
		/// Same pattern as RequestBreakFriend, but the entry is removed from applyingList.
		/// </summary>
		public void RequestCancelApplyingFriend(Friend friend, Action<ErrorCode> onFinish)
		{
			GameSceneManager.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.player.CancelFriendRequest(friend.playerId, delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.Ok)
				{
					RemoveFromList(friend.playerId, applyingList);
					UpdateBadge();
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}
				else
				{
					ShowError(FriendManager.State.CancelRequestFriend, errorCode, MasterText.Localize("friend_desc_0004"), friend.name, null);
				}
				GameSceneManager.Instance.StopUnderCommunication();
			});
		}

		/// <summary>
		/// Unlike the other actions, onFinish runs on both success and failure and no error dialog
		/// is shown, so the caller must handle failures itself.
		/// </summary>
		public void RequestApprovalFriend(Friend friend, Action<ErrorCode> onFinish)
		{
			GameSceneManager.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.player.ApproveFriendRequest(friend.playerId, delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.Ok)
				{
					// The same Friend object is put at the front of friendList and then dropped
					// from approvalList. The UpdateBadge response later replaces approvalBadgeNum
					// with the server's count.
					BecameFriend(friend);
					UpdateBadge();
					RemoveFromList(friend.playerId, approvalList);
				}

				if (onFinish != null)
				{
					onFinish(errorCode);
				}

				GameSceneManager.Instance.StopUnderCommunication();
			});
		}

		/// <summary>
		/// Applies an approval locally without waiting for a refresh: one fewer pending request,
		/// one more friend, and a creation time stamped from the server clock, with the new friend
		/// placed first.
		/// </summary>
		private void BecameFriend(Friend friend)
		{
			--approvalBadgeNum;
			++friendBadgeNum;
			friend.SetCreatedAt(ServerTime.now);
			friendList.Insert(0, friend);
		}

		/// <summary>
		/// On success approvalBadgeNum drops by one at once and is later overwritten by the server
		/// count from UpdateBadge. On failure onFinish goes to ShowError, so it runs only through
		/// the dialog, for the error codes ShowError handles with a callback.
		/// </summary>
		public void RequestRejectApprovalFriend(Friend friend, Action<ErrorCode> onFinish)
		{
			GameSceneManager.Instance.PlayUnderCommunication(true);
			GameDataManager.Instance.player.RejectFriendRequest(friend.playerId, delegate(ErrorCode errorCode)
			{
				if (errorCode == ErrorCode.Ok)
				{
					--approvalBadgeNum;
					RemoveFromList(friend.playerId, approvalList);
					UpdateBadge();
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}
				else
				{
					ShowError(FriendManager.State.CancelApproveFriend, errorCode, MasterText.Localize("friend_desc_0006"), friend.name, onFinish);
				}
				GameSceneManager.Instance.StopUnderCommunication();
			});
		}

		/// <summary>
		/// Chooses the NotFound message by action. The request, cancel-request and approve or
		/// reject messages insert friendName; the break-friend message does not.
		/// </summary>
		private void ShowErrorNotFound(FriendManager.State state, string titleText, string friendName)
		{
			switch (state)
			{
			case FriendManager.State.RequestFriend:
			{
				ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0021"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
				break;
			}
			case FriendManager.State.CancelRequestFriend:
			{
				ModalWindowSController modalWindow2 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow2.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0025"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
				break;
			}
			case FriendManager.State.ApproveFriend:
			case FriendManager.State.CancelApproveFriend:
			{
				ModalWindowSController modalWindow3 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow3.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0026"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
				break;
			}
			case FriendManager.State.BreakFriend:
			{
				ModalWindowSController modalWindow4 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow4.SetMessageOKMode(titleText, MasterText.Localize("friend_desc_0010"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
				break;
			}
			}
		}

		/// <summary>
		/// Refreshes approvalBadgeNum and friendFirstHelperRewardNum only when the server answers
		/// Ok, but passes every answer, errors included, to onFinish when it is set.
		/// </summary>
		public void GetFriendCount(Action<ErrorCode, Player.FriendCount> onFinish)
		{
			GameDataManager.Instance.player.GetFriendCount(delegate(ErrorCode error, Player.FriendCount friendCount)
			{
				if (error == ErrorCode.Ok)
				{
					approvalBadgeNum = friendCount.approvals;
					friendFirstHelperRewardNum = friendCount.helperHcBonus;
				}

				if (onFinish != null)
				{
					onFinish(error, friendCount);
				}
			});
		}

		public void UpdateBadge()
		{
			GetFriendCount(onUpdateBadge);
		}

		/// <summary>
		/// Adds an outgoing request locally at the front, stamped from the server clock;
		/// applyingList must already have been fetched by RequestGetApplyingList.
		/// </summary>
		public void AddApplyingList(Friend friend)
		{
			friend.SetCreatedAt(ServerTime.now);
			applyingList.Insert(0, friend);
		}

		/// <summary>
		/// Shows one dialog per known error code, titled with titleText. NotFound defers to
		/// ShowErrorNotFound and ignores onFinish. The other cases give the window a delegate that
		/// passes errorCode to onFinish. Error codes without a case show nothing and never reach
		/// onFinish.
		/// </summary>
		public void ShowError(FriendManager.State state, ErrorCode errorCode, string titleText, string friendName, Action<ErrorCode> onFinish)
		{
			switch (errorCode)
			{
			case ErrorCode.NotFound:
				ShowErrorNotFound(state, titleText, friendName);
				break;
			case ErrorCode.FriendDuplicated:
			{
				ModalWindowSController modalWindow = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0022"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			case ErrorCode.FriendRequestDuplicated:
			{
				ModalWindowSController modalWindow2 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow2.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0024"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			case ErrorCode.FriendRequestEachOther:
			{
				ModalWindowSController modalWindow3 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow3.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0023"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			case ErrorCode.FriendIsFull:
			{
				ModalWindowSController modalWindow4 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow4.SetMessageOKMode(titleText, MasterText.Localize("friend_desc_0013"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			case ErrorCode.FriendRequestIsFull:
			{
				ModalWindowSController modalWindow5 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow5.SetMessageOKMode(titleText, MasterText.Localize("friend_desc_0015"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			case ErrorCode.TargetFriendIsFull:
			{
				ModalWindowSController modalWindow6 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow6.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0012"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			case ErrorCode.TargetFriendRequestIsFull:
			{
				ModalWindowSController modalWindow7 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
				modalWindow7.SetMessageOKMode(titleText, string.Format(MasterText.Localize("friend_desc_0014"), friendName), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
				{
					if (onFinish != null)
					{
						onFinish(errorCode);
					}
				}, null, null);
				break;
			}
			}
		}
	}
}
