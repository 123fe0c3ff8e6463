/*
 * Holds references for a map city icon: base and icon images, name text and image, and the
 * complete and new status images, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleMapCityIconWidget : Jalsato.Service.Common.Widget
    {
        public UIImage cityBase;
        public UIImage cityIcon;
        public UIText cityNameValue;
        public UIImage cityName;
        public UIImage statusComplete;
        public UIImage statusNew;

    }
}
