/*
 * Shows one deck slot's character with two tabs, status and skill, plus the deck's total cost
 * against capacity. Init passes the character and its weapon to the base Init, wires the tab
 * buttons, opens the status tab, and hides the tab frame and switch button when the slot is empty.
 * Each Show method shows its own tab's label image and the button for the other tab, swaps the
 * page roots, then lets the base class fill the content.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    //---------------------------------------------------------------------------------
    public class CharaDeckListCharaStatusWidget : CommonLordStatusWidget
    {
        public UIText onSkillLabel;
        public UIImage onSkill;
        public UIText switchSkillLabel;
        public UIButton switchSkill;

        public UIText onStatusLabel;
        public UIImage onStatus;
        public UIText switchStatusLabel;
        public UIButton switchStatus;

        public RectTransform tabFrame;
        public RectTransform switchButton;

        //----------------------------------------------------------------------
        public void Init(int index, ICharacter chara)
        {
            // A null character passes a null weapon instead of reading chara.weapon.
            this.Init(index, chara, chara != null ? chara.weapon : null, true);
            switchSkill.onUpAction = ShowCharacterSkill;
            switchStatus.onUpAction = ShowCharacterStatus;
            // The status tab is what shows first after each Init.
            ShowCharacterStatus();

            ICharacterDeck deck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
            // Cost and capacity come from the player's current deck, not from this slot alone.
            SetTotalCost(deck.GetCost(), deck.GetCapacity());

            bool empty = chara == null;
            this.tabFrame.gameObject.SetActive(!empty);
            this.switchButton.gameObject.SetActive(!empty);
        }

        //----------------------------------------------------------------------
        public override void ShowCharacterStatus()
        {
            // For an empty slot this does nothing, so the panel keeps what the base Init set up.
            if (character == null)
            {
                return;
            }

            onSkill.gameObject.SetActive(false);
            onStatus.gameObject.SetActive(true);

            switchSkill.gameObject.SetActive(true);
            switchStatus.gameObject.SetActive(false);

            empty.gameObject.SetActive(false);
            skill.gameObject.SetActive(false);
            status.gameObject.SetActive(true);

            base.ShowCharacterStatus();
        }

        //----------------------------------------------------------------------
        public override void ShowCharacterSkill()
        {
            if (character == null)
            {
                return;
            }

            // Only the skill view turns the frame on. The status view leaves it as it is.
            frame.gameObject.SetActive(true);

            onSkill.gameObject.SetActive(true);
            onStatus.gameObject.SetActive(false);

            switchSkill.gameObject.SetActive(false);
            switchStatus.gameObject.SetActive(true);

            empty.gameObject.SetActive(false);
            skill.gameObject.SetActive(true);
            status.gameObject.SetActive(false);

            base.ShowCharacterSkill();
        }

        private void ShowWeaponSkillInfo()
        {
            ModalWindowMController showSkillDetailModal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            showSkillDetailModal.SetWeaponSkillDetailMode(character.weapon.masterWeapon.id, character.weapon.skillLevel);
        }

        private void ShowCharaSkillInfo()
        {
            ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            // The callback given to the modal hides that modal's game object.
            modalWindowMController.SetCharaSkillDetailMode(this.character, () => { modalWindowMController.gameObject.SetActive(false);});
        }
    }
}
