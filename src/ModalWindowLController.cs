/*
 * Runs one large modal window that can show any of many content panels inside a shared frame and
 * header. Every public Set...Mode method wires the header close button, then calls the inherited
 * Open with a ModalWindowLType and a setup callback. Initialize leaves only the frame, the header
 * and that type's panel active, and the callback fills in titles, panel data and button handlers.
 * Confirm and cancel paths end in the inherited Close, often carrying the caller's callback, and
 * OnBack reuses the header close handler. Canvas sorting order and the header button's state live
 * on this instance and carry over between modes unless a mode sets them again.
 */
namespace Jalsato.Service.Noraneco
{
#pragma warning disable 0414
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.Master.Tips;

    /// <summary>
    /// Specializes the generic modal base for the large-window type enum. The base supplies Open,
    /// Close, OnBack and the animation hooks that this class overrides.
    /// </summary>
    public class ModalWindowLController : ModalWindowBase<ModalWindowLType>
    {
        /// <summary>
        /// Shared frame behind every panel. Its isDurationTraisition flag is what WaitAnimation
        /// polls, so the frame's transition alone decides when the window's animation counts as
        /// finished.
        /// </summary>
        public ModalWindowLWindowBaseWidget windowBaseWidget;
        /// <summary>
        /// Each panel field from here down is paired with one ModalWindowLType case in Initialize.
        /// The field is passed by ref to ActivatePartsPrefab together with a prefab name, so the
        /// call is able to assign it when the inspector leaves it empty.
        /// </summary>
        public ModalWindowLWeaponSaleConfirmWidget weaponSaleConfirmWidget;
        public ModalWindowLExpeditionDeckAddConfirmWidget expeditionDeckAddWidget;
        public ModalWindowLCharaDeckListChangeConfirmWidget charaDeckListChangeConfirmWidget;
        public ModalWindowLChangeEquipmentConfirmWidget changeEquipmentConfirmWidget;
        public ModalWindowLChangeEquipmentConflictConfirmWidget changeEquipmentConflictConfirmWidget;
        public ModalWindowLCharaUpgradeConfirmWidget charaUpgradeConfirmWidget;
        public ModalWindowLSkillUpgradeConfirmWidget skillUpgradeConfirmWidget;
        public ModalWindowLItemListWidget itemListWidget;
        public ModalWindowLMissionListWidget missionListWidget;
        public ModalWindowLOptionWidget optionWidget;
        public ModalWindowLPresentBoxWidget presentBoxWidget;
        public ModalWindowLWebViewWidget webViewWidget;
        public ModalWindowLFriendWidget friendWidget;
        public ModalWindowLGuildSearchWidget guildSearchWidget;
        public ModalWindowLGuildMemberWidget guildMemberWidget;
        public ModalWindowLGuildOptionWidget guildOptionWidget;
        public ModalWindowLGuildApprovalPendingWidget guildApprovalPendingWidget;
        public ModalWindowLGuildBattleRewardWidget guildBattleRewardWidget;
        public ModalWindowLGuildMemberEditWidget guildMemberEditWidget;
        public ModalWindowLHcBoxSaleWidget hcBoxSaleWidget;
        public ModalWindowLTipsWidget tipsWidget;
        public ModalWindowLHomeMenuWidget homeMenuWidget;
        public ModalWindowLWarningWidget warningWidget;
        public ModalWindowLDataInheritingWidget dataInheritingWidget;
        public ModalWindowLDataInheritingSettingWidget dataInheritingSettingWidget;
        public ModalWindowLDataInheritingExecutionWidget dataInheritingExecutionWidget;
        public ModalWindowLDataInheritingExecutionConfirmWidget dataInheritingExecutionConfirmWidget;
        public ModalWindowLReviewReminderWidget reviewReminderWidget;

        /// <summary>
        /// Header shared by all modes. Its title text, close button visibility, interactable flag
        /// and onUpAction persist on this instance, so any of them a mode does not set keeps the
        /// value the previous mode left.
        /// </summary>
        public ModalWindowLHeaderWidget headerWidget;

        /// <summary>
        /// Only the frame and header are looked up here; the mode panels are resolved per type in
        /// Initialize.
        /// </summary>
        protected override void Awake()
        {
            // Falls back to searching the children only when no reference was assigned in the
            // inspector. An assigned reference is kept as it is.
            if (this.windowBaseWidget == null) this.windowBaseWidget = this.GetComponentInChildren<ModalWindowLWindowBaseWidget>();
            if (this.headerWidget == null) this.headerWidget = this.GetComponentInChildren<ModalWindowLHeaderWidget>();
            // This is the default sorting order. Several modes set it again inside their setup
            // callbacks to 9011, 9012 or 9101. Because the value stays on the Canvas, a mode that
            // does not set it inherits whatever order the last mode on this instance used.
            this.GetComponent<Canvas>().sortingOrder = 9011;
        }

