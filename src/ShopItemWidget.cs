/*
 * Fills the item shop list from the ItemShop master data, showing each entry whose openAt to
 * closeAt window contains the current server time. Init also makes the owned-items button enqueue
 * "owned_items" on the shop's event queue. Rows reuse pooled copies of the shopItem template
 * before new clones are made under container. Surplus pooled rows from an earlier, longer build
 * are hidden instead of destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class ShopItemWidget : Jalsato.Service.Common.Widget
    {
        public UIText priceHcNum;
        public UIText itemDescription;
        public UIText itemName;
        public UIImage itemIcon;
        public UIButton itemListItem;
        public RectTransform itemListContainer;
        public UIScrollView itemList;
        public CommonButtonWidget openOwnItem;

        public RectTransform container;
        public UIShopItem shopItem;

        /// <summary>
        /// Kept across Init calls; slot i holds the row for the i-th shown element.
        /// </summary>
        private List<GameObject> gameObjectList;

        public void Init(Shop shop)
        {
            // Assigned with = on every Init call, so repeated calls replace the handler rather
            // than adding another.
            openOwnItem.button.onUpAction = () =>
            {
                shop.eventQueue.Enqueue("owned_items");
            };

            if (gameObjectList == null)
            {
                gameObjectList = new List<GameObject>();
            }

            // One server time snapshot serves the whole pass; both window bounds are inclusive, so
            // an entry opening at exactly now is shown.
            int now = ServerTime.now;
            int startTimestamp = 0;
            int endTimestamp = 0;

            int addCount = 0;

            foreach (Jalsato.Service.Noraneco.Master.ItemShop.Element current in Jalsato.Service.Noraneco.Master.ItemShop.instance)
            {
                // check if UnixTime starts later than now, if so, don't go any further
                //開始時間が早過ぎる
                startTimestamp = ServerTime.UtcToUnixTime(current.openAt);
                if (now < startTimestamp)
                {
                    continue;
                }

                endTimestamp = ServerTime.UtcToUnixTime(current.closeAt);
                if (endTimestamp < now)
                {
                    continue;
                }

                GameObject obj = null;

                // Reuses slot addCount if it exists, otherwise clones the template and appends it,
                // so the pool index always equals addCount.
                if (addCount < gameObjectList.Count)
                {
                    obj = gameObjectList[addCount];
                }
                else
                {
                    obj = GameObject.Instantiate<GameObject>(shopItem.gameObject);
                    obj.transform.SetParent(container);
                    // SetParent keeps world scale by default, so local scale is reset to match the
                    // template's size in container.
                    obj.transform.localScale = Vector3.one;

                    gameObjectList.Add(obj);
                }


                UIShopItem uiShopItem = obj.GetComponent<UIShopItem>();
                uiShopItem.InitForItem(current);
                obj.gameObject.SetActive(true);

                addCount++;

            }

            //テンプレートは非表示に
            shopItem.gameObject.SetActive(false);
            //未使用スロットは非表示
            for (int i = addCount; i < gameObjectList.Count; i++)
            {
                // Rows left from a previous call with more open entries are deactivated here.
                gameObjectList[i].gameObject.SetActive(false);
            }
        }
    }
}
