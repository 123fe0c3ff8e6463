/*
 * Holds the text, name label and speech balloon for the sale screen's guide character.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class WeaponSaleNaviCharaWidget : Widget {
        public UIText naviText;
        public UIText naviCharaNameValue;
        public UIImage balloon;
    }
}
