/*
 * Holds an element compatibility label and a button named showElementCompatible, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleElementCompatibleWidget : Jalsato.Service.Common.Widget
    {
        public UIText elementConparibleLabel;
        public UIButton showElementCompatible;
    }
}