        /// <summary>
        /// Receives the mode type and rebuilds which children are visible. It calls the base first,
        /// so this.modalType already holds the new type when the switch reads it.
        /// </summary>
        protected override void Initialize(ModalWindowLType type)
        {
            base.Initialize(type);

            // Hides every direct child, including panels left over from an earlier mode on this
            // same instance. Without this, two panels could stay visible at once.
            for (int i = 0; i < this.transform.childCount; i++) this.transform.GetChild(i).gameObject.SetActive(false);
            this.windowBaseWidget.gameObject.SetActive(true);
            this.headerWidget.gameObject.SetActive(true);
            // The close button is shown for every type except Tips. SetTipsMode also hides it
            // before calling Open, and a later mode must turn it back on itself.
            this.headerWidget.close.gameObject.SetActive(this.modalType != ModalWindowLType.Tips);

            // Only one case runs, so exactly one panel is activated. A type with no case leaves
            // just the frame and header visible.
            switch (this.modalType)
            {
                case ModalWindowLType.WeaponSaleConfirm: this.ActivatePartsPrefab(ref this.weaponSaleConfirmWidget, "modalWindowLWeaponSaleConfirm"); break;
                case ModalWindowLType.ExpeditionDeckAddConfirm: this.ActivatePartsPrefab(ref this.expeditionDeckAddWidget, "modalWindowLExpeditionDeckAddConfirm"); break;
                case ModalWindowLType.CharaChangeConfirm: this.ActivatePartsPrefab(ref this.charaDeckListChangeConfirmWidget, "modalWindowLCharaDeckListChangeConfirm"); break;
                case ModalWindowLType.ChangeEquipmentConfirm: this.ActivatePartsPrefab(ref this.changeEquipmentConfirmWidget, "modalWindowLChangeEquipmentConfirm"); break;
                case ModalWindowLType.ChangeEquipmentConflictConfirm: this.ActivatePartsPrefab(ref this.changeEquipmentConflictConfirmWidget, "modalWindowLChangeEquipmentConflictConfirm"); break;
                case ModalWindowLType.CharaUpgradeConfirm: this.ActivatePartsPrefab(ref this.charaUpgradeConfirmWidget, "modalWindowLCharaUpgradeConfirm"); break;
                case ModalWindowLType.SkillUpgradeConfirm: this.ActivatePartsPrefab(ref this.skillUpgradeConfirmWidget, "modalWindowLSkillUpgradeConfirm"); break;
                case ModalWindowLType.ItemList: this.ActivatePartsPrefab(ref this.itemListWidget, "modalWindowLItemList"); break;
                case ModalWindowLType.MissionList: this.ActivatePartsPrefab(ref this.missionListWidget, "modalWindowLMissionList"); break;
                case ModalWindowLType.Option: this.ActivatePartsPrefab(ref this.optionWidget, "modalWindowLOption"); break;
                case ModalWindowLType.PresentBox: this.ActivatePartsPrefab(ref this.presentBoxWidget, "modalWindowLPresentBox"); break;
                case ModalWindowLType.WebView: this.ActivatePartsPrefab(ref this.webViewWidget, "modalWindowLWebView"); break;
                case ModalWindowLType.Friend: this.ActivatePartsPrefab(ref this.friendWidget, "modalWindowLFriend"); break;
                case ModalWindowLType.GuildSearch: this.ActivatePartsPrefab(ref this.guildSearchWidget, "modalWindowLGuildSearch"); break;
                case ModalWindowLType.GuildMemberEdit: this.ActivatePartsPrefab(ref this.guildMemberEditWidget, "modalWindowLGuildMemberEdit"); break;
                case ModalWindowLType.GuildMember: this.ActivatePartsPrefab(ref this.guildMemberWidget, "modalWindowLGuildMember"); break;
                case ModalWindowLType.GuildOption: this.ActivatePartsPrefab(ref this.guildOptionWidget, "modalWindowLGuildOption"); break;
                case ModalWindowLType.GuildApprovalPending: this.ActivatePartsPrefab(ref this.guildApprovalPendingWidget, "modalWindowLGuildApprovalPending"); break;
                case ModalWindowLType.GuildBattleReward: this.ActivatePartsPrefab(ref this.guildBattleRewardWidget, "modalWindowLGuildBattleReward"); break;
                case ModalWindowLType.HcBoxSale: this.ActivatePartsPrefab(ref this.hcBoxSaleWidget, "modalWindowLHcBoxSale"); break;
                case ModalWindowLType.Tips: this.ActivatePartsPrefab(ref this.tipsWidget, "modalWindowLTips"); break;
                case ModalWindowLType.HomeMenu: this.ActivatePartsPrefab(ref this.homeMenuWidget, "modalWindowLHomeMenu"); break;
                case ModalWindowLType.Warning: this.ActivatePartsPrefab(ref this.warningWidget, "modalWindowLWarning"); break;
                case ModalWindowLType.DataInheriting: this.ActivatePartsPrefab(ref this.dataInheritingWidget, "modalWindowLDataInheriting"); break;
                case ModalWindowLType.DataInheritingSetting: this.ActivatePartsPrefab(ref this.dataInheritingSettingWidget, "modalWindowLDataInheritingSetting"); break;
                case ModalWindowLType.DataInheritingExecution: this.ActivatePartsPrefab(ref this.dataInheritingExecutionWidget, "modalWindowLDataInheritingExecution"); break;
                case ModalWindowLType.DataInheritingExecutionConfirm: this.ActivatePartsPrefab(ref this.dataInheritingExecutionConfirmWidget, "modalWindowLDataInheritingExecutionConfirm"); break;
                case ModalWindowLType.ReviewReminder: this.ActivatePartsPrefab(ref this.reviewReminderWidget, "modalWindowLReviewReminder"); break;
            }

            // Moving the header to the end of the child list makes Unity UI draw it after, and so
            // above, the panel that was just activated. The header's title and close button
            // therefore stay on top.
            this.headerWidget.transform.SetAsLastSibling();
        }

