/*
 * Holds four public CommonButtonWidget references, named for gacha, event, deck and story, with no
 * behaviour of its own.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomeButtonsRightBottomWidget : Jalsato.Service.Common.Widget {
    public CommonButtonWidget openGacha;
    public CommonButtonWidget openEvent;
    public CommonButtonWidget openDeck;
    public CommonButtonWidget openStory;
}
}
