/*
 * Holds the gacha menu banners and arrows and lays out its page indicator. InitIndicator clones
 * the hidden indicatorOff template max times into indicatorContainer and positions each clone.
 * SetIndicatorPosition then moves indicatorOn onto one of those slots, using the count from the
 * last InitIndicator, so it must run after it.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Jalsato.Service.Noraneco
{
    public class GachaMenuWidget : Widget
    {
        public UIImage gachaMenuBg;
        public UIImage indicatorOff;
        public UIImage indicatorOn;
        public RectTransform indicator;
        public RectTransform rightBanner;
        public RectTransform leftBanner;
        public UIImage banner;
        public UIImage centerBannerFrame;
        public RectTransform centerBanner;
        public RectTransform banners;
        public RectTransform arrow;
        public UIButton backGacha;
        public UIButton nextGacha;
        public RectTransform indicatorContainer;

        List<UIImage> indicatorList = new List<UIImage>();

        public void InitIndicator(int max)
        {
            indicatorOff.gameObject.SetActive(false);

            // Earlier clones are destroyed before rebuilding, so the dot count matches max.
            for(int i = 0; i < indicatorList.Count; i++)
            {
                Destroy(indicatorList[i].gameObject);
            }

            indicatorList.Clear();

            indicatorOff.gameObject.SetActive(false);

            for(int i = 0; i < max; i++)
            {
                var o = Instantiate(indicatorOff.gameObject);
                o.transform.SetParent(indicatorContainer.transform, false);
                o.SetActive(true);
                var image = o.GetComponent<UIImage>();
                SetPosition(image, i, max);
                indicatorList.Add(image);
            }

            // Moves the on marker to the end of its parent's children, so it draws over the
            // earlier siblings.
            indicatorOn.transform.SetAsLastSibling();
        }

        /// <summary>
        /// Centres the row on x 496 with 44 units between dots, at y -30. For max 3 the x values
        /// are 452, 496 and 540, and a single dot sits at 496.
        /// </summary>
        private void SetPosition(UIImage image, int index, int max)
        {
            var pos = image.rectTransform.anchoredPosition;
            pos.x = 496 - (max - 1) * 44 * 0.5f + index * 44;
            pos.y = -30;
            image.rectTransform.anchoredPosition = pos;
        }

        public void SetIndicatorPosition(int index)
        {
            SetPosition(indicatorOn, index, indicatorList.Count);
        }
    }
}
