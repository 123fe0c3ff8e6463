/*
 * Holds references to a clear button and a decide button for the weapon upgrade material list;
 * Init changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    public class WeaponUpgradeMaterialListButtonWidget : Widget
    {
        public CommonButtonWidget clear;
        public CommonButtonWidget decide;

        public void Init()
        {
        
        }
    }
}
