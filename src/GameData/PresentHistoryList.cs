/*
 * Present history fetched once from the server, newest first, with locally received presents
 * stamped with server time and put at its front.
 */
using Jalsato.Service.Noraneco.Master;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
    [Serializable]
	public class PresentHistoryList
	{
		[SerializeField]
		private IList<Player.Present> presentHistoryList;

		/// <summary>
		/// Cleared while a request is in flight so UpdateList sends no second one.
		/// </summary>
		private bool canRetry;

        public bool ready { get; private set; }

		public PresentHistoryList()
		{
			this.presentHistoryList = new List<Player.Present>();
    		this.ready = false;
			this.canRetry = true;
		}

		public IList<Player.Present> GetList()
		{
			return this.presentHistoryList;
		}

		public void UpdateList()
		{
			if (this.ready || !this.canRetry)
			{
				return;
            }

			this.canRetry = false;
			GameDataManager.Instance.player.GetPresentHistoryList(Player.SortOrder.NewestFirst, 0, 0, delegate(ErrorCode error, IList<Player.Present> list, int count)
			{
				// Any reply allows retrying, but after an error ready stays false, so a later
				// UpdateList call fetches again.
				this.canRetry = true;
				if (error == ErrorCode.Ok)
				{
					this.ready = true;
					this.presentHistoryList = list;
				}
			});
		}

		/// <summary>
		/// Only successfully received presents are kept; each goes to index 0, so a batch A, B ends
		/// up B, A at the front.
		/// </summary>
		public void Add(IList<Player.Present> receivedList)
		{
			var now = ServerTime.now;

			foreach (Player.Present receivedPresent in receivedList)
			{
				if (receivedPresent.receiveErrorCode == ErrorCode.Ok)
				{
					receivedPresent.StampReceviedTime (now);
					this.presentHistoryList.Insert(0, receivedPresent);
				}
			}
		}
	}
}
