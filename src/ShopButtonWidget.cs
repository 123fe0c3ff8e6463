/*
 * Holds only the pressed-state image of a shop button, with no logic.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class ShopButtonWidget : Jalsato.Service.Common.Widget
    {
        public UIImage shopButtonPress;
    }
}