        /// <summary>
        /// The header close handler is set before Open, while the panel buttons are set inside the
        /// callback because they need the panel. Yes passes onDecide to Close, and both No and the
        /// header close call Close without it.
        /// </summary>
        public void SetExpeditionDeckAddConfirmMode(Character chara, Action onDecide)
        {
            this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            this.Open(
                ModalWindowLType.ExpeditionDeckAddConfirm,
                () => 
                {
                    this.expeditionDeckAddWidget.Init(chara);
                    this.expeditionDeckAddWidget.yes.button.onUpAction = () => { this.Close(onDecide); };
                    this.expeditionDeckAddWidget.no.button.onUpAction = () => { this.Close(); };
                });
        }

        /// <summary>
        /// Yes confirms the sale, and when showRareConfirm is true it asks a second question first.
        /// No and the header close shut this window without calling onDecide.
        /// </summary>
        public void SetWeaponSaleConfirmMode(IWeapon[] sellWeapons, Action onDecide, bool showRareConfirm)
        {
            this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            this.Open(
                ModalWindowLType.WeaponSaleConfirm,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_l_title_weapon_sale_confirm");
                    this.weaponSaleConfirmWidget.description.text = MasterText.Localize("ui_desc_weapon_sale_confirm");
                    this.weaponSaleConfirmWidget.Init(sellWeapons);
                    this.weaponSaleConfirmWidget.yes.button.onUpAction = () =>
                    {
                        // The extra prompt is a separate small modal window added through
                        // UIManager on top of this one, which stays open meanwhile. Its yes path
                        // closes this window with onDecide, and its no path closes this window
                        // without it.
                        if (showRareConfirm)
                        {
                            var modalM = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                            modalM.SetMessageYesNoMode(
                                MasterText.Localize("modal_m_title_weapon_sell_confirm"),
                                MasterText.Localize("ui_description_weapon_rare_confirm"),
                                string.Empty,
                                () =>
                            {
                                this.Close(onDecide);
                            },
                            () =>
                            {
                                this.Close();
                            });
                        }
                        else
                        {
                            this.Close(onDecide);
                        }
                    };
                    this.weaponSaleConfirmWidget.no.button.onUpAction = () => { this.Close(); };
                });
        }

