/*
 * Holds references to the deck-select title's background, text and icon; it has no logic.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class BattleDeckSelectTitleWidget : Widget
	{
		public UIImage titleBg;
		public UIText titleVaule;
		public UIImage titleIcon;

		public BattleDeckSelectTitleWidget()
		{
		}
	}
}
