/*
 * Holds public references to a banner background, item button, scroll view and indicator image,
 * with no behaviour of its own.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomeBannerWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIImage bannerBackground;
    public Jalsato.Service.Common.UIButton bannerItem;
    public Jalsato.Service.Common.UIScrollView bannerScroller;
    public Jalsato.Service.Common.UIImage bannerIndicator;
}
}
