using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Holds the guild's incoming and outgoing join requests and reports the incoming count as a
	/// badge number.
	/// </summary>
	public class GuildDataManager : Singleton<GuildDataManager>
	{
		/// <summary>
		/// 他プレイヤーから自分への申請
		/// </summary>
		/// <value>The my guild join list to.</value>
		public IList<GuildJoinRequest> requestToList;
		/// <summary>
		/// 自分から他のGuildに申請
		/// </summary>
		/// <value>The my guild join list from.</value>
		public IList<GuildJoinRequest> requestFromList;
		/// <summary>
		/// Raises the update event.
		/// </summary>
		public Action<int> onUpdateRequest;
        public event Action<int> onUpdateBadge;

		/// <summary>
		/// Clear this instance.
		/// </summary>
		public void Clear()
		{
            // Only badge listeners are dropped; onUpdateRequest and the cached lists are kept.
            onUpdateBadge = null;
		}

		/// <summary>
		/// Gets the join request list to.
		/// </summary>
		/// <param name="showCommunication">If set to <c>true</c> show communication.</param>
		/// <param name="onFinish">On finish.</param>
		public void GetJoinRequestListTo(bool showCommunication, Action<ErrorCode, IList<GuildJoinRequest>> onFinish)
		{
			if (showCommunication) SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication (true);
            GameDataManager.Instance.player.GetJoinRequestListToPlayerGuild((e, list) =>
			{
				if (showCommunication) SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication ();
				// The list is stored whatever the error code, so a failed call can replace the
				// cache with whatever the callback passes.
				requestToList = list;
				if (onFinish != null) onFinish(e, list);
				// Both listeners are told the incoming count, after onFinish has run.
				if (onUpdateRequest != null) onUpdateRequest(GetRequestToNum());
                if (onUpdateBadge != null) onUpdateBadge(GetRequestToNum());
			});
		}
		public int GetRequestToNum()
		{
			// A list that has not been loaded counts as zero.
			if (requestToList == null) return 0;
			return requestToList.Count;
		}

		/// <summary>
		/// Gets the join request list from.
		/// </summary>
		/// <param name="showCommunication">If set to <c>true</c> show communication.</param>
		/// <param name="onFinish">On finish.</param>
		public void GetJoinRequestListFrom(bool showCommunication, Action<ErrorCode, IList<GuildJoinRequest>> onFinish)
		{
			if (showCommunication) SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication (true);
			GameDataManager.Instance.player.GetGuildJoinRequestListFromPlayer((e, list) =>
			{
				if (showCommunication) SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication ();
				requestFromList = list;
				if (onFinish != null) onFinish(e, list);
			});
		}
		public int GetRequestFromNum()
		{
			if (requestFromList == null) return 0;
			return requestFromList.Count;
		}


		/// <summary>
		/// Approves the join guild.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="onFinish">On finish.</param>
		public void ApproveJoinGuild(GuildJoinRequest request, Action<ErrorCode> onFinish)
		{
			GameDataManager.Instance.player.ApproveJoinGuild(request, (error) =>
			{
				if (error == ErrorCode.Ok)
				{
					RemoveFromList(requestToList, request);
				}
				else
				{
				}

				if (onFinish != null) onFinish(error);
				// The badge is refreshed even on failure; it then keeps the previous count.
				if (onUpdateBadge != null) onUpdateBadge(GetRequestToNum());
			});
		}


		/// <summary>
		/// Rejects the join guild.
		/// </summary>
		/// <param name="request">Request.</param>
		/// <param name="onFinish">On finish.</param>
		public void RejectJoinGuild(GuildJoinRequest request, Action<ErrorCode> onFinish)
		{
			GameDataManager.Instance.player.RejectJoinGuild(request, (error) =>
			{
				if (error == ErrorCode.Ok)
				{
					RemoveFromList(requestToList, request);
				}
				else
				{
				}

				if (onFinish != null) onFinish(error);
				if (onUpdateBadge != null) onUpdateBadge(GetRequestToNum());
			});
		}

		private void RemoveFromList(IList<GuildJoinRequest> list, GuildJoinRequest request)
		{
			// Finds the first request from the same player. If none matches, removeTarget ends up
			// as the last element, so that element is what gets passed to Remove.
			if (list == null || list.Count < 1) return;
			var c = list.Count;
			GuildJoinRequest removeTarget = null;
			for (int i = 0; i < c; i++)
			{
				removeTarget = list[i];
				if (removeTarget.playerId == request.playerId)
				{
					break;
				}
			}
			list.Remove(removeTarget);
		}
	}
}
