/*
 * Holds references for one event banner row in a scroll view: banner image, label, background and
 * button, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleEventBannerScrollIViewtemWidget : Jalsato.Service.Common.Widget
    {
        public UIImage eventBanner;
        public UIText eventBannerLabelValue;
        public UIImage eventBannerBackground;
        public UIButton eventBannerItem;
    }
}
