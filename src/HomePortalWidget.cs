/*
 * Holds public RectTransform references for the background, shop, gacha, conquest and mission
 * entries and their badges, plus a conquest countdown text and the gachaCaimpaignBanner image,
 * with no behaviour.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomePortalWidget : Jalsato.Service.Common.Widget {
    public RectTransform background;
    public RectTransform shop;
    public RectTransform gacha;
    public RectTransform conquest;
    public RectTransform mission;
    public RectTransform marketBadge;
    public Jalsato.Service.Common.UIText conquestCountDown;
    public RectTransform conquestBadge;
    public RectTransform missionBadge;
    public Jalsato.Service.Common.UIImage gachaCaimpaignBanner;
    public RectTransform gachaBadge;
}
}
