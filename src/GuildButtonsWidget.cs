/*
 * Shows the ranking and shop buttons and forwards each press to the action given to Init; a null
 * action makes that press do nothing.
 */
using Jalsato.Service.Common;
using System;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class GuildButtonsWidget : Widget
	{
		public CommonButtonWidget goGuildRanking;

		public CommonButtonWidget goGuildShop;

		private Action onOpenRanking;

		private Action onShop;

		public void Init(bool isJoin, Action onOpenRanking, Action onShop)
		{
			this.onOpenRanking = onOpenRanking;
			this.onShop = onShop;
			goGuildRanking.gameObject.SetActive(true);
			goGuildShop.gameObject.SetActive(true);
			// Assignment replaces any handler from an earlier Init call instead of adding to it.
			goGuildRanking.button.onUpAction = GoGuildRanking;
			goGuildShop.button.onUpAction = GoGuildShop;
		}

		private void GoGuildShop()
		{
			if (onShop != null)
			{
				onShop();
			}
		}

		private void GoGuildRanking()
		{
			if (onOpenRanking != null)
			{
				onOpenRanking();
			}
		}
	}
}
