/*
 * Holds a map area button's name text, its button and a new-indicator image, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleMapAreaButtonWidget : Jalsato.Service.Common.Widget
    {
        public UIText areaName;
        public UIButton button;
        public UIImage newIndicator;

    }
}
