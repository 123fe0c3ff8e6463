/*
 * Holds references for one city's info panel: image, frame, icon, name text and a container
 * transform, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleCityInfoWidget : Jalsato.Service.Common.Widget
    {
        public UIImage cityImage;
        public UIImage cityImageFrame;
        public UIImage cityIcon;
        public UIText cityName;
        public RectTransform cIty;
    }
}
