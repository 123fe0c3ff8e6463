/*
 * Holds public references to a mail button, its icon, a badge value text and the badge's
 * RectTransform, without behaviour.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomeMailWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIButton mailButton;
    public Jalsato.Service.Common.UIImage mailButtonIcon;
    public Jalsato.Service.Common.UIText mailBadgetValue;
    public RectTransform mailBadge;
}
}
