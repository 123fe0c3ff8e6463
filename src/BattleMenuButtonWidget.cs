/*
 * Exposes the battle menu button as an inspector-assigned field.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class BattleMenuButtonWidget : Widget
    {
        public UIButton menuButton;
    }
}
