/*
 * Builds a row of page indicator dots by cloning the hidden indicatorOff template under indicator,
 * then places the indicatorOn marker on the dot for the current index. Init rebuilds the row, and
 * SetIndex only moves the marker.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class GachaIndexIndicatorWidget : Widget
    {
        public UIImage indicatorOff;
        public UIImage indicatorOn;
        public RectTransform indicator;

        List<UIImage> indicatorOffList = new List<UIImage>();

        public void Init(int index, int maxIndicatorNum)
        {
            indicatorOff.gameObject.SetActive(false);

            // Clones from a previous Init are destroyed first, so rebuilding with a new count does
            // not leave extra dots.
            for(int i = 0; i < indicatorOffList.Count; i++)
            {
                Destroy(indicatorOffList[i].gameObject);
            }

            indicatorOffList.Clear();

            for(int i = 0; i < maxIndicatorNum; i++)
            {
                var o = Instantiate(indicatorOff);
                o.transform.SetParent(indicator, false);
                o.gameObject.SetActive(true);
                indicatorOffList.Add(o);
            }

            SetIndex(index);
        }

        public void SetIndex(int index)
        {
            // An index past the last dot leaves the marker where it was.
            if(index >= indicatorOffList.Count)
            {
                return;
            }

            // The marker copies the chosen dot's anchored position, so it lines up only while the
            // marker and the dots share the same anchoring.
            indicatorOn.rectTransform.anchoredPosition = indicatorOffList[index].rectTransform.anchoredPosition;
        }
    }
}
