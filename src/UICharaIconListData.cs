/*
 * One character icon list entry; a null character marks a remove entry, and new entries start
 * enabled, not organized and without cost overrun.
 */
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UICharaIconListData
	{
		public ICharacter character;

		public bool enabled;

		public bool organized;

		public bool costOverRun;

		public UICharaIconListData(ICharacter chara)
		{
			character = chara;
			enabled = true;
			organized = false;
			costOverRun = false;
		}
	}
}
