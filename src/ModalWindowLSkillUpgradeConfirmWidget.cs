/*
 * Fills the skill upgrade confirmation modal for a character's active or passive skill at its next
 * level. Each Init method fills a fixed pool of material icons from the required-material table,
 * compares held and required counts, and hides the unused slots. It then fills before/after skill
 * rows and hides the rows it did not use. Next it asks the character whether the upgrade is
 * allowed, enabling OK with a confirmation text or disabling it with a warning in the negative
 * color. Last it starts a coroutine that sets up the vertical scroll of the skill list.
 */
namespace Jalsato.Service.Noraneco
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.GameData;
    using Jalsato.Service.Noraneco.Master;

    /// <summary>
    /// スキル強化の確認界面
    /// </summary>
    public class ModalWindowLSkillUpgradeConfirmWidget : Widget
    {
        /// <summary>
        /// キャンセルする
        /// </summary>
        public CommonButtonWidget cancel = null;

        /// <summary>
        /// 研究する
        /// </summary>
        public CommonButtonWidget ok = null;

        /// <summary>
        /// Holds the confirmation or warning text, which each Init call rewrites.
        /// </summary>
        public UIText description = null;

        /// <summary>
        /// 消費素材
        /// </summary>
        public RectTransform evolutionConfirm = null;

        /// <summary>
        /// 素材背景
        /// </summary>
        public UIImage materialBg = null;

        /// <summary>
        /// material数
        /// </summary>
        public UIText materialNum1 = null;

        /// <summary>
        /// Material icon
        /// </summary>
        public CommonIconWidget materialIcon1 = null;

        /// <summary>
        /// 素材１
        /// </summary>
        public RectTransform material1 = null;

        /// <summary>
        /// 素材
        /// </summary>
        public RectTransform materials = null;

        /// <summary>
        /// 下線
        /// </summary>
        public UIImage footerLine = null;

        /// <summary>
        /// スキルリストコンテナ
        /// </summary>
        public RectTransform skillListContainer = null;

        /// <summary>
        /// スキルリストスクロール
        /// </summary>
        public UIScrollView skillList = null;

        /// <summary>
        /// スキル解放後説明
        /// </summary>
        public UIText skillAfterDescription = null;

        /// <summary>
        /// スキル解放後名前
        /// </summary>
        public UIText skillAfterName = null;

        /// <summary>
        /// アンロックペットicon
        /// </summary>
        public UIImage lockIconAfter = null;

        /// <summary>
        /// 進化が足らないの文字表示
        /// </summary>
        public UIText evolutionLockAfter = null;

        /// <summary>
        /// 解放後ロック
        /// </summary>
        public RectTransform lockedAfter = null;

        /// <summary>
        /// スキル解放後
        /// </summary>
        public RectTransform skillAfter = null;

        /// <summary>
        /// スキル解放前説明
        /// </summary>
        public UIText skillBeforeDescription = null;

        /// <summary>
        /// スキル解放前名前
        /// </summary>
        public UIText skillBeforeName = null;

        /// <summary>
        /// 解放前ロックaicon
        /// </summary>
        public UIImage lockIconBefore = null;

        /// <summary>
        /// 進化が足らないの文字表示
        /// </summary>
        public UIText evolutionLockBefore = null;

        /// <summary>
        /// 解放前ロック
        /// </summary>
        public RectTransform lockedBefore = null;

        /// <summary>
        /// スキル解放前
        /// </summary>
        public RectTransform skillBefore = null;

        /// <summary>
        /// スキルリストアイテム
        /// </summary>
        public RectTransform skillListItem = null;

        /// <summary>
        /// スキル比較の際アイテム
        /// </summary>
        public UICharaUpgradeSkillCompareListItem[] skillListItems = null;

        /// <summary>
        /// 消費素材を減表示するウィジェット
        /// </summary>
        public UICharaUpgradeMaterialIcon[] itemIcons = null;

        /// <summary>
        /// OnEntryAnimation
        /// </summary>
        public void OnEntryAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// OnExitAnimation
        /// </summary>
        public void OnExitAnimation()
        {
            this.gameObject.GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void InitForActiveSkill(ICharacter character)
        {
            // アイテム
            Dictionary<int, int> items = character.my.GetRequiredMaterialToEnhanceActiveSkill(character.activeSkillLevel + 1);

            // i counts filled icon slots rather than dictionary entries, so skipped entries leave
            // no gaps.
            int i = 0;

            foreach (KeyValuePair<int, int> requiredItem in items)
            {
                // When there are more materials than icon slots, the extra materials are not
                // shown.
                if (i >= this.itemIcons.Length)
                {
                    break;
                }

                // Entries with an id or count of 0 or less are skipped without using a slot; for
                // {(0,5),(101,3)} item 101 goes into slot 0.
                if (0 >= requiredItem.Key || 0 >= requiredItem.Value)
                {
                    continue;
                }

                UICharaUpgradeMaterialIcon ui = this.itemIcons[i];
                ui.gameObject.SetActive(true);
                ui.icon.InitializeItemMode(requiredItem.Key);
                ui.icon.DisableTap();

                // The player's held quantity and the required count are formatted together by
                // UIUtility.
                int quantity = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(requiredItem.Key).quantity;
                int required = requiredItem.Value;

                ui.quantity.text = UIUtility.GetQuantityFormatString(quantity, required);

                ++i;
            }

            // Hides every slot from the first unfilled one; with 4 slots and 2 materials, slots 2
            // and 3 are hidden.
            for (int j = i; j < this.itemIcons.Length; ++j)
            {
                this.itemIcons[j].gameObject.SetActive(false);
            }

            // スキル
            var skillListItem1 = this.skillListItems[0];
            // The active skill uses only the first row, showing the current level before and level
            // + 1 after; all other rows are hidden below.
            skillListItem1.gameObject.SetActive(true);
            skillListItem1.skillBefore.InitCharacterActiveSkill(character.masterObject, character.activeSkillLevel, "XS", false);
            skillListItem1.skillAfter.InitCharacterActiveSkill(character.masterObject, character.activeSkillLevel + 1, "XS", true);

            for (int j = 1; j < this.skillListItems.Length; ++j)
            {
                this.skillListItems[j].gameObject.SetActive(false);
            }

            // The check is made for level + 1, the same level whose materials were listed above.
            ErrorCode result = character.my.CanEnhanceActiveSkill(character.activeSkillLevel + 1);

            if (result == ErrorCode.Ok)
            {
                this.ok.Enable(false);

                this.description.text = MasterText.Localize("ui_desc_chara_passiveskill_levelup_confirm");
            }
            else
            {
                // Only two codes get their own text; for any other failing code the text already
                // in description is kept, then disabled and colored the same way.
                if (result == ErrorCode.MaterialShortage)
                {
                    this.description.text = MasterText.Localize("ui_attention_material_shortage");
                }
                else if (result == ErrorCode.ExceedLimit)
                {
                    this.description.text = MasterText.Localize("ui_attention_exceed_limit");
                }

                this.ok.Disable(false);

                // Whatever text was chosen above is wrapped in the negative color tag.
                this.description.text = UIUtility.AddColorTag(this.description.text, UIUtility.NegativeColor);
            }

            // Started on this widget, so the scroll setup runs as a coroutine after the rows have
            // been filled.
            this.StartCoroutine(UIUtility.InitializeVerticalScroll(this.skillList, this.skillListContainer));
        }

        /// <summary>
        /// Uses the same material and OK/description steps as the active-skill version, but formats
        /// the quantities itself and lists every passive skill of the character, one row each.
        /// </summary>
        public void InitForPassiveSkill(ICharacter character)
        {
            // アイテム
            Dictionary<int, int> items = character.my.GetRequiredMaterialToEnhancePassiveSkill(character.passiveSkillLevel + 1);

            int i = 0;

            foreach (KeyValuePair<int, int> requiredItem in items)
            {
                if (i >= this.itemIcons.Length)
                {
                    break;
                }

                if (0 >= requiredItem.Key || 0 >= requiredItem.Value)
                {
                    continue;
                }

                UICharaUpgradeMaterialIcon ui = this.itemIcons[i];
                ui.gameObject.SetActive(true);
                ui.icon.InitializeItemMode(requiredItem.Key);
                ui.icon.DisableTap();

                int quantity = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(requiredItem.Key).quantity;
                int required = requiredItem.Value;
                string quantityString = quantity.ToString();

                // Only the held count is colored when it falls short: held 2 of 5 gives a colored
                // "2" then "/5", and held 7 of 5 gives plain "7/5".
                if (required > quantity)
                {
                    quantityString = UIUtility.AddColorTag(quantityString, UIUtility.NegativeColor);
                }

                ui.quantity.text = string.Format("{0}/{1}", quantityString, required);

                ++i;
            }

            for (int j = i; j < this.itemIcons.Length; ++j)
            {
                this.itemIcons[j].gameObject.SetActive(false);
            }

            // スキル
            // 取得済みスキル
            IEnumerable<Master.PassiveSkill.Element> unlockedSkills = character.my.GetMasterPassiveSkills();
            // Maps the character's unlocked skill ids for lookup below; Dictionary.Add throws if
            // the same id appears twice.
            Dictionary<int, Master.PassiveSkill.Element> unlockedSkillTable = new Dictionary<int, Master.PassiveSkill.Element>();

            foreach (Master.PassiveSkill.Element skill in unlockedSkills)
            {
                unlockedSkillTable.Add(skill.id, skill);
            }

            // PA一覧
            List<Master.Object.PassiveSkill> skills = character.masterObject.GetPassiveSkills();

            i = 0;

            foreach (Master.Object.PassiveSkill charaSkill in skills)
            {
                int masterSkillId = charaSkill.masterPassiveSkillId;
                // The base id is used unless a final id exists and either the base id is 0 or the
                // level has reached the final unlock level. With base 10, final 20 and unlock
                // level 50, level 40 shows 10, level 50 shows 20, and a base of 0 shows 20 at any
                // level.
                if (charaSkill.finalMasterPassiveSkillId > 0)
                {
                    if (masterSkillId == 0 || character.level >= charaSkill.finalPassiveSkillUnlockedLevel)
                    {
                        masterSkillId = charaSkill.finalMasterPassiveSkillId;
                    }
                }

                Master.PassiveSkill.Element skill = Master.PassiveSkill.Get(masterSkillId);

                // Ids with no master entry are skipped before the row check, so they use no row.
                if (null == skill)
                {
                    continue;
                }

                // When the rows run out the remaining skills are not shown.
                if (i >= this.skillListItems.Length)
                {
                    break;
                }

                // A skill is shown as locked when the chosen id is not among the character's
                // unlocked skills.
                bool isLocked = !unlockedSkillTable.ContainsKey(masterSkillId);
                string errorMessage = string.Empty;
                // Compared even when there is no final id; a level of 40 against an unlock level
                // of 50 produces the required-level message formatted with 50.
                bool overleveled = character.level < charaSkill.finalPassiveSkillUnlockedLevel;

                if (overleveled)
                {
                    errorMessage = string.Format(MasterText.Localize("ui_skill_detail_description_required_level"), charaSkill.finalPassiveSkillUnlockedLevel);
                }

                var skillListItem = this.skillListItems[i];
                skillListItem.gameObject.SetActive(true);
                // Both rows use the same skill id, at the current passive level and at the next
                // one.
                skillListItem.skillBefore.InitPassiveSkill(masterSkillId, character.passiveSkillLevel, isLocked, errorMessage);
                skillListItem.skillAfter.InitPassiveSkill(masterSkillId, character.passiveSkillLevel + 1, isLocked, errorMessage);

                ++i;
            }

            for (int j = i; j < this.skillListItems.Length; ++j)
            {
                this.skillListItems[j].gameObject.SetActive(false);
            }

            // Checked for the next passive level, matching the material table above.
            ErrorCode result = character.my.CanEnhancePassiveSkill(character.passiveSkillLevel + 1);

            if (result == ErrorCode.Ok)
            {
                this.ok.Enable(false);

                this.description.text = MasterText.Localize("ui_desc_chara_passiveskill_levelup_confirm");
            }
            else
            {
                if (result == ErrorCode.MaterialShortage)
                {
                    this.description.text = MasterText.Localize("ui_attention_material_shortage");
                }
                else if (result == ErrorCode.ExceedLimit)
                {
                    this.description.text = MasterText.Localize("ui_attention_exceed_limit");
                }

                this.ok.Disable(false);

                this.description.text = UIUtility.AddColorTag(this.description.text, UIUtility.NegativeColor);
            }

            this.StartCoroutine(UIUtility.InitializeVerticalScroll(this.skillList, this.skillListContainer));
        }
    }
}
