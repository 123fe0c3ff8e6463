/*
 * Holds references for a scrolling episode list: container, scroll bar area and slider, scroll
 * view, shadow, frame and close button. It has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleEpisodeListWidget : Jalsato.Service.Common.Widget
    {
        public RectTransform listContainer;
        public UIImage scrollBarArea;
        public UIImage slider;
        public UIScrollView list;
        public UIImage shadow;
        public RectTransform frame;
        public CommonButtonWidget closeButton;

    }
}
