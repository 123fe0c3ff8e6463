/*
 * Exposes seven public button references, named for gacha, shop, deck, expedition, event, guild
 * and story; the class adds no logic and assigns no actions to them.
 */
namespace Jalsato.Service.Noraneco {
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

public class HomeButtonsCenterBottomWidget : Jalsato.Service.Common.Widget {
    public Jalsato.Service.Common.UIButton openGacha;
    public Jalsato.Service.Common.UIButton openShop;
    public Jalsato.Service.Common.UIButton openDeck;
    public Jalsato.Service.Common.UIButton openExpedition;
    public Jalsato.Service.Common.UIButton openEvent;
    public Jalsato.Service.Common.UIButton openGuild;
    public Jalsato.Service.Common.UIButton openStory;
}
}
