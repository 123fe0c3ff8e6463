/*
 * Sets up the guild home view for a joined guild. Init forwards the guild and callbacks to the
 * info widget, clears the battle button's action when that widget is assigned, and builds member
 * plates. ShowPlate makes one plate entry for each character loaded by the guild home 3D manager,
 * from its key and transform.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class GuildHomeJoinWidget : Widget 
	{
		public GuildInfoWidget infoWidget;
		public GuildBattleButtonWidget battleButtonWidget;
		public GuildMemberPlatesWidget memberPlatesWidget;
		
		public void Init(Guild guild, System.Action onChange, System.Action<string, Guild.Member, System.Action> onShowDetail)
		{
			infoWidget.Init(guild, onChange, onShowDetail);

			if (battleButtonWidget != null)
			{
				battleButtonWidget.goGuildBattle.onUpAction = null;
			}

			ShowPlate();
		}

		public void ShowPlate()
		{
			var characterDB = Singleton<GuildHome3DManager>.Instance.loadedCharacterList;
			var plateParamList = new List<GuildMemberPlatesWidget.Info>();

			foreach (var item in characterDB)
			{
				plateParamList.Add(new GuildMemberPlatesWidget.Info(item.Key, item.Value.transform));
			}

			memberPlatesWidget.Init(plateParamList);
		}
	}
}
