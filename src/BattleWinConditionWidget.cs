namespace Jalsato.Service.Noraneco {

	using UnityEngine;
	using UnityEngine.UI;
	using Jalsato.Service.Common;

	/// <summary>
	/// BattleWinConditionWidget.
	/// </summary>
	public class BattleWinConditionWidget : Widget {

		/// <summary>
		/// 勝利条件背景
		/// </summary>
		public UIImage conditionBg;

		/// <summary>
		/// 勝利条件
		/// </summary>
		public UIText condition;
	}
}
