/*
 * Holds references to the guild battle score's background, value and label; it has no logic.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class BattleGuildBattleScoreWidget : Widget
	{
		public UIImage scoreBg;
		public UIText scoreValue;
		public UIText scoreLabel;

		public BattleGuildBattleScoreWidget()
		{
		}
	}
}
