/*
 * Guild menu for a player who has not joined a guild. Init shows the create and search buttons
 * only when no join request exists and hides both otherwise. All three callbacks are assigned in
 * either case.
 */
using System;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class GuildNotJoinedMenuWidget : Widget
	{
		public UIImage bg;
		public CommonButtonWidget search;
		public CommonButtonWidget make;
		public UIText description;

		public CommonButtonWidget guildRequestCancelButton;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="existRequest">Bool. ギルド参加申請出しているかどうか。</param>
		/// <param name="onCreate">Dlg. ギルド作成のコールバック</param>
		/// <param name="onSearch">Dlg. ギルド検索のコールバック</param>
		public void Init(bool existRequest, System.Action onCreate, System.Action onSearch, System.Action onCancel)
		{
			if( existRequest ) {
				make.gameObject.SetActive(false);
				search.gameObject.SetActive(false);
			}
			else {
				make.gameObject.SetActive(true);
				search.gameObject.SetActive(true);
			}

			make.button.onUpAction = onCreate;
			search.button.onUpAction = onSearch;
			// The cancel button's visibility is not changed here, only its callback.
			guildRequestCancelButton.button.onUpAction = onCancel;
		}
	}
}
