/*
 * Exposes the battle pause button as an inspector-assigned field.
 */
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattlePauseWidget : Widget
    {
        public    UIButton    pause;
    }
}
