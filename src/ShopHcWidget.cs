/*
 * Builds the list of buyable HC products from the shop's gglProductList. It shows only TYPE_SM_HC
 * products, and a campaign product only while its start and end times bracket the server time.
 * Init hides the template row, then BuildHcList walks the products and fills pooled copies of the
 * template in gameObjectList before cloning new ones under container. Each shown row is
 * initialised with the shop and its product. Pooled rows left over from a longer earlier build are
 * hidden, so calling Init again rebuilds the list without destroying objects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using JalsatoGameLib;

namespace Jalsato.Service.Noraneco
{
    public class ShopHcWidget : Jalsato.Service.Common.Widget
    {
        public UIImage underDescription;
        public UIText hcBuyDescription;
        public UIText lawLabel;
        public UIButton contact;
        public UIButton ageVerification;
        public UIButton terms;
        public UIButton law;
        public UIText termsLebel;
        public UIText agetVerificationLebel;
        public UIText contactLebel;
        public RectTransform underButtons;
        public UIText priceHcNum;
        public UIText hcName;
        public UIImage hc360;
        public UIImage hc250;
        public UIImage hc125;
        public UIImage hc50;
        public UIImage hc25;
        public UIImage hc5;
        public RectTransform hcIcon;
        public UIText hcDescription;
        public UIButton hcListItem;
        public RectTransform hcListContainer;
        public UIScrollView hcList;

        public RectTransform container;
        public UIShopHcItem shopHcItem;

        /// <summary>
        /// Created lazily and kept across rebuilds; slot i holds the row for the i-th visible
        /// product, and slots beyond the current count are deactivated rather than destroyed.
        /// </summary>
        private List<GameObject> gameObjectList;

        public void Init(Shop shop)
        {
            // Hiding the template first keeps it from appearing as a row; clones copy its inactive
            // state, so each is activated explicitly after it is initialised.
            shopHcItem.gameObject.SetActive(false);

            BuildHcList(shop);
        }

        private void BuildHcList(Shop shop)
        {
            ProductList productList = shop.gglProductList;

            if (gameObjectList == null)
            {
                gameObjectList = new List<GameObject>();
            }

            // The server time is read once, so every product in this pass is checked against the
            // same moment.
            int now = ServerTime.now;

            // Counts visible products only, so it is both the next pool slot to fill and, after
            // the loop, the number of slots in use.
            int addCount = 0;
            int listCount = productList.getProductCount();
            Product product = null;

            for (int i = 0; i < listCount; i++)
            {
                product = productList.getProduct(i);
                if (!CheckVisible(product, now))
                {
                    continue;
                }

                GameObject obj = null;

                // Reuses an existing slot when there is one: with 3 pooled rows and 5 visible
                // products, slots 0 to 2 are reused and two new clones are appended.
                if (addCount < gameObjectList.Count)
                {
                    obj = gameObjectList[addCount];
                }
                else
                {
                    obj = GameObject.Instantiate<GameObject>(shopHcItem.gameObject);
                    obj.transform.SetParent(container);
                    // SetParent keeps world scale by default, so the local scale is reset to match
                    // the template's size inside container.
                    obj.transform.localScale = Vector3.one;

                    gameObjectList.Add(obj);
                }

                UIShopHcItem uiHcItem = obj.GetComponent<UIShopHcItem>();
                uiHcItem.Init(shop, product);
                obj.gameObject.SetActive(true);

                addCount++;
            }

            //テンプレートは非表示に
            shopHcItem.gameObject.SetActive(false);
            //未使用スロットは非表示
            for (int i = addCount; i < gameObjectList.Count; i++)
            {
                // With addCount 2 and 5 pooled rows, rows 2, 3 and 4 are hidden here.
                gameObjectList[i].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Returns true for TYPE_SM_HC products with no campaign, or whose campaign window contains
        /// now. Both bounds are inclusive, so a product is visible at exactly its start or end
        /// second.
        /// </summary>
        private bool CheckVisible(Product product, int now)
        {
            if (product.getProductType() != Constant.ProductType.TYPE_SM_HC)
            {
                return false;
            }

            if (product.getCampaignType() == Constant.CampaignType.NONE)
            {
                return true;
            }

            string startDatetime = product.getStartDatetime();
            string endDatetime = product.getEndDatetime();

            // Times are compared as int Unix seconds, and the end time is parsed only after the
            // start check passes.
            int startTimestamp = ServerTime.UtcToUnixTime(startDatetime);
            if (now < startTimestamp)
            {
                return false;
            }

            int endTimestamp = ServerTime.UtcToUnixTime(endDatetime);
            if (endTimestamp < now)
            {
                return false;
            }

            return true;
        }

    }
}
