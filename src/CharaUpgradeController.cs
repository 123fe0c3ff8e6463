/*
 * Runs a character enhancement screen built around five pending target levels (attack, defense,
 * HP, SP charge, critical). Each pending level starts at the character's committed level, and the
 * player can raise or lower it with the plus and minus buttons or fill it with auto-assignment.
 * Every step is checked through character.my.CanLevelUp and committed with LevelUp. The same
 * screen opens confirmation modals for active and passive skill enhancement, and it hands
 * evolution and awakening back to the owner through the callbacks given to Init. Init must run
 * before anything else, and Terminate destroys the 3D preview that Init builds.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Master;
    using Jalsato.Service.Common;
    using Jalsato.Service.Noraneco.GameData;
    using static Jalsato.Service.Noraneco.GameData.Player;
    using Jalsato.Service.Noraneco.Master;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Screen controller that owns the pending stat levels, wires every widget button to them, and
    /// guards input with GameSceneManager.GuardInput while upgrade animations play.
    /// </summary>
    public class CharaUpgradeController : NoranecoViewController
    {
        public CharaUpgradeCharaWidget charaWidget;
        public CharaUpgradeStatusWidget statusWidget;
        public CharaUpgradeSkillWidget skillWidget;
        public CharaUpgradeSwitchButtonWidget switchButtonWidget;
        /// <summary>
        /// Item chosen in the last awakening confirmation. It is set together with awakeParameter
        /// just before onLimitBreak is invoked, so the owner can read both from that callback.
        /// </summary>
        public int awakeMasterItemId { get; private set; }

        /// <summary>
        /// Stat chosen for the last confirmed awakening. StartAwakeAnimation reads it, so that
        /// method only has a meaningful target after the awakening confirmation has set this value.
        /// </summary>
        public CharacterParameter awakeParameter { get; private set; }

        public ICharacter character { get; private set; }

        /// <summary>
        /// Pending target levels, one per stat. Init and a successful ExecuteLevelup reset them to
        /// the committed levels. The Downgrade methods never take them below the committed levels.
        /// </summary>
        private int upgradeAttackLevel;
        private int upgradeHpLevel;
        private int upgradeDefenseLevel;
        private int upgradeSpChargeLevel;
        private int upgradeCriticalLevel;

        /// <summary>
        /// Owner callbacks supplied to Init. They run only after the player confirms evolution or
        /// awakening in the modals.
        /// </summary>
        private Action onEvolve;
        private Action onLimitBreak;
        /// <summary>
        /// Parent of the 3D character preview, plus the preview itself. Both are replaced by
        /// SetupCharacterModel and cleared by Terminate.
        /// </summary>
        private GameObject root3D;
        private UICharacter chara3D;
        /// <summary>
        /// Passive skills known before the last level-up, keyed by skill id.
        /// GetPassiveSkillDifferenceList compares against this snapshot to find newly unlocked
        /// skills.
        /// </summary>
        private Dictionary<int, PassiveSkill.Element> savedPassiveSkills = new Dictionary<int, PassiveSkill.Element>();

        /// <summary>
        /// Binds the screen to one character. It copies the committed levels into the pending
        /// fields, builds the 3D preview, initialises the widgets, and hooks up every button. It
        /// finishes on the status tab with a fresh passive skill snapshot.
        /// </summary>
        public void Init(ICharacter chara, Action onEvolve, Action onLimitBreak)
        {
            this.character = chara;

            // Starting pending levels equal the committed ones, so nothing is staged and the minus
            // buttons start out non-interactable.
            this.upgradeHpLevel = character.hpLevel;
            this.upgradeAttackLevel = character.attackLevel;
            this.upgradeDefenseLevel = character.defenseLevel;
            this.upgradeSpChargeLevel = character.spChargeLevel;
            this.upgradeCriticalLevel = character.criticalLevel;

            this.onEvolve = onEvolve;
            this.onLimitBreak = onLimitBreak;

            this.SetupCharacterModel(chara);

            this.charaWidget.Init(this.character);
            this.statusWidget.Init(this.character);
            this.skillWidget.Init(this.character, ShowActiveSkillUpgradeConfirmWindow, ShowPassiveSkillUpgradeConfirmWindow);

            // Gives the chara widget a reference to the status widget it works alongside.
            this.charaWidget.statusWidget = this.statusWidget;

            this.charaWidget.evolve.button.onUpAction = this.ShowCharaEvolution;

            // Each awakening unlock button opens the same selection flow, differing only in the
            // stat it passes.
            this.statusWidget.unLockHpLimitBreak.onUpAction = () => { this.ShowCharaAwakeConfirmWindow(CharacterParameter.Hp); };
            this.statusWidget.unLockAttackLimitBreak.onUpAction = () => { this.ShowCharaAwakeConfirmWindow(CharacterParameter.Attack); };
            this.statusWidget.unLockDefenseLimitBreak.onUpAction = () => { this.ShowCharaAwakeConfirmWindow(CharacterParameter.Defense); };
            this.statusWidget.unLockSpChargeLimitBreak.onUpAction = () => { this.ShowCharaAwakeConfirmWindow(CharacterParameter.SpCharge); };
            this.statusWidget.unLockCriticalLimitBreak.onUpAction = () => { this.ShowCharaAwakeConfirmWindow(CharacterParameter.Critical); };

            // The evolve button is enabled when the master data names a positive
            // evolveToMasterObjectId and disabled otherwise.
            bool alreadyEvolved = character.masterObject.evolveToMasterObjectId > 0;
            if (alreadyEvolved)
            {
                this.charaWidget.evolve.Enable(false);
            }
            else
            {
                this.charaWidget.evolve.Disable(false);
            }

            // A plain tap passes true so that a refused step explains itself in a modal.
            this.statusWidget.hpPlus.button.onUpAction = () => { this.UpgradeHp(true); };
            this.statusWidget.attackPlus.button.onUpAction = () => { this.UpgradeAttack(true); };
            this.statusWidget.defensePlus.button.onUpAction = () => { this.UpgradeDefense(true); };
            this.statusWidget.spChargePlus.button.onUpAction = () => { this.UpgradeSpCharge(true); };
            this.statusWidget.criticalPlus.button.onUpAction = () => { this.UpgradeCritical(true); };
            // Holding a plus button repeats the step with showModal false, so a refused step stops
            // silently instead of opening a modal on every repeat.
            this.statusWidget.hpPlus.button.onPressingAction = () => { this.UpgradeHp(false); };
            this.statusWidget.attackPlus.button.onPressingAction = () => { this.UpgradeAttack(false); };
            this.statusWidget.defensePlus.button.onPressingAction = () => { this.UpgradeDefense(false); };
            this.statusWidget.spChargePlus.button.onPressingAction = () => { this.UpgradeSpCharge(false); };
            this.statusWidget.criticalPlus.button.onPressingAction = () => { this.UpgradeCritical(false); };

            // Minus buttons use the same handler for tap and hold, since DowngradeParameter
            // already stops at the committed level.
            this.statusWidget.hpMinus.button.onUpAction = this.DowngradeHp;
            this.statusWidget.attackMinus.button.onUpAction = this.DowngradeAttack;
            this.statusWidget.defenseMinus.button.onUpAction = this.DowngradeDefense;
            this.statusWidget.spChargeMinus.button.onUpAction = this.DowngradeSpCharge;
            this.statusWidget.criticalMinus.button.onUpAction = this.DowngradeCritical;

            this.statusWidget.hpPlus.button.EnableDoubleClicks();
            this.statusWidget.attackPlus.button.EnableDoubleClicks();
            this.statusWidget.defensePlus.button.EnableDoubleClicks();
            this.statusWidget.spChargePlus.button.EnableDoubleClicks();
            this.statusWidget.criticalPlus.button.EnableDoubleClicks();
            this.statusWidget.hpMinus.button.EnableDoubleClicks();
            this.statusWidget.attackMinus.button.EnableDoubleClicks();
            this.statusWidget.defenseMinus.button.EnableDoubleClicks();
            this.statusWidget.spChargeMinus.button.EnableDoubleClicks();
            this.statusWidget.criticalMinus.button.EnableDoubleClicks();

            this.statusWidget.hpMinus.button.onPressingAction = this.DowngradeHp;
            this.statusWidget.attackMinus.button.onPressingAction = this.DowngradeAttack;
            this.statusWidget.defenseMinus.button.onPressingAction = this.DowngradeDefense;
            this.statusWidget.spChargeMinus.button.onPressingAction = this.DowngradeSpCharge;
            this.statusWidget.criticalMinus.button.onPressingAction = this.DowngradeCritical;

            // Execute opens the level-up confirmation. Auto fills the pending levels by itself
            // through ExecuteAutoAsignment.
            this.statusWidget.execute.button.onUpAction = this.ShowUpgradeConfirmWindow;
            this.statusWidget.auto.button.onUpAction = this.ExecuteAutoAsignment;

            this.switchButtonWidget.switchSkill.onUpAction = this.SwitchSkillTab;
            this.switchButtonWidget.switchSkill.EnableDoubleClicks();
            this.switchButtonWidget.switchStatus.onUpAction = this.SwitchLevelupTab;
            this.switchButtonWidget.switchStatus.EnableDoubleClicks();

            // Both tab switches are given the Tab event type.
            this.switchButtonWidget.switchSkill.eventType = UIButton.ButtonEventType.Tab;
            this.switchButtonWidget.switchStatus.eventType = UIButton.ButtonEventType.Tab;

            // The button states have to reflect the starting pending levels before the first tab
            // is shown.
            this.UpdateButtons();
            this.SwitchLevelupTab();
            this.UpdateBadge(TabState.Status);
            // This snapshot is taken last, so the first level-up reports only skills gained by
            // that level-up.
            this.SavePassiveSkills();
        }

        /// <summary>
        /// Destroys the 3D preview if there is one and drops both references. Calling it again does
        /// nothing.
        /// </summary>
        public void Terminate()
        {
            if (this.root3D != null)
            {
                GameObject.Destroy(this.root3D);
                this.root3D = null;
                this.chara3D = null;
            }
        }

        /// <summary>
        /// Shows a badge on the tab that is not selected when something on it can be done. For
        /// status, that means at least one stat can rise by one from its committed level. For
        /// skills, it means the active or the passive skill can reach its next level. Pending
        /// levels are ignored here.
        /// </summary>
        private void UpdateBadge(TabState state)
        {
            // The order attack, defense, HP, SP charge, critical matches the argument order of
            // CanLevelUp. Index i in the loop therefore raises exactly that stat by one.
            int[] values = new[] { character.attackLevel, character.defenseLevel, character.hpLevel, character.spChargeLevel, character.criticalLevel };
            bool hasCharaAvailable = false;
            ErrorCode error;
            for (int i = 0; i < values.Length; i++)
            {
                // Each pass tests one stat at +1 with the others unchanged. With committed levels
                // 4,4,3,3,3, pass 2 checks (4,4,4,3,3).
                error = character.my.CanLevelUp(
                    values[0] + (i == 0 ? 1 : 0),
                    values[1] + (i == 1 ? 1 : 0),
                    values[2] + (i == 2 ? 1 : 0),
                    values[3] + (i == 3 ? 1 : 0),
                    values[4] + (i == 4 ? 1 : 0));
                if (error == ErrorCode.Ok)
                {
                    hasCharaAvailable = true;
                }
            }
            // The status badge stays hidden while the status tab is open, whatever
            // hasCharaAvailable says.
            this.switchButtonWidget.badgeStatus.gameObject.SetActive(state != TabState.Status && hasCharaAvailable);

            // The two skill checks are OR-ed, so one enhanceable skill is enough to show the skill
            // badge.
            bool hasSkillAvailable = false;
            error = character.my.CanEnhanceActiveSkill(character.activeSkillLevel + 1);
            hasSkillAvailable |= error == ErrorCode.Ok;

            error = character.my.CanEnhancePassiveSkill(character.passiveSkillLevel + 1);
            hasSkillAvailable |= error == ErrorCode.Ok;
            this.switchButtonWidget.badgeSkill.gameObject.SetActive(state != TabState.Skll && hasSkillAvailable);
        }

        /// <summary>
        /// When the next active level exceeds the limit, only an OK message is shown. For any other
        /// result the confirmation opens, and ExecuteEnhanceActiveSkill checks again before
        /// spending anything.
        /// </summary>
        private void ShowActiveSkillUpgradeConfirmWindow()
        {
            ErrorCode error = character.my.CanEnhanceActiveSkill(character.activeSkillLevel + 1);
            if (error == ErrorCode.ExceedLimit)
            {
                var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    MasterText.Localize("ui_active_skill_upgrade_confirm_title"),
                    MasterText.Localize("ui_active_skill_exceed_limit"),
                    MasterText.Localize("button_label_0001"), // OK
                    CommonButtonWidget.CommonButtonType.Normal,
                    () => { });
            }
            else
            {
                // The tutorial tip is attached to the modal's open event, so it appears on top of
                // the confirmation the first time it is shown.
                var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                if (Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_CHARA_ACTIVE_SKILL_UPGRADE))
                {
                    modal.SetOnOpen(
                        () =>
                        {
                            SingletonMonoBehaviour<UIEventManager>.Instance.Add(
                                new TutorialTipsEvent(16,
                                TutorialManager.TIPS_ID_CHARA_ACTIVE_SKILL_UPGRADE, false), -1);
                        });
                }
                // Confirming runs the enhancement. Cancelling leaves the character unchanged.
                modal.SetCharaActiveSkillUpgradeConfirmMode(this.character,
                    () => { this.ExecuteEnhanceActiveSkill(); });
            }
        }

        /// <summary>
        /// Same flow as the active skill version, with one extra case first. A character whose
        /// master data lists no passive skills gets a message instead of a confirmation.
        /// </summary>
        private void ShowPassiveSkillUpgradeConfirmWindow()
        {
            var passiveSkills = this.character.my.GetMasterPassiveSkills();
            var passiveSkillCount = passiveSkills.Count();
            // The count decides between the not-have message in the else branch and the limit
            // check.
            if (passiveSkillCount > 0)
            {
                ErrorCode error = this.character.my.CanEnhancePassiveSkill(character.passiveSkillLevel + 1);
                if (error == ErrorCode.ExceedLimit)
                {
                    var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                    modal.SetMessageOKMode(
                        MasterText.Localize("ui_passive_skill_upgrade_confirm_title"),
                        MasterText.Localize("ui_passive_skill_exceed_limit"),
                        MasterText.Localize("button_label_0001"), // OK
                        CommonButtonWidget.CommonButtonType.Normal,
                        () => { });
                }
                else
                {
                    var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                    if (Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_CHARA_PASSIVE_SKILL_UPGRADE))
                    {
                        modal.SetOnOpen(
                            () =>
                            {
                                SingletonMonoBehaviour<UIEventManager>.Instance.Add(
                                    new TutorialTipsEvent(16,
                                    TutorialManager.TIPS_ID_CHARA_PASSIVE_SKILL_UPGRADE, false), -1);
                            });
                    }
                    modal.SetCharaPassiveSkillUpgradeConfirmMode(this.character,
                        () => { this.EnhancePassiveSkill(); });
                }
            }
            else
            {
                // Reached when GetMasterPassiveSkills yields nothing, so there is no passive skill
                // to enhance.
                var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    MasterText.Localize("ui_passive_skill_upgrade_confirm_title"),
                    MasterText.Localize("ui_passive_skill_not_have"),
                    MasterText.Localize("button_label_0001"), // OK
                    CommonButtonWidget.CommonButtonType.Normal,
                    () => { });
            }
        }

        /// <summary>
        /// Which tab is currently shown. UpdateBadge uses it to keep the badge of the open tab
        /// hidden.
        /// </summary>
        private enum TabState
        {
            Status,
            Skll,
        }

        /// <summary>
        /// Shows the status widget and hides the skill widget. Turning off blocksRaycasts on the
        /// hidden canvas group stops invisible buttons from taking taps. The toggle buttons swap so
        /// that only the way to the other tab is offered.
        /// </summary>
        public void SwitchLevelupTab()
        {
            this.statusWidget.canvasGroup.alpha = 1.0f;
            this.skillWidget.canvasGroup.alpha = 0.0f;
            this.statusWidget.canvasGroup.blocksRaycasts = true;
            this.skillWidget.canvasGroup.blocksRaycasts = false;

            this.switchButtonWidget.onSkill.gameObject.SetActive(false);
            this.switchButtonWidget.onStatus.gameObject.SetActive(true);
            this.switchButtonWidget.switchSkill.gameObject.SetActive(true);
            this.switchButtonWidget.switchStatus.gameObject.SetActive(false);
            // UpdateBadge refreshes the skill badge. The status badge is then forced off because
            // its tab is now open.
            this.UpdateBadge(TabState.Status);
            this.switchButtonWidget.badgeStatus.gameObject.SetActive(false);
        }

        /// <summary>
        /// Mirror of SwitchLevelupTab for the skill tab. It also refreshes the skill widget so its
        /// levels are current when it becomes visible.
        /// </summary>
        public void SwitchSkillTab()
        {
            this.statusWidget.canvasGroup.alpha = 0.0f;
            this.skillWidget.canvasGroup.alpha = 1.0f;
            this.statusWidget.canvasGroup.blocksRaycasts = false;
            this.skillWidget.canvasGroup.blocksRaycasts = true;

            this.switchButtonWidget.onSkill.gameObject.SetActive(true);
            this.switchButtonWidget.onStatus.gameObject.SetActive(false);
            this.switchButtonWidget.switchSkill.gameObject.SetActive(false);
            this.switchButtonWidget.switchStatus.gameObject.SetActive(true);
            this.UpdateBadge(TabState.Skll);
            this.switchButtonWidget.badgeSkill.gameObject.SetActive(false);
            // The skill widget is refreshed every time this tab is opened.
            this.skillWidget.Refresh();
        }

        /// <summary>
        /// Runs a two-step modal flow for awakening one stat. The first modal picks an item. The
        /// second confirms that item. Only after the second confirmation are the choice stored and
        /// the owner's onLimitBreak invoked.
        /// </summary>
        private void ShowCharaAwakeConfirmWindow(CharacterParameter parameter)
        {
            var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;

            if (Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_CHARA_AWAKENING))
            {
                modal.SetOnOpen(
                    () => { SingletonMonoBehaviour<UIEventManager>.Instance.Add(new TutorialTipsEvent(16, TutorialManager.TIPS_ID_CHARA_AWAKENING, false), -1); });
            }

            // The selection modal reports the chosen item id, and a second modal is stacked for
            // the final confirmation.
            modal.SetLimitBreakSelectMode(this.character, parameter, (int masterItemId) =>
            {
                var confirmModal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                confirmModal.SetLimitBreakConfirmMode(this.character, parameter, masterItemId,
                    () =>
                    {
                        // These values are stored before onLimitBreak runs, because the owner
                        // reads them through the public getters during that call.
                        this.awakeParameter = parameter;
                        this.awakeMasterItemId = masterItemId;

                        this.onLimitBreak.Invoke();
                    });
            });
        }

        /// <summary>
        /// Fills the pending levels automatically, spreading points to the lowest stats. Phase one
        /// jumps in batches of ten single steps, each given to the current lowest stat, and stops
        /// at the first batch that reaches GetLevelMax in total or fails CanLevelUp. It then rolls
        /// back to the last batch start. Phase two adds one point at a time, each to the lowest
        /// stat that can still rise, until nothing is affordable or the total reaches the cap.
        /// </summary>
        private void ExecuteAutoAsignment()
        {
            int[] values = new[] { character.attackLevel, character.defenseLevel, character.hpLevel, character.spChargeLevel, character.criticalLevel };
            // safety holds the state at the start of the current batch. After phase one it is the
            // last state that did not overshoot, or the committed levels if the first batch
            // already failed.
            int[] safety = new[] { character.attackLevel, character.defenseLevel, character.hpLevel, character.spChargeLevel, character.criticalLevel };
            int basicMin = 0;
            int basicIndex = 0;
            ErrorCode error;
            // The cap is compared against the sum of the five stat levels, not against any single
            // stat.
            int maxLevel = character.GetLevelMax();
            bool isBreak = true;

            // Each pass first records the current values in safety, then tries a batch of ten
            // steps on top of them.
            while (isBreak)
            {
                for (int c = 0; c < values.Length; c++)
                {
                    safety[c] = values[c];
                }

                // Ties go to the lowest index because the comparison is strict. From 3,3,2,2,2 the
                // ten steps give HP, SP, critical, attack, defense, HP, SP, critical, attack,
                // defense, ending at 5,5,4,4,4 with a sum of 22.
                for (int i = 0; i < 10; i++)
                {
                    basicMin = 99999;
                    for (int v = 0; v < values.Length; v++)
                    {
                        if (values[v] < basicMin)
                        {
                            basicMin = values[v];
                            basicIndex = v;
                        }
                    }
                    values[basicIndex] += 1;
                }

                int count = 0;
                for (int c = 0; c < values.Length; c++)
                {
                    count += values[c];
                }
                // A batch that brings the total to the cap ends phase one. The break here leaves
                // the while loop itself.
                if (count >= maxLevel)
                {
                    isBreak = false;
                    break;
                }

                // The call uses identical arguments on every iteration, so its first result
                // decides the matter. A failure only ends this for loop, and the cleared isBreak
                // then ends the while.
                for (int i = 0; i < values.Length; i++)
                {
                    error = character.my.CanLevelUp(values[0], values[1], values[2], values[3], values[4]);
                    if (error != ErrorCode.Ok)
                    {
                        isBreak = false;
                        break;
                    }
                }
            }


            // Phase two restarts from the saved state, which keeps the ten-step overshoot out of
            // the result.
            for (int c = 0; c < values.Length; c++)
            {
                values[c] = safety[c];
            }

            // Each round tests +1 on every stat and picks the lowest affordable one, with ties
            // going to the lowest index. It also sums the current levels to check the cap.
            while (true)
            {
                int valuesCount = 0;
                isBreak = false;
                basicMin = 99999;
                // isBreak is true when at least one stat can rise. If none can, the loop stops
                // with the current values.
                for (int i = 0; i < values.Length; i++)
                {
                    error = character.my.CanLevelUp(values[0] + (i == 0 ? 1 : 0), values[1] + (i == 1 ? 1 : 0), values[2] + (i == 2 ? 1 : 0), values[3] + (i == 3 ? 1 : 0), values[4] + (i == 4 ? 1 : 0));
                    if (error == ErrorCode.Ok)
                    {
                        if (values[i] < basicMin)
                        {
                            basicMin = values[i];
                            basicIndex = i;
                        }
                        isBreak = true;
                    }
                    valuesCount += values[i];
                }

                // Stops when nothing is affordable or the total has reached GetLevelMax. Otherwise
                // the chosen stat gets exactly one point.
                if (!isBreak)
                {
                    break;
                }
                else if (valuesCount >= maxLevel)
                {
                    break;
                }
                else
                {
                    values[basicIndex] += 1;
                }
            }

            // The array order attack, defense, HP, SP, critical maps back onto the pending fields
            // here.
            this.upgradeAttackLevel = values[0];
            this.upgradeDefenseLevel = values[1];
            this.upgradeHpLevel = values[2];
            this.upgradeSpChargeLevel = values[3];
            this.upgradeCriticalLevel = values[4];

            this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            this.UpdateRequiredMaterialList();
            this.UpdateButtons();
        }

        /// <summary>
        /// If the evolution tip is due, the confirmation opens only after the tip finishes.
        /// Otherwise it opens at once.
        /// </summary>
        private void ShowCharaEvolution()
        {
            if (Singleton<TutorialManager>.Instance.ShouldShowTips(TutorialManager.TIPS_ID_CHARA_EVOLVE))
            {
                var tips = new TutorialTipsEvent(16, TutorialManager.TIPS_ID_CHARA_EVOLVE, false);
                tips.SetOnFinish(() => { this.ShowCharaEvolutionConfirmWindow(); });
                SingletonMonoBehaviour<UIEventManager>.Instance.Add(tips, -1);
            }
            else
            {
                this.ShowCharaEvolutionConfirmWindow();
            }
        }

        /// <summary>
        /// Runs evolution through three modals: the evolution details, a yes/no confirmation, and,
        /// if the character sits in any deck, a further cost warning. Only a final yes invokes
        /// onEvolve. Every no callback does nothing.
        /// </summary>
        private void ShowCharaEvolutionConfirmWindow()
        {
            var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modal.SetCharaEvolutionConfirmMode(this.character,
                () =>
                {
                    var modal3 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                    // The confirmation canvas is given a fixed sorting order.
                    modal3.GetComponent<Canvas>().sortingOrder = 9012;
                    modal3.SetMessageYesNoMode(MasterText.Localize("ui_modal_chara_evolution_confirm_title"),
                        MasterText.Localize("ui_chara_evolution_confirm_description"), string.Empty,
                        () =>
                        {
                            // Scans every deck slot for this exact character object.
                            bool isUsing = false;
                            var decksCollection = GameDataManager.Instance.player.characterDeckCollection;
                            // The inner break only leaves the current deck, so the scan goes on
                            // through the remaining decks. isUsing only ever turns true, so the
                            // result is the same.
                            foreach (var deck in decksCollection)
                            {
                                for (int i = 0; i < deck.Count(); i++)
                                {
                                    if (deck.GetCharacter(i) == this.character)
                                    {
                                        isUsing = true;
                                        break;
                                    }
                                }
                            }
                            // A character found in a deck needs one more yes before evolving.
                            if (isUsing)
                            {
                                var modal2 = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                                modal2.SetMessageYesNoMode(string.Empty,
                                    MasterText.Localize("ui_chara_evolution_cost_warning"), string.Empty,
                                    () =>
                                    {
                                        this.onEvolve.Invoke();
                                    },
                                    () => { });
                            }
                            else
                            {
                                this.onEvolve.Invoke();
                            }
                        },
                        () => { });
                });
        }

        /// <summary>
        /// Raises the active skill by one level. Input is guarded for the whole animation. The
        /// check is repeated because the confirmation window opens even for errors other than
        /// ExceedLimit.
        /// </summary>
        private void ExecuteEnhanceActiveSkill()
        {
            // 演出中の入力をガード
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);

            // The completion sound plays before the check, so it is heard on the failure path too.
            NoranecoSoundEngine.GetInstance().Play("se_home_kyouka_completion", false, 0.5f);

            // Only an Ok result spends anything. Any other code is logged and input is released
            // straight away.
            ErrorCode error = this.character.my.CanEnhanceActiveSkill(this.character.activeSkillLevel + 1);
            if(error == ErrorCode.Ok)
            {
                this.character.my.EnhanceActiveSkill(this.character.activeSkillLevel + 1);

                this.charaWidget.StartUpgradeAnimation(this.chara3D, false, () =>
                {
                    this.charaWidget.Refresh();
                    this.skillWidget.Refresh();
                    this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
                    this.UpdateButtons();

                    // Input is released only after the animation ends and the widgets show the new
                    // level, and before the result modal opens.
                    SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);

                    var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
                    modal.SetCharaActiveSkillUpgradeResultMode(this.character, () => { });
                });
            }
            else
            {
                // On failure the guard is released here, because the animation callback that would
                // release it never runs.
                Debug.LogError( "failed to enhance active skill:" + error );
                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
            }
        }

        /// <summary>
        /// Same flow as ExecuteEnhanceActiveSkill, applied to the passive skill level.
        /// </summary>
        private void EnhancePassiveSkill()
        {
            // 演出中の入力をガード
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);

            NoranecoSoundEngine.GetInstance().Play("se_home_kyouka_completion", false, 0.5f);

            // The level is checked again at this point, because the confirmation window opens even
            // for errors other than ExceedLimit.
            ErrorCode error = this.character.my.CanEnhancePassiveSkill(character.passiveSkillLevel + 1);
            if (error == ErrorCode.Ok)
            {
                this.character.my.EnhancePassiveSkill(this.character.passiveSkillLevel + 1);

                this.charaWidget.StartUpgradeAnimation(this.chara3D, false, () =>
                {
                    this.skillWidget.Refresh();
                    this.charaWidget.Refresh();
                    this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
                    this.UpdateButtons();

                    SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);

                    var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
                    modal.SetCharaPassiveSkillUpgradeResultMode(this.character, () => { });
                });
            }
            else
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
                Debug.LogError("can not enhance PassiveSkill:" + error);
            }
        }

        /// <summary>
        /// Opens the level-up confirmation for the pending levels. Shortages of sc or materials get
        /// an OK message instead. Any other error code opens nothing.
        /// </summary>
        private void ShowUpgradeConfirmWindow()
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {
                var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                modal.SetCharaUpgradeConfirmMode(this.character, this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel,
                    () => { ExecuteLevelup(); });
            }
            else if (error == ErrorCode.ScShortage)
            {
                // The localized message is formatted with the localized sc name as its first
                // argument.
                var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    string.Empty,
                    string.Format(MasterText.Localize("ui_attention_sc_shortage_levelup"), MasterText.Localize("sc_name")),
                    MasterText.Localize("button_label_0001"), // OK
                    CommonButtonWidget.CommonButtonType.Normal,
                    () => { });
            }
            else if (error == ErrorCode.MaterialShortage)
            {
                var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    string.Empty,
                    MasterText.Localize("ui_attention_material_shortage_levelup"),
                    MasterText.Localize("button_label_0001"), // OK
                    CommonButtonWidget.CommonButtonType.Normal,
                    () => { });
            }
        }

        /// <summary>
        /// Plays the awakening effect for the stored awakeParameter while input is guarded.
        /// Afterwards it redraws the status widget from the pending levels and releases the guard.
        /// </summary>
        public void StartAwakeAnimation()
        {
            // 演出中の入力をガード
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            this.statusWidget.StartAwakeAnimation(this.awakeParameter, 1.0f, () =>
                  {
                      this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
                      SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
                  });
        }

        /// <summary>
        /// Commits the pending levels, plays the upgrade animations, and then reports any passive
        /// skills the level-up unlocked. The guard set here is released only in the animation
        /// callback, which runs whether or not LevelUp happened.
        /// </summary>
        private void ExecuteLevelup()
        {
            // 演出中の入力をガード
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);

            // The sum of the pending stat levels is compared with the current character level. If
            // it is higher, the chara widget is told this is a level-up. For example, a pending
            // sum of 23 against level 22 gives true.
            int upgradeLevelCount = this.upgradeAttackLevel + this.upgradeDefenseLevel + this.upgradeHpLevel + this.upgradeSpChargeLevel + this.upgradeCriticalLevel;

            bool isLevelup = upgradeLevelCount > this.character.level;

            // The status animation starts from the pending values before they are committed and
            // reset.
            this.statusWidget.StartUpgradeAnimation(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);

            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {


                // After LevelUp the committed levels equal the old pending ones. Resetting pending
                // to them leaves nothing staged, so the minus buttons become non-interactable.
                this.character.my.LevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);

                this.upgradeHpLevel = character.hpLevel;
                this.upgradeAttackLevel = character.attackLevel;
                this.upgradeDefenseLevel = character.defenseLevel;
                this.upgradeSpChargeLevel = character.spChargeLevel;
                this.upgradeCriticalLevel = character.criticalLevel;

                this.UpdateRequiredMaterialList();
                this.UpdateButtons();
            }
            else
            {
                Debug.LogError("failed to levelup character. errorCode=" + error);
            }

            // The flag is set before the animation starts so the widget can pick its effect. A
            // failed LevelUp still plays the animation and leaves the pending levels untouched.
            this.charaWidget.isLevelUp = isLevelup;
            this.charaWidget.StartUpgradeAnimation(this.chara3D, true, () =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);

                this.charaWidget.Refresh();
                this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);

                // The snapshot is retaken only after the unlock modal closes, or immediately when
                // nothing new appeared. That way the next level-up is compared against the current
                // skill set.
                CheckPassiveSkillUnlock( () => SavePassiveSkills() );
            });
        }

        /// <summary>
        /// Recomputes every control that depends on the pending levels. Execute is enabled and
        /// plays the general sound only when the full pending set passes CanLevelUp. Each minus
        /// button is usable only above its committed level, and each plus background is greyed when
        /// one more step on that stat would fail.
        /// </summary>
        private void UpdateButtons()
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {
                this.statusWidget.execute.Enable(false);
                this.statusWidget.execute.button.SetSeByEventType(UIButton.ButtonEventType.General);
            }
            else
            {
                this.statusWidget.execute.Disable(false);
                this.statusWidget.execute.button.SetSeByEventType(UIButton.ButtonEventType.Inactive);
            }

            // A minus button is usable while its pending level is above the committed level. With
            // committed attack 4 and pending 6, attack minus stays usable until pending drops back
            // to 4.
            this.statusWidget.attackMinus.button.interactable = this.character.attackLevel < this.upgradeAttackLevel;
            this.statusWidget.defenseMinus.button.interactable = this.character.defenseLevel < this.upgradeDefenseLevel;
            this.statusWidget.hpMinus.button.interactable = this.character.hpLevel < this.upgradeHpLevel;
            this.statusWidget.spChargeMinus.button.interactable = this.character.spChargeLevel < this.upgradeSpChargeLevel;
            this.statusWidget.criticalMinus.button.interactable = this.character.criticalLevel < this.upgradeCriticalLevel;

            // This array follows the same stat order as CanLevelUp, so index i tests +1 on the
            // matching stat.
            CommonButtonWidget[] parameterPlusWidgets = new[] { this.statusWidget.attackPlus, this.statusWidget.defensePlus,
                                                    this.statusWidget.hpPlus, this.statusWidget.spChargePlus, this.statusWidget.criticalPlus };
            for (int i = 0; i < parameterPlusWidgets.Length; i++)
            {
                error = this.character.my.CanLevelUp(
                    this.upgradeAttackLevel + (i == 0 ? 1 : 0),
                    this.upgradeDefenseLevel + (i == 1 ? 1 : 0),
                    this.upgradeHpLevel + (i == 2 ? 1 : 0),
                    this.upgradeSpChargeLevel + (i == 3 ? 1 : 0),
                    this.upgradeCriticalLevel + (i == 4 ? 1 : 0));

                // Only the background colour changes here. This method leaves the plus buttons'
                // interactable state alone.
                parameterPlusWidgets[i].buttonBackground.color = (error == ErrorCode.Ok) ? Color.white : UIUtility.GrayoutColor;
            }
        }

        private void UpdateRequiredMaterialList()
        {
            this.statusWidget.UpdateRequiredMaterials(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
        }

        /// <summary>
        /// value is passed by ref as one of the pending fields, so the increment is visible to the
        /// Refresh call that reads all five. Callers check CanLevelUp before calling this.
        /// </summary>
        private void UpgradeParameter(ref int value)
        {
            value += 1;
            this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            this.UpdateRequiredMaterialList();
            this.UpdateButtons();
        }

        /// <summary>
        /// min is the committed level of the same stat, so a pending level cannot go below it. With
        /// committed HP 5 and pending 7, repeated calls give 6, then 5, and then change nothing.
        /// </summary>
        private void DowngradeParameter(ref int value, int min)
        {
            if (value > min)
            {
                value -= 1;
                this.statusWidget.Refresh(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
                this.UpdateRequiredMaterialList();
                this.UpdateButtons();
            }
        }

        /// <summary>
        /// Explains why one step on a stat was refused. A material shortage opens a detail modal
        /// with the pending levels. An sc shortage and an exceeded limit get OK messages. Any other
        /// code shows nothing.
        /// </summary>
        private void ShowErrorMessage(ErrorCode error, CharacterParameter parameter)
        {
            if (error == ErrorCode.MaterialShortage)
            {
                var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMaterialNotEnoughMode(this.character, parameter, this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            }
            else if (error == ErrorCode.ScShortage)
            {
                var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    string.Empty,
                    string.Format(MasterText.Localize("ui_attention_sc_shortage"), MasterText.Localize("sc_name")),
                    MasterText.Localize("button_label_0001"), // OK
                    CommonButtonWidget.CommonButtonType.Normal,
                    () => { });
            }
            else if (error == ErrorCode.ExceedLimit)
            {
                // At the limit, the message depends on whether this stat's awakening is already
                // unlocked. If it is not, the message asks for awakening first.
                if (IsAwakeningUnlocked(parameter))
                {
                    var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                    modal.SetMessageOKMode(
                        string.Empty,
                        MasterText.Localize("ui_attention_exceed_limit"),
                        MasterText.Localize("button_label_0001"), // OK
                        CommonButtonWidget.CommonButtonType.Normal,
                        () => { });
                }
                else
                {
                    var modal = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                    modal.SetMessageOKMode(
                        string.Empty,
                        MasterText.Localize("ui_attention_exceed_limit_require_awake"),
                        MasterText.Localize("button_label_0001"), // OK
                        CommonButtonWidget.CommonButtonType.Normal,
                        () => { });
                }
            }
        }

        /// <summary>
        /// A stat counts as awakened when its unlock value is positive. Any parameter outside the
        /// five handled cases returns false.
        /// </summary>
        private bool IsAwakeningUnlocked(CharacterParameter param)
        {
            switch (param)
            {
                case CharacterParameter.Attack:
                    return this.character.attackAwakeningUnlocked > 0;
                case CharacterParameter.Defense:
                    return this.character.defenseAwakeningUnlocked > 0;
                case CharacterParameter.Hp:
                    return this.character.hpAwakeningUnlocked > 0;
                case CharacterParameter.SpCharge:
                    return this.character.spChargeAwakeningUnlocked > 0;
                case CharacterParameter.Critical:
                    return this.character.criticalAwakeningUnlocked > 0;
            }

            return false;
        }

        /// <summary>
        /// Tries to raise pending HP by one. The check includes every other pending level, so costs
        /// accumulate across stats. A refused step is explained only when showModal is true, which
        /// is the tap handler rather than the hold handler.
        /// </summary>
        public void UpgradeHp(bool showModal)
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel + 1, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {
                this.UpgradeParameter(ref this.upgradeHpLevel);
            }
            else if (showModal)
            {
                this.ShowErrorMessage(error, CharacterParameter.Hp);
            }
        }

        public void UpgradeAttack(bool showModal)
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel + 1, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {
                this.UpgradeParameter(ref this.upgradeAttackLevel);
            }
            else if (showModal)
            {
                this.ShowErrorMessage(error, CharacterParameter.Attack);
            }
        }

        public void UpgradeDefense(bool showModal)
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel + 1, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {
                this.UpgradeParameter(ref this.upgradeDefenseLevel);
            }
            else if (showModal)
            {
                this.ShowErrorMessage(error, CharacterParameter.Defense);
            }
        }

        public void UpgradeSpCharge(bool showModal)
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel + 1, this.upgradeCriticalLevel);
            if (error == ErrorCode.Ok)
            {
                this.UpgradeParameter(ref this.upgradeSpChargeLevel);
            }
            else if (showModal)
            {
                this.ShowErrorMessage(error, CharacterParameter.SpCharge);
            }
        }

        public void UpgradeCritical(bool showModal)
        {
            ErrorCode error = this.character.my.CanLevelUp(this.upgradeAttackLevel, this.upgradeDefenseLevel, this.upgradeHpLevel, this.upgradeSpChargeLevel, this.upgradeCriticalLevel + 1);
            if (error == ErrorCode.Ok)
            {
                this.UpgradeParameter(ref this.upgradeCriticalLevel);
            }
            else if (showModal)
            {
                this.ShowErrorMessage(error, CharacterParameter.Critical);
            }
        }

        /// <summary>
        /// The downgrade wrappers use the committed level as the floor for each stat.
        /// </summary>
        public void DowngradeHp()
        {
            this.DowngradeParameter(ref this.upgradeHpLevel, this.character.hpLevel);
        }

        public void DowngradeAttack()
        {
            this.DowngradeParameter(ref this.upgradeAttackLevel, this.character.attackLevel);
        }

        public void DowngradeDefense()
        {
            this.DowngradeParameter(ref this.upgradeDefenseLevel, this.character.defenseLevel);
        }

        public void DowngradeSpCharge()
        {
            this.DowngradeParameter(ref this.upgradeSpChargeLevel, this.character.spChargeLevel);
        }

        public void DowngradeCritical()
        {
            this.DowngradeParameter(ref this.upgradeCriticalLevel, this.character.criticalLevel);
        }

        /// <summary>
        /// Rebuilds the snapshot from the current master passive skills. If an id repeats, only its
        /// first entry is kept.
        /// </summary>
        private void SavePassiveSkills()
        {
            this.savedPassiveSkills.Clear();
            var list = character.my.GetMasterPassiveSkills();
            foreach (var skill in list)
            {
                // ContainsKey avoids the exception that Dictionary.Add throws on a duplicate id.
                if (!this.savedPassiveSkills.ContainsKey(skill.id))
                {
                    this.savedPassiveSkills.Add(skill.id, skill);
                }
            }
        }

        /// <summary>
        /// Returns the current passive skills whose ids are missing from the snapshot, in the order
        /// GetMasterPassiveSkills yields them. Skills that disappeared since the snapshot are not
        /// reported.
        /// </summary>
        private List<PassiveSkill.Element> GetPassiveSkillDifferenceList()
        {
            var result = new List<PassiveSkill.Element>();
            var list = character.my.GetMasterPassiveSkills();
            foreach (var skill in list)
            {
                if (!this.savedPassiveSkills.ContainsKey(skill.id))
                {
                    result.Add(skill);
                }
            }
            return result;
        }

        /// <summary>
        /// Shows the newly added skills when there are any, and calls onFinish once the modal
        /// closes. With none, onFinish runs at once, so the caller's follow-up happens in either
        /// case.
        /// </summary>
        private void CheckPassiveSkillUnlock(Action onFinish)
        {
            var addedList = this.GetPassiveSkillDifferenceList();
            if (addedList.Count > 0)
            {
                var passiveSkillIds = new int[addedList.Count];
                for (int i = 0; i < addedList.Count; i++)
                {
                    passiveSkillIds[i] = addedList[i].id;
                }
                this.ShowPassiveSkillAddedWindow(passiveSkillIds,
                    () =>
                    {
                        onFinish.Invoke();
                    });
            }
            else
            {
                onFinish.Invoke();
            }
        }

        /// <summary>
        /// The modal receives the current passive skill level along with the new skill ids.
        /// </summary>
        private void ShowPassiveSkillAddedWindow(int[] masterPassiveSkillIds, Action onClose)
        {
            var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
            modal.SetCharaSkillAddedMode(masterPassiveSkillIds, this.character.passiveSkillLevel, onClose);
        }

        /// <summary>
        /// Builds the 3D preview under this controller. Any previous preview is destroyed first, so
        /// only one exists at a time.
        /// </summary>
        private void SetupCharacterModel(ICharacter chara)
        {
            if (this.root3D != null)
            {
                GameObject.Destroy(this.root3D);
                this.root3D = null;
                this.chara3D = null;
            }

            // SetParent with false keeps the local transform, and the preview root then sits at a
            // fixed local offset.
            this.root3D = new GameObject("root3D");
            this.root3D.transform.SetParent(this.transform, false);
            this.root3D.transform.localPosition = new Vector3(-7.5f, 0, 1.2f);

            // The model is looked up through the character's master asset id and created with its
            // equipped weapon's master id. It is then placed under the root, turned 25 degrees
            // about the vertical axis, and started in its standby animation.
            var asset = MasterWrapperBase<Asset, Asset.Element, int>.Get(chara.masterObject.masterAssetId);
            this.chara3D = UICharacter.Create(asset.assetName, asset.referenceName, chara.weapon.masterWeapon.id);
            this.chara3D.transform.SetParent(this.root3D.transform, false);
            this.chara3D.transform.localPosition = new Vector3(0, 0.6f, 0);
            this.chara3D.transform.localScale = Vector3.one;
            this.chara3D.transform.localRotation = Quaternion.Euler(new Vector3(0, -25f, 0));
            this.chara3D.PlayStandby(false);
        }

    }
}
