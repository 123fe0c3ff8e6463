/*
 * Holds the image, ring and button references for the battle attack button. When the component
 * starts, it switches off the skill-active marker, so that marker always begins hidden.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class BattleAttackButtonWidget : Common.Widget
    {
        public Common.UIImage skillBase;
        public Common.UIImage weaponDrawer;
        public Common.UIImage weaponIcon;
        public Common.UIImage skillDrawer;
        public Common.UIImage skillIcon;
        public RectTransform skillActive;
        public Common.UIImage currentWeapon;
        public Common.UIImage buttonRing;
        public Common.UIButton button;

        void Start()
        {
            skillActive.gameObject.SetActive(false);
        }
    }
}
