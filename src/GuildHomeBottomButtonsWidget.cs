/*
 * Shows the guild coin exchange button in both cases, and shows the ranking and battle buttons
 * only when isIndependent is false.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
	public class GuildHomeBottomButtonsWidget : Widget 
	{
		public CommonButtonWidget guildCoinExchangeButton;
		public CommonButtonWidget guildRankingButton;
		public CommonButtonWidget guildBattleButton;

		public void Init(bool isIndependent)
		{
			if (isIndependent)
			{
				guildCoinExchangeButton.gameObject.SetActive(true);
				guildRankingButton.gameObject.SetActive(false);
				guildBattleButton.gameObject.SetActive(false);
			}
			else
			{
				guildCoinExchangeButton.gameObject.SetActive(true);
				guildRankingButton.gameObject.SetActive(true);
				guildBattleButton.gameObject.SetActive(true);
			}
		}
	}
}