        /// <summary>
        /// Unlike the weapon sale mode, the header close handler is assigned inside the setup
        /// callback here. This mode never sets the canvas sorting order.
        /// </summary>
        public void SetCharaChangeConfirmMode(int index, ICharacter charaBefore, ICharacter charaAfter, Action onDecide)
        {
            this.Open(
                ModalWindowLType.CharaChangeConfirm,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_l_title_character_change");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(); };
                    this.charaDeckListChangeConfirmWidget.Init(index, charaBefore, charaAfter);
                    this.charaDeckListChangeConfirmWidget.ok.button.onUpAction = () => { this.Close(onDecide); };
                    this.charaDeckListChangeConfirmWidget.cancel.button.onUpAction = () => { this.Close(); };
                });
        }

        /// <summary>
        /// Resets the sorting order to the default inside the callback, undoing any higher value a
        /// guild or warning mode left on this instance.
        /// </summary>
        public void SetWeaponChangeConfirmMode(ICharacter character, IWeapon weapon, Action onDecide)
        {
            this.Open(
                ModalWindowLType.ChangeEquipmentConfirm,
                () =>
                {
                    this.GetComponent<Canvas>().sortingOrder = 9011;
                    this.headerWidget.title.text = MasterText.Localize("modal_l_title_weapon_swap");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(); };
                    this.changeEquipmentConfirmWidget.Init(character, weapon);
                    this.changeEquipmentConfirmWidget.ok.button.onUpAction = () => { this.Close(onDecide); };
                    this.changeEquipmentConfirmWidget.cancel.button.onUpAction = () => { this.Close(); };
                });
        }
        
        /// <summary>
        /// Same flow as the plain weapon swap mode. The panel also receives the weapon's current
        /// owner, and its yes and no buttons replace ok and cancel.
        /// </summary>
        public void SetWeaponChangeConflictConfirmMode(ICharacter character, ICharacter owner, IWeapon weapon, Action onDecide)
        {
            this.Open(
                ModalWindowLType.ChangeEquipmentConflictConfirm,
                () =>
            {
                this.GetComponent<Canvas>().sortingOrder = 9011;
                this.headerWidget.title.text = MasterText.Localize("modal_l_title_weapon_swap");
                this.headerWidget.close.button.onUpAction = () => { this.Close(); };
                this.changeEquipmentConflictConfirmWidget.Init(character, owner, weapon);
                this.changeEquipmentConflictConfirmWidget.yes.button.onUpAction = () => { this.Close(onDecide); };
                this.changeEquipmentConflictConfirmWidget.no.button.onUpAction = () => { this.Close(); };
            });
        }

        /// <summary>
        /// The five level arguments go to the panel in the same order they arrive; this method does
        /// not check them. Only the yes path passes onExecute to Close.
        /// </summary>
        public void SetCharaUpgradeConfirmMode(ICharacter character, int attackLevel, int defenseLevel, int hpevel, int spChargeLevel, int criticalLevel, Action onExecute)
        {
            this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            this.Open(
                ModalWindowLType.CharaUpgradeConfirm,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_m_title_execution_confirm");
                    this.charaUpgradeConfirmWidget.Init(character, attackLevel, defenseLevel, hpevel, spChargeLevel, criticalLevel);
                    this.charaUpgradeConfirmWidget.yes.button.onUpAction = () => { this.Close(onExecute); };
                    this.charaUpgradeConfirmWidget.no.button.onUpAction = () => { this.Close(); };
                });
        }

        /// <summary>
        /// Shares the SkillUpgradeConfirm panel with the passive skill mode. The two modes differ
        /// only in the title key and in which Init variant prepares the panel.
        /// </summary>
        public void SetCharaActiveSkillUpgradeConfirmMode(ICharacter character, Action onExecute)
        {
            this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            this.Open(
                ModalWindowLType.SkillUpgradeConfirm,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_m_title_passive_skill_upgrade");
                    this.skillUpgradeConfirmWidget.InitForActiveSkill(character);
                    this.skillUpgradeConfirmWidget.ok.button.onUpAction = () => { this.Close(onExecute); };
                    this.skillUpgradeConfirmWidget.cancel.button.onUpAction = () => { this.Close(); };
                });
        }

        /// <summary>
        /// Same panel and button wiring as the active skill mode, but InitForPassiveSkill is called
        /// and a different title key is used.
        /// </summary>
        public void SetCharaPassiveSkillUpgradeConfirmMode(ICharacter character, Action onExecute)
        {
            this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            this.Open(
                ModalWindowLType.SkillUpgradeConfirm,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_m_title_chara_skill_up_confirm");
                    this.skillUpgradeConfirmWidget.InitForPassiveSkill(character);
                    this.skillUpgradeConfirmWidget.ok.button.onUpAction = () => { this.Close(onExecute); };
                    this.skillUpgradeConfirmWidget.cancel.button.onUpAction = () => { this.Close(); };
                });
        }

        /// <summary>
        /// Asks the mission manager for all missions before the window opens. The coroutine is
        /// hosted on GameSceneManager rather than on this window, so its lifetime follows that
        /// object and not this window's.
        /// </summary>
        public void SetMissionMode(Action<int, int> onUpdate)
        {
            GameSceneManager.Instance.StartCoroutine(Singleton<MissionManager>.Instance.GetMissionAll());
            // The header close and the panel's own finish callback do the same two steps: close
            // the window, then close the mission panel.
            this.headerWidget.close.button.onUpAction = () =>
                                                {
                                                    this.Close();
                                                    this.missionListWidget.Close();
                                                };
            this.Open(
                ModalWindowLType.MissionList,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_mission");
                    this.missionListWidget.Init(onUpdate, () =>
                                                          {
                                                              this.Close();
                                                              this.missionListWidget.Close();
                                                          });
                });
        }

        /// <summary>
        /// onUpdate may be null and is passed to the panel unchanged. The header close ignores it
        /// and calls Close with no callback.
        /// </summary>
        public void SetPresentBoxMode(Action<int> onUpdate = null)
        {
            this.Open(
                ModalWindowLType.PresentBox,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_full_present_box");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(); };
                    this.presentBoxWidget.Init(onUpdate);
                });
        }

        /// <summary>
        /// The header close passes onClose to Close, where it may be null. onOpen runs at the end
        /// of the setup callback, after the panel has been initialised, and only when it is not
        /// null.
        /// </summary>
        public void SetItemListMode(ModalWindowLItemListWidget.ItemType type, ModalWindowLItemListWidget.VisitType visitType, Action onClose = null, Action onOpen = null)
        {
            this.Open(
                ModalWindowLType.ItemList,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_full_item_list");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                    this.itemListWidget.Init(type, visitType);
                    if (onOpen != null) onOpen();
                });
        }

        /// <summary>
        /// Only the header close leaves this mode, and it passes onClose to Close. The home menu
        /// relies on this to reopen itself after the option screen.
        /// </summary>
        public void SetOptionMode(Action onClose)
        {
            this.Open(
                ModalWindowLType.Option,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_option");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                    this.optionWidget.Init();
                });
        }

        /// <summary>
        /// The panel gets the URL and the caller's title. On close, webViewWidget.OnClose runs
        /// first, then Close with no argument, and onClose is invoked directly afterwards rather
        /// than being handed to Close.
        /// </summary>
        public void SetWebViewMode(string title, string url, Action onClose = null)
        {
            this.Open(
                ModalWindowLType.WebView,
                () =>
            {
                this.webViewWidget.Init(url);
                this.headerWidget.title.text = title;
                this.headerWidget.close.button.onUpAction = () =>
                {
                    this.webViewWidget.OnClose();
                    this.Close();
                    if (onClose != null) onClose();
                };
            });
        }

        /// <summary>
        /// Reuses the web view panel with a null URL and then hands it a script to evaluate. Unlike
        /// SetWebViewMode, onClose is passed into Close instead of being invoked after it.
        /// </summary>
        public void SetWebViewJSEvaluateMode(string title, string js, Action onClose = null)
        {
            this.Open(
                ModalWindowLType.WebView,
                () =>
                {
                    this.webViewWidget.Init(null);
                    this.webViewWidget.EvaluateJS(js);
                    this.headerWidget.title.text = title;
                    this.headerWidget.close.button.onUpAction = () =>
                    {
                        this.webViewWidget.OnClose();
                        this.Close(onClose);
                    };
                });
        }

        /// <summary>
        /// Makes the close button clickable again, because the warning mode turns that flag off on
        /// the shared header. The friend list request starts before Open with a null callback, so
        /// Init runs without waiting for the response.
        /// </summary>
        public void SetFriendMode(Action onClose = null)
        {
            this.headerWidget.close.button.interactable = true;
            FriendManager.Instance.RequestGetFriendList(null);
            this.Open(
                ModalWindowLType.Friend,
                () => {
                this.headerWidget.title.text = MasterText.Localize("modal_title_friend");
                this.friendWidget.Init();
                this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
            });
        }

        /// <summary>
        /// The panel gets two exits. The first closes with UIGuildUtility.onChangeGuildInfo. The
        /// second closes with a wrapper that forwards the chosen guild and visit type to onVisit
        /// when it is not null. The header close calls Close with no callback.
        /// </summary>
        public void SetGuildSearchMode(Action<Guild, GuildScene.VisitType> onVisit)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.GuildSearch,
                () => {
                this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0028");
                this.guildSearchWidget.Init(() => {
                this.Close(UIGuildUtility.onChangeGuildInfo);
            }, (Guild guild, GuildScene.VisitType visitType) => {
                this.Close(() => {
                    if (onVisit != null) onVisit(guild, visitType);
                });
            });
                this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            });
        }

        /// <summary>
        /// Raises the sorting order to 9012 on this instance. The panel receives a wrapper that
        /// closes with onDecide, the raw onDecide, onCancel and onShowDetail, and the header close
        /// passes onCancel to Close.
        /// </summary>
        public void SetGuildMemberEditMode(Action onDecide, Action onCancel, Action<string, Guild.Member, Action> onShowDetail)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.GuildMemberEdit,
                () => {
                this.GetComponent<Canvas>().sortingOrder = 9012;
                this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0029");
                this.guildMemberEditWidget.Init(
                        () => { this.Close(onDecide); }, 
                        onDecide, 
                        onCancel, 
                        onShowDetail);
                this.headerWidget.close.button.onUpAction = () => { this.Close(onCancel); };
            });
        }

        /// <summary>
        /// Also uses sorting order 9012. onClose goes both to the panel and to the header close, so
        /// the same callback is reachable from either exit.
        /// </summary>
        public void SetGuildMemberMode(Guild guild, Action<string, Guild.Member, Action> onShowDetail, Action onClose = null)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.GuildMember,
                () =>
                {
                this.GetComponent<Canvas>().sortingOrder = 9012;
                this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0032");
                this.guildMemberWidget.Init(guild, onClose, onShowDetail);
                this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
            });
        }

        /// <summary>
        /// Decide closes with onDecide, while both the panel's cancel and the header close call
        /// Close with no callback. This mode sets neither the sorting order nor the close button's
        /// interactable flag, so it keeps what an earlier mode left.
        /// </summary>
        public void SetGuildCreateMode(Action onDecide)
        {
            this.Open(
                ModalWindowLType.GuildOption,
                () => {
                this.guildOptionWidget.InitForCreate(() => { this.Close(onDecide); }, () => { this.Close(); });
                this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0027");
                this.headerWidget.close.button.onUpAction = () => { this.Close(); };
            });
        }

        /// <summary>
        /// Shares the GuildOption panel with the create mode but goes through InitForEdit with the
        /// guild. Both the panel's cancel and the header close pass onCancel to Close.
        /// </summary>
        public void SetGuildEditMode(Guild guild, Action onDecide, Action onCancel)
        {
            this.Open(
                ModalWindowLType.GuildOption, 
                () => {
                this.guildOptionWidget.InitForEdit(guild, () => { this.Close(onDecide); }, () => { this.Close(onCancel); });
                this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0030");
                this.headerWidget.close.button.onUpAction = () => { this.Close(onCancel); };
            });
        }

        /// <summary>
        /// The panel receives onDecide directly, not wrapped in Close, so closing on decide is up
        /// to the panel or the caller. The header close passes onCancel to Close.
        /// </summary>
        public void SetGuildJoinApprovalPendingMode(Action onDecide, Action onCancel, Action<string, Guild.Member, Action> onShowDetail)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.GuildApprovalPending, 
                () =>
            {
                this.GetComponent<Canvas>().sortingOrder = 9012;
                this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0031");
                this.guildApprovalPendingWidget.Init(onDecide, onShowDetail);
                this.headerWidget.close.button.onUpAction = () => { this.Close(onCancel); };
            });
        }

        /// <summary>
        /// Resets the sorting order to the default. termId and onClose go to the panel, and the
        /// header close also passes onClose to Close.
        /// </summary>
        public void SetGuildBattleRewardMode(int termId, Action onClose = null)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.GuildBattleReward,
                () =>
                {
                    this.GetComponent<Canvas>().sortingOrder = 9011;
                    this.headerWidget.title.text = MasterText.Localize("guild_modal_title_0033");
                    this.guildBattleRewardWidget.Init(termId, onClose);
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        /// <summary>
        /// On the header close, Close is called first and the literal "home" is then queued on the
        /// shop's event queue. Whatever consumes that queue decides what the entry does.
        /// </summary>
        public void SetHcBoxSaleMode(Shop shop)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.HcBoxSale,
                () =>
                {
                    this.GetComponent<Canvas>().sortingOrder = 9011;
                    this.headerWidget.title.text = MasterText.Localize("modal_title_hc_box_sale");
                    this.hcBoxSaleWidget.Init(shop);
                    this.headerWidget.close.button.onUpAction = () => 
                    {
                        this.Close();
                        shop.eventQueue.Enqueue("home");
                    };
                });
        }

        /// <summary>
        /// The header close button is hidden both here and in Initialize. OnBack still calls its
        /// onUpAction, however, so a back action closes this mode with onClose even though no
        /// button is shown.
        /// </summary>
        public void SetTipsMode(List<Tips.Element> tipsList, Dictionary<int, Sprite> spriteDict, Action onClose)
        {
            this.headerWidget.close.gameObject.SetActive(false);
            this.Open(
                ModalWindowLType.Tips,
                () =>
                {
                    // 9101 is the highest order this class sets, so tips draw above windows that
                    // use 9011 or 9012.
                    this.GetComponent<Canvas>().sortingOrder = 9101;
                    // The title starts empty and the header's title Text is handed to the panel,
                    // which is then able to write its own titles into it.
                    this.headerWidget.title.text = string.Empty;
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                    this.tipsWidget.Init(tipsList, spriteDict, this.headerWidget.title, () => 
                    {
                        this.Close(onClose); 
                    });
                });
        }

        /// <summary>
        /// Every destination the home menu offers is wired inside this callback. onOpen runs last,
        /// only when it is not null.
        /// </summary>
        public void SetHomeMenuMode(Action onOpen = null)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.HomeMenu,
                () =>
                {
                    this.GetComponent<Canvas>().sortingOrder = 9011;
                    this.headerWidget.title.text = MasterText.Localize("modal_title_home_menu");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(); };

                    // The lock state is refreshed on every open, so the buttons reflect the
                    // current player state rather than the state at the previous open.
                    this.homeMenuWidget.UpdateButtonLock();

                    // The three badge objects are moved to the end of their parent's child list so
                    // they are drawn over the menu buttons next to them.
                    this.homeMenuWidget.batchMission.transform.SetAsLastSibling();
                    this.homeMenuWidget.batchPresent.transform.SetAsLastSibling();
                    this.homeMenuWidget.batchFriend.transform.SetAsLastSibling();

                    // Badge counts are read from the mission, present and friend managers at open
                    // time; they do not update while the menu stays open.
                    this.homeMenuWidget.SetMissionBadgeNum(MissionManager.Instance.totalNum);
                    this.homeMenuWidget.SetPresentBadageNum(PresentManager.Instance.presentNum);
                    this.homeMenuWidget.SetFriendBadgeNum(FriendManager.Instance.approvalBadgeNum);

                    // Scene-changing buttons like this one do not call Close. The scene change
                    // itself takes the user away from the menu.
                    this.homeMenuWidget.openStory.button.onUpAction = () => { SceneChangeUtility.ChangeQuestMapScene(forceFade: true); };
                    this.homeMenuWidget.openGuild.button.onUpAction = () => { SceneChangeUtility.ChangeGuildScene(forceFade: true); };
                    this.homeMenuWidget.openEvent.button.onUpAction = () => { SceneChangeUtility.ChangeEventQuestScene(forceFade: true); };
                    this.homeMenuWidget.openExpedition.button.onUpAction = () => { SceneChangeUtility.ChangeExpeditionScene(forceFade: true); };
                    // Closes the menu and then adds a new large modal through UIManager for the
                    // mission list. When the home view exists, its badge updater is passed as
                    // onUpdate; otherwise null is passed.
                    this.homeMenuWidget.openMission.button.onUpAction = () =>
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                            var home = UIManager.instance.GetView("home") as HomeController;
                            if (home != null)
                            {
                                modal.SetMissionMode(home.UpdateMissionAndPresentBadge);
                            }
                            else
                            {
                                modal.SetMissionMode(null);
                            }
        });
        };
                    // The "present" argument given to AddView here is one of only two places in
                    // this class that adds the view with a second argument. Each present count the
                    // box reports is written to the home header's badge when the home view exists.
                    this.homeMenuWidget.openPresentBox.button.onUpAction = () => 
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowL", "present") as ModalWindowLController;
                            modal.SetPresentBoxMode(num =>
                            {
                                var home = UIManager.instance.GetView("home") as HomeController;
                                if (home != null) home.header.SetPresentBadgeValue(num);
                            });
                        });
                    };
                    // Opens the item list for consumable items with Menu as the visit type and a
                    // null onClose, so closing the list does not return to this menu.
                    this.homeMenuWidget.openItem.button.onUpAction = () =>
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                            modal.SetItemListMode(ModalWindowLItemListWidget.ItemType.Consume, ModalWindowLItemListWidget.VisitType.Menu, null);
                        });
                    };
                    // Closing the friend window adds a fresh large modal in home menu mode, which
                    // brings the user back to the menu. It also updates the helper list's friend
                    // mark when that view exists.
                    this.homeMenuWidget.openFriend.button.onUpAction = () => 
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                            modal.SetFriendMode(() =>
                                {
                                    var modal1 = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                                    modal1.SetHomeMenuMode();
                                    var helperList = UIManager.instance.GetView("helperList") as HelperListController;
                                    if (helperList != null)
                                    {
                                        helperList.UpdateFriendMark();
                                    }
                                });
                            });
                    };
                    this.homeMenuWidget.openCharaDeck.button.onUpAction = () => { SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterDeck, forceFade: true); };
                    this.homeMenuWidget.openCharaUpgrade.button.onUpAction = () => { SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.CharacterUpgradeList, forceFade: true); };
                    this.homeMenuWidget.openWeaponUpgrade.button.onUpAction = () => { SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponUpgradeList, forceFade: true); };
                    this.homeMenuWidget.openWeaponEvolve.button.onUpAction = () => { SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponEvolveList, forceFade: true); };
                    this.homeMenuWidget.openWeaponSale.button.onUpAction = () => { SceneChangeUtility.ChangeCharacterDeckScene(CharacterDeckScene.State.WeaponSellList, forceFade: true); };
                    this.homeMenuWidget.openGacha.button.onUpAction = () => { SceneChangeUtility.ChangeGachaScene(GachaScene.State.Gacha, -1, forceFade: true); };
                    this.homeMenuWidget.openShop.button.onUpAction = () => { SceneChangeUtility.ChangeShopScene(Shop.Mode.Gem, forceFade: true); };
                    this.homeMenuWidget.openNews.button.onUpAction = () => 
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowL", "webview") as ModalWindowLController;
                            modal.SetWebViewMode(MasterText.Localize("modal_xl_title_information"), UIUtility.GetInformationWebURL(NoranecoMain.Instance.UserId));
                        });
                    };
                    // Builds the profile from the player data. The character is the first one
                    // (index 0) of the current deck, and its weapon's level and master data come
                    // from that character. The guild name is empty when the player has no guild or
                    // the guild id is 0.
                    this.homeMenuWidget.openProfile.button.onUpAction = () =>
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
                            var player = GameDataManager.Instance.player;
                            var currentChara = player.characterDeckCollection.GetCurrentDeck().GetCharacter(0);
                            var guild = player.guild;
                            var guildName = guild != null && guild.id != 0 ? guild.name : string.Empty;
                            modal.SetProfileMode(
                                NoranecoMain.Instance.UserId,
                                player.name,
                                guildName,
                                0,
                                player.comment,
                                player.rank,
                                ServerTime.now,
                                currentChara.level,
                                currentChara.masterObject,
                                currentChara.weapon.level,
                                currentChara.weapon.masterWeapon,
                            () => { },
                                (bool changed) =>
                            {
                                // The profile window's second callback always reopens the home
                                // menu in a new large modal. It also calls
                                // UIGuildUtility.onChangeGuildInfo when the current scene is the
                                // guild scene, whatever the changed flag says.
                                var modal1 = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                                modal1.SetHomeMenuMode();
                                var scene = GameSceneManager.Instance.currentScene.sceneType;
                                if (scene == SceneType.Guild)
                                {
                                    UIGuildUtility.onChangeGuildInfo();
                                }
                            },
                                false);
                        });
                    };
                    // Same return path as the friend window: when the option screen closes, a new
                    // large modal is added and set to home menu mode.
                    this.homeMenuWidget.openOption.button.onUpAction = () =>
                    {
                        this.Close(() =>
                        {
                            var modal = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                            modal.SetOptionMode(() =>
                            {
                                var modal1 = UIManager.instance.AddView("modalWindowL") as ModalWindowLController;
                                modal1.SetHomeMenuMode();
                            });
                        });
                    };
                    this.homeMenuWidget.openHelp.button.onUpAction = () =>
                    {
                        this.Close(() =>
                        {
                            UIUtility.OpenFAQ(null);
                        });
                    };
                    this.homeMenuWidget.openInquiry.button.onUpAction = () => { UIUtility.OpenInquiry(null); };
                    this.homeMenuWidget.openCredit.button.onUpAction = () =>
                                                               {
                                                                   this.Close(() =>
                                                                              {
                                                                                  UIUtility.OpenPolicy(null);
                                                                              });
                                                               };
                    this.homeMenuWidget.openCopyright.button.onUpAction = () => { UIUtility.OpenLicense(null); };
                    this.homeMenuWidget.openOfficialPage.button.onUpAction = () => { UIUtility.OpenOfficialPage(null); };
                    // Fades the camera to black and restarts the main game object with false only
                    // once the fade callback runs. The menu is not closed first.
                    this.homeMenuWidget.openTitle.button.onUpAction = () =>
                    {
                        CameraFade.FadeToBlack(0.5f, 0f,
                            () =>
                            {
                                NoranecoMain.Instance.Restart(false);
                            });
                    };
                    this.homeMenuWidget.openHome.button.onUpAction = () =>
                    {
                        SceneChangeUtility.ChangeHomeScene(true, HomeScene.InitState.Initialize);
                    };

                    if (onOpen != null) onOpen();
                });
        }

        /// <summary>
        /// Turns the close button's interactable flag off on the shared header, and later modes
        /// that do not set it inherit that. OnBack still invokes the close handler assigned here,
        /// so a back action passes onClose to Close.
        /// </summary>
        public void SetWarningMode(Player.ProviderMessage providerMessage, Action onClose, Action onInquiry)
        {
            this.headerWidget.close.button.interactable = false;
            this.Open(
                ModalWindowLType.Warning,
                () =>
                {
                    // Raises the sorting order to 9012 so the warning draws above windows that use
                    // the default 9011.
                    this.GetComponent<Canvas>().sortingOrder = 9012;
                    this.headerWidget.title.text = MasterText.Localize("modal_title_warning");
                    // The panel's own exit and the header close both pass onClose to Close.
                    // onInquiry goes to the panel unchanged.
                    this.warningWidget.Init(providerMessage, () => { this.Close(onClose); }, onInquiry);
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        /// <summary>
        /// The panel gets the setting and execution callbacks directly, so moving on to those steps
        /// is handled by the panel and the caller. Only the header close passes onClose to Close.
        /// </summary>
        public void SetDataInheritingMode(Action onSetting, Action onExec, Action onClose = null)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.DataInheriting, 
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_data_inheriting");
                    this.dataInheritingWidget.Init(onSetting, onExec);
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        /// <summary>
        /// The ID is shown by the panel. The panel receives onClose and onDecide, where onDecide
        /// takes three strings, and the header close passes onClose to Close.
        /// </summary>
        public void SetDataInheritingSettingMode(string inheritingId, Action<string, string, string> onDecide, Action onCancel, Action onClose)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.DataInheritingSetting,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_data_inheriting_setting");
                    this.dataInheritingSettingWidget.Init(inheritingId, onClose, onDecide);
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        /// <summary>
        /// The ID string and password fill the panel, which receives onDecide and onCancel. The
        /// header close uses onClose instead.
        /// </summary>
        public void SetDataInheritingExecutionMode(string inheritingIdStr, string password, Action<string, string> onDecide, Action onCancel, Action onClose)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.DataInheritingExecution,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_data_inheriting_execution");
                    this.dataInheritingExecutionWidget.Init(inheritingIdStr, password, onDecide, onCancel);
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        /// <summary>
        /// The before and after player data are passed unchanged to the panel, together with
        /// onDecide and onCancel. The header close passes onClose to Close.
        /// </summary>
        public void SetDataInheritingExecutionConfirmMode(string inheritingIdStr, string password, int beforePlayerId, string beforePlayerName, int beforeHcNum, int afterPlayerId, string afterPlayerName, int afterHcNum,
            Action<string, string> onDecide, Action onCancel, Action onClose)
        {
            this.headerWidget.close.button.interactable = true;
            this.Open(
                ModalWindowLType.DataInheritingExecutionConfirm,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_data_inheriting_execution_confirm");
                    this.dataInheritingExecutionConfirmWidget.Init(inheritingIdStr, password, beforePlayerId, beforePlayerName, beforeHcNum, afterPlayerId, afterPlayerName, afterHcNum, onDecide, onCancel);
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        public void SetReviewReminderMode(Action onClose)
        {
            // This re-shows the close button, because the tips mode may have hidden it on this
            // same header.
            this.headerWidget.close.gameObject.SetActive(true);
            this.Open(
                ModalWindowLType.ReviewReminder,
                () =>
                {
                    this.headerWidget.title.text = MasterText.Localize("modal_title_review_reminder");
                    this.headerWidget.close.button.onUpAction = () => { this.Close(onClose); };
                    this.reviewReminderWidget.Init();
                    // Both the panel's no button and the header close pass onClose to Close, so
                    // either way out gives the caller the same callback.
                    this.reviewReminderWidget.no.button.onUpAction = () => { this.Close(onClose); };
                });
        }

        /// <summary>
        /// Treats the back action exactly like a tap on the header close button by invoking its
        /// current onUpAction. That handler is whatever the most recent mode assigned.
        /// </summary>
        protected override void OnBack()
        {
            base.OnBack();
            if (this.headerWidget != null)
            {
                this.headerWidget.close.button.onUpAction();
            }
        }

        /// <summary>
        /// Plays the entry animation again without going through Open or Initialize. The escape key
        /// stays disabled until the animation's completion callback runs.
        /// </summary>
        public void Reopen()
        {
            GameSceneManager.Instance.SetEnableEscapeKey(false);
            this.OnEntryAnimation(() => { GameSceneManager.Instance.SetEnableEscapeKey(true); });
        }

        /// <summary>
        /// Yields one frame at a time while the frame is still in transition. The header's
        /// animation is not checked here.
        /// </summary>
        protected override IEnumerator WaitAnimation()
        {
            while (this.windowBaseWidget.isDurationTraisition)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Starts the base entry animation, then the frame's and the header's. The exit override
        /// below follows the same order.
        /// </summary>
        protected override void OnEntryAnimation()
        {
            base.OnEntryAnimation();
            this.windowBaseWidget.OnEntryAnimation();
            this.headerWidget.OnEntryAnimation();
        }
        
        protected override void OnExitAnimation()
        {
            base.OnExitAnimation();
            this.windowBaseWidget.OnExitAnimation();
            this.headerWidget.OnExitAnimation();
        }
    }
}
