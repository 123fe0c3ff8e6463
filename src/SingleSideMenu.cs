/*
 * Holds references for a scrolling side menu: list container, scroll bar area and slider, scroll
 * view and back button, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleSideMenu : Jalsato.Service.Common.Widget
    {
        public RectTransform listContainer;
        public UIImage scrollBarArea;
        public UIImage slider;
        public UIScrollView list;
        public CommonButtonWidget backButton;

    }
}
