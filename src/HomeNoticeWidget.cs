/*
 * Holds public references to a notice button, its badge value text and the badge RectTransform,
 * with no logic.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomeNoticeWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIButton noticeButton;
    public Jalsato.Service.Common.UIText noticeBadgeValue;
    public RectTransform noticeBadge;
}
}
