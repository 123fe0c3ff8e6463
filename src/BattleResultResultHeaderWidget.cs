/*
 * Holds the header decorations and sets the difficulty and target-city texts from the two strings
 * passed to Initialize.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class BattleResultResultHeaderWidget : Widget
	{
		public UIImage headerDecoLeft;

		public UIImage headerDecoRight;

		public UIText stageDifficulty;

		public UIText target;

		public void Initialize(string difficulty, string targetCity)
		{
			this.stageDifficulty.text = difficulty;
			this.target.text = targetCity;
		}
	}
}
