/*
 * Holds references for one episode banner row in a scroll view: title, number and label texts,
 * background image and button, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{    public class SingleEpisodeBannerScrollIViewtemWidget : Jalsato.Service.Common.Widget
    {
        public UIText questTitle;
        public UIText questNumber;
        public UIText questBannerLabel;
        public UIImage questBannerBackground;
        public UIButton questBannerItem;
    }
}
