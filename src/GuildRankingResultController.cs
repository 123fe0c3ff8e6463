/*
 * Plays the guild ranking result screen: Init decides whether the rank improved, hands the
 * effect's render textures to the widgets and starts a coroutine that waits, plays a sound and the
 * entry animations, then reveals the OK button, whose press plays the exit animations and calls
 * onOk.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

using System;
using System.Collections;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class GuildRankingResultController : NoranecoViewController
	{
		public GuildRankingResultWidget rankingResult;
		public GuildRankingResultEffectWidget resultEffect;
		public GuildRankingResultTitleWidget resultTitle;

		public CommonButtonWidget ok;

		Action onOk;

		bool isRankUp;

		public void Init(GuildBattleResult guildBattleResult, Action onOk)
		{
			this.onOk = onOk;

			ok.button.onUpAction = OnOk;
			ok.gameObject.SetActive(false);

			// A smaller number is a better rank: last week 5 and now 3 gives true, while an
			// unchanged rank counts as not up and plays the down sound.
			isRankUp = guildBattleResult.guildRanking < guildBattleResult.lastWeekGuildRanking;

			resultEffect.Init();

			rankingResult.Init(guildBattleResult);
			rankingResult.particleRankEffect.texture = resultEffect.renderTexture2;
			resultTitle.particleGuildRankingResult.texture = resultEffect.renderTexture1;
			StartCoroutine(CoroutinePerform());
		}

		void OnOk()
		{
			ok.gameObject.SetActive(false);

			rankingResult.OnExitAnimation();
			resultTitle.OnExitAnimation();

			if (onOk != null)
			{
				onOk();
			}
		}

		IEnumerator CoroutinePerform()
		{
			yield return new WaitForSeconds(0.5f);

			if (isRankUp)
			{
				NoranecoSoundEngine.GetInstance().Play("se_home_guild_result_ranking_up", false, 0.5f);
			}
			else
			{
				NoranecoSoundEngine.GetInstance().Play("se_home_guild_result_ranking_down", false, 0.5f);
			}

			rankingResult.OnEntryAnimation();
			resultTitle.OnEntryAnimation();

			// The OK button appears 2.5 seconds after Init: 0.5 before the animations plus 2.0
			// after.
			yield return new WaitForSeconds(2.0f);

			ok.gameObject.SetActive(true);
		}
	}
}
