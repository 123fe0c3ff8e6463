/*
 * Holds one button reference, goGuildBattle, for other code to wire; the widget adds no behaviour
 * of its own.
 */
namespace Jalsato.Service.Noraneco
{
    using UnityEngine;
    using UnityEngine.UI;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;
    using Jalsato.Service.Common;

    public class GuildBattleButtonWidget : Widget
    {
        public UIButton goGuildBattle;
    }
}
