/*
 * Confirms adding a character to an expedition deck. Init fills the status unit with the
 * character, writes the weapon's attack, defense and critical values, and wires two tab buttons
 * that switch the unit between its status and skill views. The two switch methods mirror each
 * other, so after either call exactly one tab can be pressed. The status view is shown first.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class ModalWindowLExpeditionDeckAddConfirmWidget : Widget
    {
        public UIExpeditionDeckCharaStatusUnit charaStatusUnit;
        public UIButton switchSkill;
        public UIButton switchStatus;
        public UIImage onSkill;
        public UIImage onStatus;
        
        public UIText weapnAttackValue;
        public UIText weapnDefenseValue;
        public UIText weapnCriticalValue;

        // ボタン
        public CommonButtonWidget yes;
        public CommonButtonWidget no;
        
        //------------------------------ソースはここから

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        public void Init(Character chara)
        {
            this.charaStatusUnit.Init(0, chara);
            
            // The handlers are assigned, not added, so calling Init again replaces them instead of
            // stacking them.
            switchSkill.onUpAction = SwitchCharacterSkill;
            switchStatus.onUpAction = SwitchCharacterStatus;
            
            weapnAttackValue.text = chara.weapon.attack.ToString();
            weapnDefenseValue.text = chara.weapon.defense.ToString();
            weapnCriticalValue.text = chara.weapon.critical.ToString();
            
            SwitchCharacterStatus();
        }

        /// <summary>
        /// For the tab being shown, the highlight image is on and that tab's own button is disabled
        /// and hidden. The other tab's button is enabled and visible so it can switch back.
        /// </summary>
        private void SwitchCharacterStatus()
        {
            this.charaStatusUnit.ShowCharacterStatus();
            
            this.onSkill.enabled = false;
            this.switchSkill.enabled = true;
            this.switchSkill.image.enabled = true;
            
            this.onStatus.enabled = true;
            this.switchStatus.enabled = false;
            this.switchStatus.image.enabled = false;
        }

        private void SwitchCharacterSkill()
        {
            this.charaStatusUnit.ShowCharacterSkill();
            
            this.onSkill.enabled = true;
            this.switchSkill.enabled = false;
            this.switchSkill.image.enabled = false;

            this.onStatus.enabled = false;
            this.switchStatus.enabled = true;
            this.switchStatus.image.enabled = true;
        }
    }
}
