/*
 * Keeps one of four tabs selected. Each Set method switches its own tab on and the other three
 * off, so any single call leaves a consistent state without knowing the previous tab.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public	class UIItemListTabMenu : MonoBehaviour
	{
		/// <summary>
		/// 強化タブ.
		/// </summary>
		public UIFriendTab upgradeTab;
		public UIFriendTab evolveTab;
		public UIFriendTab consumeTab;
		public UIFriendTab eventTab;

		/// <summary>
		/// 強化タブ選択に遷移.
		/// </summary>
		public void SetUpgradeTab()
		{
			// All four tabs are set on every call, so a new tab must be added to each Set method.
			upgradeTab.Switch(true);
			evolveTab.Switch(false);
			consumeTab.Switch(false);
			eventTab.Switch(false);
		}

		/// <summary>
		/// 進化タブ選択に遷移.
		/// </summary>
		public void SetEvolveTab()
		{
			upgradeTab.Switch(false);
			evolveTab.Switch(true);
			consumeTab.Switch(false);
			eventTab.Switch(false);
		}

		/// <summary>
		/// 消費アイテムタブ選択に遷移.
		/// </summary>
		public void SetConsumeTab()
		{
			upgradeTab.Switch(false);
			evolveTab.Switch(false);
			consumeTab.Switch(true);
			eventTab.Switch(false);
		}

		/// <summary>
		/// イベントアイテムタブ選択に遷移.
		/// </summary>
		public void SetEventTab()
		{
			upgradeTab.Switch(false);
			evolveTab.Switch(false);
			consumeTab.Switch(false);
			eventTab.Switch(true);
		}
	}
}
