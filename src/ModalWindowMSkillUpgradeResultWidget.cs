/*
 * Lists a character's upgraded skills in a scroll view. Each Init first hides every prepared list
 * item, then fills items from the front: one item for the active skill, or one for each passive
 * skill that resolves to a master entry. It ends by starting a coroutine that sets up vertical
 * scrolling for the list container.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.Master.PassiveSkill;
using static Jalsato.Service.Noraneco.Master.Object;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
    public class ModalWindowMSkillUpgradeResultWidget : Widget
    {
        public UISkillDetailListNode[] skillListItems;
        public VerticalLayoutGroup verticalLayoutGroup;

        public CommonButtonWidget ok;
        public UIScrollView skillList;
        public RectTransform skillListContainer;

//------------------------------ソースはここから

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }
    
        public void InitForActiveSkill(ICharacter character)
        {
            for (var i = 0; i < this.skillListItems.Length; i++)
            {   
                this.skillListItems[i].gameObject.SetActive(false);
            }

            // Only the first item is used for the active skill.
            var item = this.skillListItems[0];
            item.gameObject.SetActive(true);
            item.InitCharacterActiveSkill(character.masterObject, character.activeSkillLevel, "XS", false);

            StartCoroutine(UIUtility.InitializeVerticalScroll(this.skillList, this.skillListContainer));
        }

        public void InitForPassiveSkill(ICharacter character)
        {
            for (var i = 0; i < this.skillListItems.Length; i++)
            {
                this.skillListItems[i].gameObject.SetActive(false);
            }

            IEnumerable<Master.PassiveSkill.Element> characterMasterPassiveSkillsList = character.my.GetMasterPassiveSkills();
            Dictionary<int, Master.PassiveSkill.Element> characterMasterPassiveSkills = new Dictionary<int, Master.PassiveSkill.Element>();
            foreach (var masterPassiveSkill in characterMasterPassiveSkillsList)
            {
                // Add throws if two master passive skills share the same id.
                characterMasterPassiveSkills.Add(masterPassiveSkill.id, masterPassiveSkill);
            }
            
            List<Master.Object.PassiveSkill> passiveSkills =  character.masterObject.GetPassiveSkills();
            var count = 0;
            foreach (var masterPassiveSkillObject in passiveSkills)
            {
                var passiveSkillMasterId = masterPassiveSkillObject.masterPassiveSkillId;
                // Example: with base id 101, final id 201 and unlock level 30, a level 25
                // character shows 101 and a level 30 character shows 201. With a base id of 0, the
                // final id is used at any level.
                if (masterPassiveSkillObject.finalMasterPassiveSkillId > 0)
                {
                    if (passiveSkillMasterId == 0 || character.level >= masterPassiveSkillObject.finalPassiveSkillUnlockedLevel)
                    {
                        passiveSkillMasterId = masterPassiveSkillObject.finalMasterPassiveSkillId;
                    }
                }

                
                Master.PassiveSkill.Element passiveSkill = Master.PassiveSkill.Get(passiveSkillMasterId);
                if (passiveSkill == null)
                {
                    // A slot whose id has no master entry is skipped without advancing count, so
                    // it uses no list item.
                    continue;
                }
                
                // レベルが足りず解放されていないスキル
                bool unopened = character.level < passiveSkills[count].finalPassiveSkillUnlockedLevel;

                string requireClearLevel = string.Empty;
                if (unopened)
                {
                    requireClearLevel = string.Format(MasterText.Localize("ui_skill_detai_description_required_level2"), passiveSkills[count].finalPassiveSkillUnlockedLevel);
                }
                
                // count indexes the items in order, so skillListItems needs at least as many
                // entries as there are skills shown.
                var item = this.skillListItems[count];
                item.gameObject.SetActive(true);
                item.InitPassiveSkill(passiveSkill.id, character.passiveSkillLevel, unopened, requireClearLevel);

                count++;
            }
            
            StartCoroutine(UIUtility.InitializeVerticalScroll(skillList, skillListContainer));
        }
    }
}
