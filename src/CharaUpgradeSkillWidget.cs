/*
 * Shows a character's active skill and up to passiveSkillListItems.Length passive skills, and
 * wires the two upgrade buttons. Init stores the character and the callbacks, then calls Refresh,
 * which fills the text fields from master data, chooses the base or final version of each passive
 * skill by level, and grays out passives the character does not have. Refresh ends by starting a
 * check, delayed by one frame, that turns vertical scrolling on or off once the layout has
 * settled.
 */
namespace Jalsato.Service.Noraneco
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using GameData;
    using Master;

    public class CharaUpgradeSkillWidget : Widget
    {
        [SerializeField]
        public RectTransform skillListContainer;
        [SerializeField]
        public UIScrollView skillList;
        [SerializeField]
        public CommonButtonWidget passiveSkillUpgrade;
        [SerializeField]
        public UIText passiveSkill3Detail;
        [SerializeField]
        public UIText passiveSkill3Name;
        [SerializeField]
        public UIText passiveSkill2Detail;
        [SerializeField]
        public UIText passiveSkill2Name;
        [SerializeField]
        public UIText passiveSkill1Detail;
        [SerializeField]
        public UIText passiveSkil1lName;
        [SerializeField]
        public UIText passiveSkillLabel;
        [SerializeField]
        public RectTransform passiveSkill;
        [SerializeField]
        public CommonButtonWidget activeSkillUpgrade;
        [SerializeField]
        public UIText activeSkillDetail;
        [SerializeField]
        public UIText activeSkillName;
        [SerializeField]
        public UIText activeSkillLabel;
        [SerializeField]
        public RectTransform activeSkill;
        [SerializeField]
        public CanvasGroup canvasGroup;
        [SerializeField]
        public UICharaUpgradeSkillListItem[] passiveSkillListItems;
        [SerializeField]
        public GameObject empty;
        [SerializeField]
        public UIImage activeSkillElement;

        private ICharacter character;

        public void Init(ICharacter chara, Action onActiveSkill, Action onPassiveSkill)
        {
            this.character = chara;
            // Assignment replaces any previous callback, so calling Init again does not stack
            // handlers.
            this.activeSkillUpgrade.button.onUpAction = onActiveSkill;
            this.passiveSkillUpgrade.button.onUpAction = onPassiveSkill;
            Refresh();
        }

        public void Refresh()
        {
            this.activeSkillName.text = UIUtility.GetCharacterActiveSkillName(this.character);
            this.activeSkillDetail.text = this.character.masterObject.activeSkillDescription;
            this.activeSkillElement.imageName = UIUtility.GetElementIconImageName(this.character.masterObject.element, "S");
            this.activeSkillElement.Initialize(null);

            IEnumerable<PassiveSkill.Element> myMasterSkillList = this.character.my.GetMasterPassiveSkills();
            List<Jalsato.Service.Noraneco.Master.Object.PassiveSkill> objList = this.character.masterObject.GetPassiveSkills();

            int index = 0;
            int equippedPassiveSkillNum = 0;

            foreach (Jalsato.Service.Noraneco.Master.Object.PassiveSkill skillObject in objList)
            {
                int masterPassiveSkillId = skillObject.masterPassiveSkillId;
                // The final skill replaces the base one once its unlock level is reached, or at
                // once when there is no base skill. For example, base 101, final 201 and unlock
                // level 60 give 101 at level 45 and 201 at level 60.
                if (skillObject.finalMasterPassiveSkillId > 0)
                {
                    if (masterPassiveSkillId == 0 || this.character.level >= skillObject.finalPassiveSkillUnlockedLevel)
                    {
                        masterPassiveSkillId = skillObject.finalMasterPassiveSkillId;
                    }
                }

                // Skipped skills do not use up a row, so index counts only the rows actually
                // filled.
                if (masterPassiveSkillId == 0) continue;

                PassiveSkill.Element master = Jalsato.Service.Noraneco.Master.PassiveSkill.Get(masterPassiveSkillId);
                if (master == null) continue;

                // passiveSkillListItems needs at least as many entries as the skills shown here;
                // more skills than that would index past the end of the array.
                UICharaUpgradeSkillListItem item = this.passiveSkillListItems[index];
                item.gameObject.SetActive(true);

                item.skillName.text = UIUtility.GetCharacterPassiveSkillName(masterPassiveSkillId, this.character.passiveSkillLevel);

                // A skill counts as equipped only if it is in the character's own passive skill
                // list, and only equipped skills enable the upgrade button.
                if (myMasterSkillList.Contains(master))
                {
                    item.skillDescription.text = master.GetDescription(this.character.passiveSkillLevel, MasterExchange.GetCharacterPassiveSkillLevelMax());
                    equippedPassiveSkillNum++;
                }
                else
                {
                    // The description is replaced with the required-level message, filled with
                    // that level, only while the character is below the final unlock level.
                    if (this.character.level < skillObject.finalPassiveSkillUnlockedLevel)
                    {
                        item.skillDescription.text = string.Format(MasterText.Localize("ui_chara_passive_skill_required_level"), skillObject.finalPassiveSkillUnlockedLevel);
                    }

                    // Color tags wrap text that is already set, so this step must come after both
                    // the name and the description are assigned.
                    item.skillName.text = UIUtility.AddColorTag(item.skillName.text, UIUtility.GrayoutColor);
                    item.skillDescription.text = UIUtility.AddColorTag(item.skillDescription.text, UIUtility.GrayoutColor);
                }

                index++;
            }

            // The empty placeholder shows when no passive skill produced a row.
            this.empty.gameObject.SetActive(index == 0);

            if (equippedPassiveSkillNum > 0)
            {
                this.passiveSkillUpgrade.Enable(true);
            }
            else
            {
                this.passiveSkillUpgrade.Disable(true);
            }

            // Rows left over from an earlier Refresh that showed more skills are hidden here.
            for (int i = index; i < this.passiveSkillListItems.Length; i++)
            {
                this.passiveSkillListItems[i].gameObject.SetActive(false);
            }

            UpdateScrollView();
        }

        private IEnumerator WaitForContentSizeFitter(Action onFinish)
        {
            // Waiting one frame lets the layout components resize the content before its size is
            // read.
            yield return null;
            onFinish();
        }

        private void UpdateScrollView()
        {
            // The position is reset before the delayed size check, so each Refresh shows the list
            // from the same starting position.
            this.skillList.verticalNormalizedPosition = 1f;

            StartCoroutine(WaitForContentSizeFitter(delegate
            {
                // This compares sizeDelta.y values rather than rendered rect heights, so the
                // result depends on how both RectTransforms are anchored.
                bool shouldbeVertical = this.skillList.transform.GetComponent<RectTransform>().sizeDelta.y < skillListContainer.sizeDelta.y;

                this.skillList.vertical = shouldbeVertical;
            }));
        }
    }
}
