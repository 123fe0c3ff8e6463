/*
 * Defense part of a battle result, holding only its stage.
 */
using System;

namespace Jalsato.Service.Noraneco.GameData.BattleResult
{
	[Serializable]
	public class Defense
	{
		public Stage stage;
    }
}
