/*
 * Builds a guild shop list by cloning a template item once per shop element, and reveals it only
 * when every clone reports ready. The canvas group stays transparent and non-interactive until
 * then. Each item gets Refresh, which reruns Init and rebuilds the whole list, while RefreshCanBuy
 * only updates the buy state of the items already there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドアイテム。
	/// </summary>
	public class GuildItemWidget : Widget
	{
		public UIText priceGuildCoinNum;
		public UIButton buyItem;
		public UIText soldOut;
		public UIText itemDescription;
		public UIText itemName;
		public UIImage itemIcon;
		public UIButton itemListItem;
		public RectTransform itemListContainer;
		public UIScrollView itemList;
		public RectTransform container;
		public UIShopItem item;

		private CanvasGroup canvasGroup;
		private List<UIShopItem> guildShopItemList;
		private Player.PlayerGuildShop shopInfo;

		public void Init(Player.PlayerGuildShop shopInfo)
		{
			this.shopInfo = shopInfo;
			if( guildShopItemList == null ) {
				guildShopItemList = new List<UIShopItem>();
			}
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = 0;
			canvasGroup.interactable = false;
			
			StartCoroutine(InitInternal(shopInfo));
		}

		private void Clear()
		{
			// Destroys the previous clones so that a rebuild does not stack new rows on top of old
			// ones.
			if( guildShopItemList == null ) { return; }

			foreach(UIShopItem p in guildShopItemList) {
				Destroy(p.gameObject);
			}
			guildShopItemList.Clear();
		}

		private IEnumerator InitInternal(Player.PlayerGuildShop shopInfo)
		{
			canvasGroup.alpha = 0;
			canvasGroup.interactable = false;

			Clear();
			item.gameObject.SetActive(false);

			var itemList = shopInfo.GetShopItems();

			// Indices start at 1 and follow element order, and the same index is passed to
			// CanBuyByIndex.
			int idx = 1;
			foreach(GuildShopItem.Element itemData in itemList) {
				// Clones stay inactive until every icon has loaded.
				var p = Instantiate(item);
				p.gameObject.SetActive(false);
				p.transform.SetParent(container);
				p.transform.localScale = Vector3.one;

				p.InitForGuildItem(idx, itemData,
					shopInfo.CanBuyByIndex(idx),
					Refresh);
                
				guildShopItemList.Add(p);
				++idx;
			}
            
			item.gameObject.SetActive(false);

			// Waits one frame at a time; an empty list passes at once, and the panel is shown with
			// no rows.
			while(CheckIconLoad(guildShopItemList) == false) {
				yield return null;
			}
			foreach(UIShopItem p in guildShopItemList) {
				p.gameObject.SetActive(true);
			}

			canvasGroup.alpha = 1;
			canvasGroup.interactable = true;
		}
        
		/// <summary>
		/// 交換可否を更新
		/// </summary>
		public void RefreshCanBuy()
		{
			// Skips a destroyed widget (Unity null check), and also a call made before Init has
			// created the list.
			if( this == null || guildShopItemList == null ) {
				return;
			}
			foreach(UIShopItem p in guildShopItemList) {
				// Uses the index stored on each item, without rebuilding the list.
				p.ValidateGc(shopInfo.CanBuyByIndex(p.masterGuildShopItemIndex), Refresh);
			}
		}
        
		/// <summary>
		/// 再読み込み
		/// </summary>
		private void Refresh()
		{
			Init(shopInfo);
		}
        
		/// <summary>
		/// 全てのアイコン画像を読み込んだかどうか。
		/// </summary>
		private bool CheckIconLoad(List<UIShopItem> list)
		{
			foreach(UIShopItem p in list) {
				if( p.ready == false ) {
					return false;
				}
			}
			return true;
		}
	}
}
