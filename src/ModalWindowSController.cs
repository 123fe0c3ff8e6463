/*
 * Runs one modal window whose frame and header stay in place while a content widget, chosen by
 * ModalWindowSType, is shown inside it. Each public mode method calls Open with a type and a setup
 * callback. CreateWidget, which overrides the base class, maps a type to its content field and
 * prefab name. The callback fills in the header title, the content and the button actions. Most
 * button actions go through Close with the caller's callback, so the caller learns which choice
 * ended the modal. The header close action is state shared by all modes and OnBack fires it, and
 * the sort modes save the chosen order to UIPlayerPrefs when they close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Gacha;
using LitJson;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;


namespace Jalsato.Service.Noraneco
{
    using System.Linq;
    using Jalsato.Service.Noraneco.GameData;

    using Jalsato.Service.Noraneco.Master;


    /// <summary>
    /// Generic over ModalWindowSType, so Initialize and CreateWidget both take that enum. The frame
    /// and header are shared by every mode, while each content type has its own field. Every mode
    /// writes the header title, and most of them reassign the header close action. Header state
    /// that a mode sets and does not reset is still present when the next mode opens.
    /// </summary>
    public class ModalWindowSController : ModalWindowBase<ModalWindowSType> 
    {
        #region フィールド

        /// <summary>
        /// The frame and header are used by every type. Awake looks them up among the children when
        /// they are not set in the inspector, and Initialize turns both back on after hiding the
        /// other children.
        /// </summary>
        public ModalWindowSWindowBaseWidget windowBaseWidget;
        public ModalWindowSHeaderWidget headerWidget;
        /// <summary>
        /// One content widget per type. CreateWidget passes each field by ref to
        /// ActivatePartsPrefab, which lets that call assign it, and then returns the field. In each
        /// case the field is paired with the prefab name string, so the two must change together.
        /// </summary>
        public ModalWindowSBattlePauseMenuWidget battlePauseMenuWidget;
        public ModalWindowSTextOnlyWidget textOnlyWidget;
        public ModalWindowSHcUseConfirmWidget hcUseConfirmWidget;
        public ModalWindowSSortWidget sortWidget;
        public ModalWindowSIconAndTextWidget iconAndTextWidget;
        public ModalWindowSDataDownloadWidget dataDownloadWidget;
        public ModalWindowSPlayerNameInputWidget playerNameInputWidget;
        /// <summary>
        /// The field is spelled playerCommentInputWidet, and CreateWidget and SetPlayerCommentMode
        /// both use this exact name. Renaming a serialized Unity field also drops any reference set
        /// in the inspector under the old name.
        /// </summary>
        public ModalWindowSPlayerCommentInputWidget playerCommentInputWidet;
        public ModalWindowSCharaStatusDetailWidget charaStatusDetailWidget;
        public ModalWindowSSupportWidget supportWidget;
        public ModalWindowSExpeditionRestartTimeLeftWidget expeditionRestartTimeLeftWidget;
        public ModalWindowSExpeditionFirstDeckConfirmWidget expeditionFirstDeckConfirmWidget;
        public ModalWindowSFirstClearWidget firstClearWidget;
        public ModalWindowSBirthdayInputWidget birthdayInputWidget;
        public ModalWindowSBirthdayConfirmWidget birthdayConfirmWidget;
        public ModalWindowSMinorAlertWidget minorAlertWidget;
        public ModalWindowSUpperLimitAlertAdultWidget upperLimitAlertAdultWidget;
        public ModalWindowSGuildMasterMenuWidget guildMasterMenuWidget;
        public ModalWindowSLimitBreakSelectWidget limitBreakSelectWidget;
        public ModalWindowSLimitBreakConfirmWidget limitBreakConfirmWidget;
        public ModalWindowSMaterialNotEnoughWidget materialNotEnoughWidget;
        public ModalWindowSWeaponSaleResultWidget weaponSaleResultWidget;
        public ModalWindowSPurchaseConfirmWidget purchaseConfirmWidget;
        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Only the two shared widgets are resolved here; content widgets are left to CreateWidget.
        /// GetComponentInChildren searches this object and its descendants and skips inactive ones,
        /// so an inactive frame or header that is not set in the inspector stays null here.
        /// </summary>
        protected override void Awake()
        {
            if (windowBaseWidget == null) 
            {
                windowBaseWidget = GetComponentInChildren<ModalWindowSWindowBaseWidget>();
            }

            if (headerWidget == null) 
            {
                headerWidget = GetComponentInChildren<ModalWindowSHeaderWidget>();
            }

            // This needs a Canvas on this same GameObject; without one GetComponent returns null
            // and this line throws. The fixed sortingOrder makes this canvas draw above canvases
            // with a lower sortingOrder.
            GetComponent<Canvas>().sortingOrder = 9011;
        }

        #endregion

        #region 初期化・生成

        protected override void Initialize(ModalWindowSType type) 
        {
            // Every direct child is hidden first, including any content widget left active by an
            // earlier modal, so a previous type's widget does not stay visible under the new one.
            for (int i = 0; i < transform.childCount; i++) 
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
                
            // The frame and header are turned back on, because the loop above also hid them if
            // they are direct children of this transform.
            windowBaseWidget.gameObject.SetActive(true);
            headerWidget.gameObject.SetActive(true);
            // In uGUI later siblings draw on top, so making the header the last sibling keeps
            // content widgets under the same parent from covering the title and close button.
            headerWidget.transform.SetAsLastSibling();

            // The base step runs only after the reset, so anything it turns on is not switched off
            // again by the loop above.
            base.Initialize(type);
        }

        /// <summary>
        /// Each case hands its field by ref with a prefab name and returns whatever the field holds
        /// afterwards. To add a type you need a field, a case here and a mode method that calls
        /// Open with that type.
        /// </summary>
        public override Widget CreateWidget(ModalWindowSType type) 
        {
            switch (type) 
            {
                case ModalWindowSType.BattlePauseMenu:
                    ActivatePartsPrefab(ref battlePauseMenuWidget, "modalWindowSBattlePauseMenu");
                    return battlePauseMenuWidget;

                case ModalWindowSType.TextOnly:
                    ActivatePartsPrefab(ref textOnlyWidget, "modalWindowSTextOnly");
                    return textOnlyWidget;

                case ModalWindowSType.HcUsecConfirm:
                    ActivatePartsPrefab(ref hcUseConfirmWidget, "modalWindowSHcUseConfirm");
                    return hcUseConfirmWidget;

                case ModalWindowSType.SortManu:
                    ActivatePartsPrefab(ref sortWidget, "modalWindowSSort");
                    return sortWidget;

                case ModalWindowSType.IconAndText:
                    ActivatePartsPrefab(ref iconAndTextWidget, "modalWindowSIconAndText");
                    return iconAndTextWidget;

                case ModalWindowSType.DataDownload:
                    ActivatePartsPrefab(ref dataDownloadWidget, "modalWindowSDataDownload");
                    return dataDownloadWidget;

                case ModalWindowSType.PlayerNameInput:
                    ActivatePartsPrefab(ref playerNameInputWidget, "modalWindowSPlayerNameInput");
                    return playerNameInputWidget;

                case ModalWindowSType.PlayerCommentInput:
                    ActivatePartsPrefab(ref playerCommentInputWidet, "modalWindowSPlayerCommentInput");
                    return playerCommentInputWidet;

                case ModalWindowSType.CharaStatusDetail:
                    ActivatePartsPrefab(ref charaStatusDetailWidget, "modalWindowSCharaStatusDetail");
                    return charaStatusDetailWidget;

                case ModalWindowSType.Support:
                    ActivatePartsPrefab(ref supportWidget, "modalWindowSSupport");
                    return supportWidget;

                case ModalWindowSType.ExpeditionRestartTimeLeft:
                    ActivatePartsPrefab(ref expeditionRestartTimeLeftWidget, "modalWindowSExpeditionRestartTimeLeft");
                    return expeditionRestartTimeLeftWidget;

                case ModalWindowSType.ExpeditionFirstDeckConfirm:
                    ActivatePartsPrefab(ref expeditionFirstDeckConfirmWidget, "modalWindowSExpeditionFirstDeckConfirm");
                    return expeditionFirstDeckConfirmWidget;

                case ModalWindowSType.FirstClearBonus:
                    ActivatePartsPrefab(ref firstClearWidget, "modalWindowSFirstClear");
                    return firstClearWidget;

                case ModalWindowSType.BirthdayConfirm:
                    ActivatePartsPrefab(ref birthdayConfirmWidget, "modalWindowSBirthdayConfirm");
                    return birthdayConfirmWidget;

                case ModalWindowSType.BirthdayInput:
                    ActivatePartsPrefab(ref birthdayInputWidget, "modalWindowSBirthdayInput");
                    return birthdayInputWidget;

                case ModalWindowSType.MinorAlert:
                    ActivatePartsPrefab(ref minorAlertWidget, "modalWindowSMinorAlert");
                    return minorAlertWidget;

                case ModalWindowSType.UpperLimitAlertAdult:
                    ActivatePartsPrefab(ref upperLimitAlertAdultWidget, "modalWindowSUpperLimitAlertAdult");
                    return upperLimitAlertAdultWidget;

                case ModalWindowSType.GuildMasterMenu:
                    ActivatePartsPrefab(ref guildMasterMenuWidget, "modalWindowSGuildMasterMenu");
                    return guildMasterMenuWidget;

                case ModalWindowSType.LimitBreakSelect:
                    ActivatePartsPrefab(ref limitBreakSelectWidget, "modalWindowSLimitBreakSelect");
                    return limitBreakSelectWidget;

                case ModalWindowSType.LimitBreakConfirm:
                    ActivatePartsPrefab(ref limitBreakConfirmWidget, "modalWindowSLimitBreakConfirm");
                    return limitBreakConfirmWidget;

                case ModalWindowSType.MaterialNotEnough:
                    ActivatePartsPrefab(ref materialNotEnoughWidget, "modalWindowSMaterialNotEnough");
                    return materialNotEnoughWidget;

                case ModalWindowSType.WeaponSaleResult:
                    ActivatePartsPrefab(ref weaponSaleResultWidget, "modalWindowSWeaponSaleResult");
                    return weaponSaleResultWidget;

                case ModalWindowSType.PurchaseConfirm:
                    ActivatePartsPrefab(ref purchaseConfirmWidget, "modalWindowSPurchaseConfirm");
                    return purchaseConfirmWidget;

                // A type with no case logs an error and reaches the final return, so the caller of
                // CreateWidget gets null for it.
                default:
                    Debug.LogError("invalid modalWindowS type:" + type);
                    break;
            }
            return null;
        }

        #endregion

        #region 個別モーダル

        /// <summary>
        /// The HC bonus comes from the master parameter battle_helper_hc_bonus and the message is
        /// localized before Open. The sound plays at once when this method is called, not from
        /// inside the setup callback.
        /// </summary>
        public void SetHelperRewardsMode(Action onDecide)
        {
            int hcNum = MasterParameter.GetValue<int>("battle_helper_hc_bonus");
            string message =  MasterText.Localize("friend_desc_0028");
            NoranecoSoundEngine.GetInstance().Play("se_common_get_present");
            Open(ModalWindowSType.IconAndText, () =>
            {
                // The icon shows the HC amount. The name label puts the localized HC name above
                // the count, so a bonus of 5 gives a second line reading x5.
                iconAndTextWidget.commonIcon.InitializeHCMode(hcNum);
                iconAndTextWidget.itemNameAndNum.text = UIUtility.NewLine(MasterText.Localize("hc_name"), string.Format("x{0}",hcNum));
                // The OK button and the header close both end in Close(onDecide), so onDecide runs
                // whichever way the player dismisses the reward.
                iconAndTextWidget.InitializeOKMode(message, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
                    () => 
                    {
                        Close(onDecide);
                        return;
                    });
                headerWidget.close.button.onUpAction = () =>
                {
                    Close(onDecide);
                    return;
                };

                headerWidget.title.text = MasterText.Localize("modal_s_title_friend_rewards");

            });
        }

        /// <summary>
        /// A thin wrapper that supplies the item-detail title and passes the rest to SetItemMode
        /// unchanged. Whether onDecide can run depends on the consumable flag there.
        /// </summary>
        public void SetItemDetailMode(Jalsato.Service.Noraneco.Master.Item.Element masterItem, int quantity, bool consumable, Action onDecide)
        {
            SetItemMode(MasterText.Localize("modal_s_title_item_detail"), masterItem, quantity, consumable, onDecide);
        }

        /// <summary>
        /// The master item is fetched by id inside the setup callback. Its localized name and the
        /// quantity form the two-line label, so a quantity of 3 reads x3 under the name. Only the
        /// OK button is wired here, and it runs onDecide.
        /// </summary>
        public void SetGachaOverlapMode(int masterItemId, int quantity, Action onDecide)
        {
            Open(ModalWindowSType.IconAndText, () =>
                {
                    var masterItem = Jalsato.Service.Noraneco.Master.Item.Get(masterItemId);
                    headerWidget.title.text = MasterText.Localize("modal_title_gacha_overlap");
                    iconAndTextWidget.commonIcon.InitializeItemMode(masterItemId);
                    iconAndTextWidget.itemNameAndNum.text = UIUtility.NewLine(MasterText.Localize(masterItem.name), string.Format("x{0}", quantity));
                    iconAndTextWidget.InitializeOKMode(MasterText.Localize("ui_desc_gacha_overlap"),MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
                    () =>
                    {
                        Close(onDecide);
                        return;
                    });
                }
            );

        }

        /// <summary>
        /// Unlike most modes, the title is written before Open instead of inside the callback. The
        /// widget gets the engine and three actions, each wrapped so the modal closes with the
        /// matching caller callback. The header close counts as the third choice, onCancel.
        /// </summary>
        public void SetBattlePauseMenuMode(string headerTitle, BattleEngine BattleEngine, Action onDecide, Action onDecide2, Action onCancel)
        {
            headerWidget.title.text = headerTitle;
            Open(ModalWindowSType.BattlePauseMenu, () =>
                {
                    battlePauseMenuWidget.Init(BattleEngine,
                        ()=>
                        {
                            Close(onDecide);
                            return;
                        },
                        ()=>
                        {
                            Close(onDecide2);
                            return;
                        },
                        ()=>
                        {
                            Close(onCancel);
                            return;
                        }
                        );
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onCancel);
                        return;
                    };
                }
            );
        }

        /// <summary>
        /// Init runs before the button actions are assigned, so the actions below are the ones left
        /// in place. Restart runs onRestart, and both the cancel button and the header close run
        /// onCancel.
        /// </summary>
        public void SetExpeditionRestartTimeLeftMode(Action onRestart, Action onCancel)
        {
            Open(ModalWindowSType.ExpeditionRestartTimeLeft, () =>
                {
                    headerWidget.title.text = MasterText.Localize("ui_expedition_restart_time_left_title");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onCancel);
                        return;
                    };

                    expeditionRestartTimeLeftWidget.Init();
                    expeditionRestartTimeLeftWidget.restart.button.onUpAction = () =>
                    {
                        Close(onRestart);
                    };
                    expeditionRestartTimeLeftWidget.cancel.button.onUpAction = () =>
                    {
                        Close(onCancel);
                    };
                }
            );
        }

        /// <summary>
        /// The description and three attention lines come from fixed MasterText keys. OK runs
        /// onDecide, while the cancel button and the header close both run onCencel.
        /// </summary>
        public void SetExpeditionFirstDeckConfirmMode(Action onDecide, Action onCencel)
        {
            Open(ModalWindowSType.ExpeditionFirstDeckConfirm, () =>
                {
                    headerWidget.title.text = MasterText.Localize("ui_expedition_team_edit_title");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onCencel);
                        return;
                    };

                    expeditionFirstDeckConfirmWidget.description.text = MasterText.Localize("ui_expedition_team_edit_description");
                    expeditionFirstDeckConfirmWidget.attention1.text = MasterText.Localize("ui_expedition_team_edit_attention_1");
                    expeditionFirstDeckConfirmWidget.attention2.text = MasterText.Localize("ui_expedition_team_edit_attention_2");
                    expeditionFirstDeckConfirmWidget.attention3.text = MasterText.Localize("ui_expedition_team_edit_attention_3");

                    expeditionFirstDeckConfirmWidget.ok.button.onUpAction = () =>
                    {
                        Close(onDecide);
                    };
                    expeditionFirstDeckConfirmWidget.cancel.button.onUpAction = () =>
                    {
                        Close(onCencel);
                    };
                }
            );
        }
            

        /// <summary>
        /// Only the first reward set id is shown, so an empty masterStoryRewardSetIds throws
        /// IndexOutOfRangeException when the callback reads index 0. SetupRewardCommonIcon fills
        /// both the icon and the name label from that one reward set.
        /// </summary>
        public void SetExpeditionRewardsMode(int masterStoryRewardId, int[] masterStoryRewardSetIds, Action onClose)
        {
            Open(ModalWindowSType.IconAndText, () =>
                {
                    var masterStoryRewardSet = Jalsato.Service.Noraneco.Master.StoryRewardSet.Get(masterStoryRewardSetIds[0]);
                    headerWidget.title.text = MasterText.Localize("ui_expedition_reward_confirm_title");
                    UIUtility.SetupRewardCommonIcon(
                        iconAndTextWidget.commonIcon,
                        iconAndTextWidget.itemNameAndNum,
                        masterStoryRewardSet);
                    // OK and the header close both end in onClose, so the caller is told the same
                    // thing either way.
                    iconAndTextWidget.InitializeOKMode(MasterText.Localize("ui_expedition_reward_confirm_description"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
                        () =>
                        {
                            Close(onClose);
                    return;
                        });
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                    return;
                    };
                }
            );
        }

        /// <summary>
        /// OK runs onDecide and the header close runs onClose, so a caller can tell the two apart;
        /// both default to null. onOpen, if given, runs last in the setup callback, after the
        /// button actions are wired.
        /// </summary>
        public void SetMessageOKMode(string title, string text, string btnText, CommonButtonWidget.CommonButtonType type, Action onDecide = null, Action onClose = null, Action onOpen = null)
        {
            Open(ModalWindowSType.TextOnly, () =>
                {
                    headerWidget.title.text = title;
                    textOnlyWidget.InitializeOKMode(text, btnText, type, () =>
                    {
                        // The header close button is one object shared by all modes, so its
                        // interactable flag is set back to true before closing. Otherwise a
                        // disabled state would carry into whichever modal opens next.
                        headerWidget.close.button.interactable = true;
                        Close(onDecide);
                    return;
                    });
                    headerWidget.close.button.onUpAction = () =>
                    {
                        headerWidget.close.button.interactable = true;
                        Close(onClose);
                    return;
                    };
                    if(onOpen != null) onOpen();
                }
            );
        }

        /// <summary>
        /// The attention text is wrapped in a color tag using UIUtility.NegativeColor and passed as
        /// the sub text. The yes and no labels and button types match the ones the short
        /// SetMessageYesNoMode overload supplies.
        /// </summary>
        public void SetExpeditionRestartMode(Action onYes, Action onNo)
        {
            string alertText = Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_expedition_restart_attention");

            SetMessageYesNoMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_expedition_restart_confirm_title"),
                Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_expedition_restart_description"),
                UIUtility.AddColorTag(alertText, UIUtility.NegativeColor),
                Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                onYes,
                Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0005"),
                CommonButtonWidget.CommonButtonType.Sub,
                onNo);
            // These layout changes run directly after SetMessageYesNoMode returns, not inside its
            // setup callback, so textOnlyWidget must already be assigned when this line runs. They
            // change the same TextOnly widget instance that SetMessageOKMode and the other yes/no
            // modals use.
            textOnlyWidget.description.rectTransform.anchoredPosition = new Vector2(0.0f ,100.0f);
            textOnlyWidget.description.fontSize = 32;
            textOnlyWidget.comment.rectTransform.anchoredPosition = new Vector2(136.0f ,-90.0f);
            textOnlyWidget.comment.rectTransform.sizeDelta = new Vector2(1133.0f ,180.0f);
            textOnlyWidget.comment.fontSize = 28;
            textOnlyWidget.comment.alignment = TextAnchor.UpperLeft;

        }

        /// <summary>
        /// Supplies the default yes label button_label_0001 with a Normal button and the no label
        /// button_label_0005 with a Sub button. onNo defaults to null, and the header close also
        /// leads to onNo.
        /// </summary>
        public void SetMessageYesNoMode(string title, string text, string subText, Action onYes, Action onNo = null)
        {
            SetMessageYesNoMode(title, text, subText,
                Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                onYes,
                Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0005"),
                CommonButtonWidget.CommonButtonType.Sub,
                onNo);
        }
        /// <summary>
        /// Yes runs onYes, while the no button and the header close both run onNo, so closing the
        /// window counts as a no. Each path first makes the shared close button interactable again.
        /// </summary>
        public void SetMessageYesNoMode(string title, string text, string subText,
                                        string yesBtnLabel, CommonButtonWidget.CommonButtonType yesBtnType, Action onYes,
                                        string noBtnLabel, CommonButtonWidget.CommonButtonType noBtnType, Action onNo)
        {
            Open(ModalWindowSType.TextOnly, () =>
                {
                    headerWidget.title.text = title;
                    textOnlyWidget.InitializeYesNoMode(text, subText,
                        yesBtnLabel, yesBtnType,
                        () => {
                            headerWidget.close.button.interactable = true;
                            Close(onYes);
                    return;
                        },
                        noBtnLabel, noBtnType,
                        () => {
                            headerWidget.close.button.interactable = true;
                            Close(onNo);
                    return;
                        });
                    headerWidget.close.button.onUpAction = () =>
                    {
                        headerWidget.close.button.interactable = true;
                        Close(onNo);
                    return;
                    };
                }
            );
        }

        public void SetLotGachaConfirmMode(GachaData gachaData, Player player, Action onDecide, Action onCancel, Action goShop)
        {
            // The title is the gacha's localized name and is set before Open.
            headerWidget.title.text = MasterText.Localize(gachaData.masterGacha.name);
            Open(ModalWindowSType.HcUsecConfirm, () =>
            {
                // The comparison is strict, so with 300 required and 300 held the normal confirm
                // is shown, and with 299 held the shortage view is shown. The test reads the
                // player from GameDataManager.Instance, while the amounts displayed come from the
                // player argument.
                if (gachaData.requiredHc > GameDataManager.Instance.player.hc.amount)
                {
                    string message = string.Format(MasterText.Localize("ui_gacha_confirm_hc_shortage"), MasterText.Localize("hc_name"));
                    message = UIUtility.AddColorTag(message, UIUtility.NegativeColor);

                    hcUseConfirmWidget.beforeHcLabel.text = MasterText.Localize("ui_text_required");
                    hcUseConfirmWidget.afterHcLabel.text = MasterText.Localize("ui_text_possession");

                    // In the shortage view the first action closes and runs goShop, and the second
                    // closes and runs onCancel.
                    hcUseConfirmWidget.InitHcShortageMode((int)player.hc.amount, gachaData.requiredHc, message,
                        () =>
                        {
                            Close(goShop);
                        },
                        () =>
                        {
                            Close(onCancel);
                        });
                }
                else
                {
                    string message;
                    // The count passed to the message is 11 when the spec type is MultipleGacha
                    // and 1 for any other spec type.
                    message = string.Format(MasterText.Localize("ui_gacha_confirm"), MasterText.Localize(gachaData.masterGacha.name), (gachaData.masterGachaSpec.type == Jalsato.Service.Noraneco.Master.GachaSpec.GachaSpecType.MultipleGacha) ? 11 : 1);
                    hcUseConfirmWidget.beforeHcLabel.text = MasterText.Localize("ui_text_required");
                    hcUseConfirmWidget.afterHcLabel.text = MasterText.Localize("ui_text_possession");
                    hcUseConfirmWidget.Init((int)player.hc.amount, gachaData.requiredHc, message,
                        () =>
                        {
                            Close(onDecide);
                        },
                        () =>
                        {
                            Close(onCancel);
                        });
                }
                // The header close is wired after either branch and always runs onCancel.
                headerWidget.close.button.onUpAction = () =>
                {
                    Close(onCancel);
                };
            });

        }

        public void SetBuyGuildItemConfirmMode(string name, int costGc, Action onDecide, Action onCancel)
        {
            // The description takes the GC name, the cost and the item name as format arguments 0,
            // 1 and 2, and is built once before Open. The held GC is read inside the callback.
            var description = string.Format(MasterText.Localize("item_shop_desc_0003"), MasterText.Localize("gc_name"), costGc ,name);
            headerWidget.title.text = MasterText.Localize("modal_title_item_buy");
            Open(ModalWindowSType.HcUsecConfirm, () =>
            {
                var totalGc = GameDataManager.Instance.player.gc.amount;
                hcUseConfirmWidget.beforeHcLabel.text = MasterText.Localize("ui_text_required");
                hcUseConfirmWidget.afterHcLabel.text = MasterText.Localize("ui_text_possession");
                // The GC variant uses InitForGc instead of Init. The held amount is cast to int
                // for it, and the two buttons lead to onDecide and onCancel.
                hcUseConfirmWidget.InitForGc((int)totalGc, costGc, description,
                    () =>
                    {
                        Close(onDecide);
                    },
                    () =>
                    {
                        Close(onCancel);
                    });
                headerWidget.close.button.onUpAction = () =>
                {
                    Close(onCancel);
                };
            });
        }

        public void SetBuyItemConfirmMode(Jalsato.Service.Noraneco.Master.Item.Element masterItem, Action onDecide, Action onCancel)
        {
            // The HC price comes from the BoostItem master entry with the same id as the item. The
            // message reuses the guild purchase format key, with the HC name in place of the GC
            // name.
            var masterBoostItem = Jalsato.Service.Noraneco.Master.BoostItem.Get(masterItem.id);
            var description = string.Format(MasterText.Localize("item_shop_desc_0003"), MasterText.Localize("hc_name"), masterBoostItem.buyHc, MasterText.Localize(masterItem.name));
            headerWidget.title.text = MasterText.Localize("modal_title_item_buy");
            Open(ModalWindowSType.HcUsecConfirm, () =>
            {
                var totalHc = GameDataManager.Instance.player.hc.amount;
                hcUseConfirmWidget.beforeHcLabel.text = MasterText.Localize("ui_text_required");
                hcUseConfirmWidget.afterHcLabel.text = MasterText.Localize("ui_text_possession");
                hcUseConfirmWidget.Init((int)totalHc, masterBoostItem.buyHc, description,
                    () =>
                    {
                        Close(onDecide);
                    },
                    () =>
                    {
                        Close(onCancel);
                    });
                headerWidget.close.button.onUpAction = () =>
                {
                    Close(onCancel);
                };
            });
        }

        /// <summary>
        /// The modal is informational only: both widget buttons and the header close call Close
        /// with no callback, so the caller is not notified. The labels use the usage-history keys
        /// instead of the required and possession labels that the other HcUsecConfirm modes set.
        /// </summary>
        public void SetHcUsageDetailMode(string reason, int purchaseNum, int presentNum)
        {
            headerWidget.title.text = MasterText.Localize("modal_title_hc_history_detail");
            Open(ModalWindowSType.HcUsecConfirm, () =>
            {
                hcUseConfirmWidget.beforeHcLabel.text = MasterText.Localize("hc_usage_desc_0003");
                hcUseConfirmWidget.afterHcLabel.text = MasterText.Localize("hc_usage_desc_0004");
                hcUseConfirmWidget.InitHcUsageMode(purchaseNum, presentNum, reason,
                    () =>
                    {
                        Close();
                    },
                    () =>
                    {
                        Close();
                    });
                headerWidget.close.button.onUpAction = () =>
                {
                    Close();
                };
            });
        }

        public void SetPurchaseGemsMode(string productName, int chargeNum, int freeNum, double price, Action onOk, Action onNo)
        {
            headerWidget.title.text = MasterText.Localize("modal_title_gem_purchase_confirm");

            // The format "#,0" adds group separators and drops decimal places, so 1500 is shown as
            // 1,500 when the current culture uses a comma separator. The product line is built
            // first and then nested into the second message along with the price.
            string productNameWithQuantity = string.Format(
                MasterText.Localize("gem_purchase_description_0005"),
                productName,
                chargeNum.ToString("#,0"),
                freeNum.ToString("#,0"));

            // OK runs onOk, while the widget's cancel action and the header close both run onNo.
            Open(ModalWindowSType.PurchaseConfirm, () =>
                {
                    purchaseConfirmWidget.Init(
                        string.Format(MasterText.Localize("gem_purchase_description_0004"), productNameWithQuantity,  price.ToString("#,0")),
                        () =>
                        {
                            Close(onOk);
                            return;
                        },
                        () =>
                        {
                            Close(onNo);
                            return;
                        }
                    );

                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onNo);
                        return;
                    };
                }
            );
        }

        /// <summary>
        /// Follows the same flow as SetPurchaseGemsMode, but the product name goes into the message
        /// without the paid and free counts, and the widget is set up with InitForGemsBox.
        /// </summary>
        public void SetPurchaseGemsBoxMode(string productName, double price, Action onOk, Action onNo)
        {
            headerWidget.title.text = MasterText.Localize("modal_title_gem_purchase_confirm");

            Open(ModalWindowSType.PurchaseConfirm, () =>
                {
                    purchaseConfirmWidget.InitForGemsBox(
                        string.Format(MasterText.Localize("gem_purchase_description_0004"), productName,  price.ToString("#,0")),
                        () =>
                        {
                            Close(onOk);
                            return;
                        },
                        () =>
                        {
                            Close(onNo);
                            return;
                        }
                    );

                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onNo);
                        return;
                    };
                }
            );
        }

        public void SetCharaDeckListSortMode(Action<int, int> onSort)
        {
            // Loads the saved sort type and order for this list. When nothing has been stored, the
            // list's default constants are used instead.
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_DECK_LIST, UISortMenuUtility.SORT_TYPE_DEFAULT_CHARA_DECK_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_DECK_LIST, UISortMenuUtility.SORT_ORDER_DEFAULT_CHARA_DECK_LIST);

            // Keys and labels are parallel arrays: label i names key i, so reordering one without
            // the other mislabels the menu. The deck list and the upgrade list offer the same ten
            // character keys but save their choices separately.
            var sortKeyList = new int[]
            { 
                (int)CharaSortType.GetOrder,
                (int)CharaSortType.Lv,
                (int)CharaSortType.Aw,
                (int)CharaSortType.Attack,
                (int)CharaSortType.Defense,
                (int)CharaSortType.HP,
                (int)CharaSortType.Attribute,
                (int)CharaSortType.Race,
                (int)CharaSortType.Rarity,
                (int)CharaSortType.SkillGroup,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetCharaSortTypeName((CharaSortType)sortKeyList[i]));
            }

            // The onClose action saves the sortType and sortOrder the sort widget holds at close
            // time, whether the modal is closed by the header or by the widget. The next opening
            // of this list then starts from that choice.
            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_DECK_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_DECK_LIST, sortWidget.sortOrder);
                }
            );
        }

        /// <summary>
        /// Same keys and flow as the deck list, but the choice is read from and saved to the
        /// CHARA_UPGRADE_LIST prefs keys.
        /// </summary>
        public void SetChangeUpgradeListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_UPGRADE_LIST, UISortMenuUtility.SORT_TYPE_DEFAULT_CHARA_UPGRADE_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_UPGRADE_LIST, UISortMenuUtility.SORT_ORDER_DEFAULT_CHARA_UPGRADE_LIST);
            var sortKeyList = new int[]
            { 
                (int)CharaSortType.GetOrder,
                (int)CharaSortType.Lv,
                (int)CharaSortType.Aw,
                (int)CharaSortType.Attack,
                (int)CharaSortType.Defense,
                (int)CharaSortType.HP,
                (int)CharaSortType.Attribute,
                (int)CharaSortType.Race,
                (int)CharaSortType.Rarity,
                (int)CharaSortType.SkillGroup,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetCharaSortTypeName((CharaSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_UPGRADE_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_UPGRADE_LIST, sortWidget.sortOrder);
                }
            );
        }

        /// <summary>
        /// Weapon lists use WeaponSortType and its own label lookup. This list offers five keys,
        /// with acquisition order first.
        /// </summary>
        public void SetChangeEquipmentSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHANGE_EQUIPMENT_LIST,  UISortMenuUtility.SORT_TYPE_DEFAULT_CHANGE_EQUIPMENT_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHANGE_EQUIPMENT_LIST, UISortMenuUtility.SORT_ORDER_DEFAULT_CHANGE_EQUIPMENT_LIST);
            var sortKeyList = new int[] 
            { 
                (int)WeaponSortType.GetOrder,
                (int)WeaponSortType.Level,
                (int)WeaponSortType.Rarity,
                (int)WeaponSortType.Type,
                (int)WeaponSortType.Color,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetWeaponSortTypeName((WeaponSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHANGE_EQUIPMENT_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHANGE_EQUIPMENT_LIST, sortWidget.sortOrder);
                }
            );
        }

        /// <summary>
        /// Same five weapon keys as the equipment list, saved under the WEAPON_UPGRADE_LIST prefs
        /// keys.
        /// </summary>
        public void SetWeaponUpgradeListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_LIST,  UISortMenuUtility.SORT_TYPE_DEFAULT_WEAPON_UPGRADE_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_LIST,  UISortMenuUtility.SORT_ORDER_DEFAULT_WEAPON_UPGRADE_LISTT);
            var sortKeyList = new int[] 
            { 
                (int)WeaponSortType.GetOrder,
                (int)WeaponSortType.Level,
                (int)WeaponSortType.Rarity,
                (int)WeaponSortType.Type,
                (int)WeaponSortType.Color,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetWeaponSortTypeName((WeaponSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_LIST, sortWidget.sortOrder);
                }
            );
        }

        /// <summary>
        /// Same five weapon keys again, saved under the WEAPON_EVOLVE_LIST prefs keys.
        /// </summary>
        public void SetWeaponEvolveListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_EVOLVE_LIST,  UISortMenuUtility.SORT_TYPE_DEFAULT_WEAPON_EVOLVE_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_EVOLVE_LIST,  UISortMenuUtility.SORT_ORDER_DEFAULT_WEAPON_EVOLVE_LISTT);
            var sortKeyList = new int[] 
            { 
                (int)WeaponSortType.GetOrder,
                (int)WeaponSortType.Level,
                (int)WeaponSortType.Rarity,
                (int)WeaponSortType.Type,
                (int)WeaponSortType.Color,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetWeaponSortTypeName((WeaponSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_EVOLVE_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_EVOLVE_LIST, sortWidget.sortOrder);
                }
            );
        }

        public void SetWeaponUpgradeMaterialListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_MATERIAL_LIST,  UISortMenuUtility.SORT_TYPE_DEFAULT_WEAPON_UPGRADE_MATERIAL_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_MATERIAL_LIST, UISortMenuUtility.SORT_ORDER_DEFAULT_WEAPON_UPGRADE_MATERIAL_LIST);
            // The material list adds Category and Attack to the common weapon keys, seven entries
            // in all.
            var sortKeyList = new int[] 
            { 
                (int)WeaponSortType.GetOrder,
                (int)WeaponSortType.Category,
                (int)WeaponSortType.Attack,
                (int)WeaponSortType.Level,
                (int)WeaponSortType.Rarity,
                (int)WeaponSortType.Type,
                (int)WeaponSortType.Color,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetWeaponSortTypeName((WeaponSortType)sortKeyList[i]));
            }
            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                        UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_UPGRADE_MATERIAL_LIST, sortWidget.sortType);
                        UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_UPGRADE_MATERIAL_LIST, sortWidget.sortOrder);
                }
            );
        }

        public void SetWeaponSaleListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_SALE_LIST,  UISortMenuUtility.SORT_TYPE_DEFAULT_WEAPON_SALE_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_SALE_LIST,  UISortMenuUtility.SORT_ORDER_DEFAULT_WEAPON_SALE_LIST);
            // The sale list adds Attack but not Category, for six entries.
            var sortKeyList = new int[] 
            { 
                (int)WeaponSortType.GetOrder,
                (int)WeaponSortType.Attack,
                (int)WeaponSortType.Level,
                (int)WeaponSortType.Rarity,
                (int)WeaponSortType.Type,
                (int)WeaponSortType.Color,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetWeaponSortTypeName((WeaponSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_WEAPON_SALE_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_WEAPON_SALE_LIST, sortWidget.sortOrder);
                }
            );
        }

        public void SetExpeditionTeamListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_EXPEDITION_TEAM_LIST, UISortMenuUtility.SORT_TYPE_DEFAULT_EXPEDITION_TEAM_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_EXPEDITION_TEAM_LIST, UISortMenuUtility.SORT_ORDER_DEFAULT_EXPEDITION_TEAM_LIST);
            // The expedition team list uses the character keys without Attack, nine entries in
            // all.
            var sortKeyList = new int[] 
            { 
                (int)CharaSortType.GetOrder,
                (int)CharaSortType.Lv,
                (int)CharaSortType.Aw,
                (int)CharaSortType.Defense,
                (int)CharaSortType.HP,
                (int)CharaSortType.Attribute,
                (int)CharaSortType.Race,
                (int)CharaSortType.Rarity,
                (int)CharaSortType.SkillGroup,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetCharaSortTypeName((CharaSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_EXPEDITION_TEAM_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_EXPEDITION_TEAM_LIST, sortWidget.sortOrder);
                }
            );
        }

        public void SetExpeditionDeckListSortMode(Action<int, int> onSort)
        {
            var sortType = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_EXPEDITION_DECK_LIST, UISortMenuUtility.SORT_TYPE_DEFAULT_EXPEDITION_DECK_LIST);
            var sortOrder = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_EXPEDITION_DECK_LIST, UISortMenuUtility.SORT_ORDER_DEFAULT_EXPEDITION_DECK_LIST);
            // Same nine keys as the expedition team list, with its own prefs keys.
            var sortKeyList = new int[] 
            { 
                (int)CharaSortType.GetOrder,
                (int)CharaSortType.Lv,
                (int)CharaSortType.Aw,
                (int)CharaSortType.Defense,
                (int)CharaSortType.HP,
                (int)CharaSortType.Attribute,
                (int)CharaSortType.Race,
                (int)CharaSortType.Rarity,
                (int)CharaSortType.SkillGroup,
            };

            var sortLabelList = new List<string>();
            for (int i = 0; i < sortKeyList.Length; i++) 
            {
                sortLabelList.Add(UISortMenuUtility.GetCharaSortTypeName((CharaSortType)sortKeyList[i]));
            }

            SetSortMode(sortType, sortOrder, sortKeyList, sortLabelList.ToArray(), onSort,
                () => {
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_TYPE_EXPEDITION_DECK_LIST, sortWidget.sortType);
                    UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_SORT_ORDER_EXPEDITION_DECK_LIST, sortWidget.sortOrder);
                }
            );
        }


        /// <summary>
        /// The title is a fixed literal, not a MasterText key, and is written before Open. onSort
        /// goes straight to the widget. The header close and the widget's own close action both run
        /// onClose, which is where each list's wrapper saves its prefs.
        /// </summary>
        public void SetSortMode(int sortType, int sortOrder, int[] sortKeys, string[] sortLabels, Action<int, int> onSort, Action onClose)
        {
            headerWidget.title.text = "並び替え";
            Open(ModalWindowSType.SortManu, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                        return;
                    };
                    sortWidget.Init(sortType, sortOrder, sortKeys, sortLabels, onSort, () => 
                    { 
                        Close(onClose);
                        return;
                    });
                }
            );
        }
        public void SetMissionRewardMode(string title, Jalsato.Service.Noraneco.GameData.Mission mission, Action onDecide)
        {
            // The master mission is looked up from mission.masterMissionId before Open. The header
            // always shows modal_title_mission_completed, and the icon and reward name are built
            // from that master entry.
            var master = Jalsato.Service.Noraneco.Master.Mission.Get(mission.masterMissionId);
            Open(ModalWindowSType.IconAndText, () =>
                {
                    headerWidget.title.text = MasterText.Localize("modal_title_mission_completed");

                    UIUtility.SetupMissionCommonIcon(iconAndTextWidget.commonIcon, master);
                    iconAndTextWidget.itemNameAndNum.text = UIUtility.GetMissionRewardName(master);

                    // The mission's localized title is used as a format pattern with
                    // master.requirement as argument 0. The result is then nested into
                    // mission_desc_0007, so a requirement of 10 appears in the final text.
                    var masterText = string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize(master.title), master.requirement);
                    iconAndTextWidget.InitializeOKMode(string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("mission_desc_0007"), masterText),
                        MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
                        () =>
                        {
                            // The OK button and the header close both end in onDecide.
                            Close(onDecide);
                    return;
                        });

                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onDecide);
                    return;
                    };
                }
            );
        }

        public void SetItemPresentMode(string title, Player.Present present, Action onDecide, Action onClose, Action onOpen)
        {
            // present.message is shown as given, not passed through MasterText. OK runs onDecide,
            // the header close runs onClose, and onOpen, if not null, runs last.
            Open(ModalWindowSType.IconAndText, () =>
                {
                    headerWidget.title.text = title;

                    UIUtility.SetupPresentCommonIcon(iconAndTextWidget.commonIcon, present);
                    iconAndTextWidget.itemNameAndNum.text = UIUtility.GetPresentNameAndNum(present);

                    iconAndTextWidget.InitializeOKMode(present.message, MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
                        () =>
                        {
                            Close(onDecide);
                    return;
                        });

                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                    return;
                    };

                    if (onOpen != null) onOpen();
                }
            );
        }

        public void SetItemLoginMode(string title, Jalsato.Service.Noraneco.GameData.LoginBonus.LoginBonusData data, Action onDecide, Action onClose, Action onOpen)
        {
            // data.description is used as a format pattern with data.master.requirement as
            // argument 0. As with the present mode, OK runs onDecide, the header close runs
            // onClose, and onOpen runs last.
            Open(ModalWindowSType.IconAndText, () =>
                {
                    headerWidget.title.text = title;

                    UIUtility.SetupLoginBonusCommonIcon(iconAndTextWidget.commonIcon, data.master);
                    iconAndTextWidget.itemNameAndNum.text = UIUtility.GetNameLoginBonus(data.master);

                    iconAndTextWidget.InitializeOKMode(string.Format(data.description, data.master.requirement), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
                        () =>
                        {
                            Close(onDecide);
                    return;
                        });

                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                    return;
                    };

                    if (onOpen != null) onOpen();
                }
            );
        }

        public void SetItemMode(string title, Jalsato.Service.Noraneco.Master.Item.Element masterItem, int quantity, bool consumable, Action onDecide)
        {
            Open(ModalWindowSType.IconAndText, () =>
                {
                    headerWidget.title.text = title;

                    iconAndTextWidget.commonIcon.InitializeItemMode(masterItem.id);
                    iconAndTextWidget.itemNameAndNum.text = UIUtility.NewLine(MasterText.Localize(masterItem.name), string.Format("x{0}",quantity));

                    // A consumable item gets a use button, item_list_desc_0006, that runs
                    // onDecide, plus a second button that only closes. A non-consumable item gets
                    // that second label alone. So onDecide runs only when a consumable item's use
                    // button is pressed, and every other path, header close included, closes with
                    // no callback.
                    if (consumable)
                    {
                        iconAndTextWidget.InitializeYesNoMode(MasterText.Localize(masterItem.description), string.Empty,
                            MasterText.Localize("item_list_desc_0006"), CommonButtonWidget.CommonButtonType.Confirmation,
                            () =>
                            {
                                Close(onDecide);
                                return;
                            },
                            MasterText.Localize("item_list_desc_0005"), CommonButtonWidget.CommonButtonType.Sub,
                            () =>
                            {
                                Close();
                                return;
                            });
                    }
                    else
                    {
                        iconAndTextWidget.InitializeOKMode(
                            MasterText.Localize(masterItem.description), MasterText.Localize("item_list_desc_0005"),
                            CommonButtonWidget.CommonButtonType.Normal, () =>
                            {
                                Close();
                                return;
                            });
                    }

                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    return;
                    };
                }
            );
        }

        public void SetDataDownloadMode(string title, string attention, string description, string fileSize, Action onOk, Action onNo = null)
        {
            Open(ModalWindowSType.DataDownload, () =>
                {
                    headerWidget.title.text = title;

                    // With no onNo the modal cannot be cancelled. The header close is set to a
                    // quit confirmation and the button is then hidden. OnBack still fires
                    // onUpAction whatever the button's active state, so the back key reaches the
                    // confirmation.
                    if (onNo == null)
                    {
                        headerWidget.close.button.onUpAction = () =>
                        {
                            // ×ボタンを押したときの処理
                            Popup.ShowMessage(MasterText.Localize("sys_confirm_quit_title"),
                                MasterText.Localize("sys_confirm_quit"),
                                () =>
                                {
                                    // Yes quits the application; Application.Quit has no effect in
                                    // the Unity editor. No returns without closing anything, so
                                    // the download modal stays open.
                                    Application.Quit();
                                    return;
                                },
                                () =>
                                {
                                    return;
                                },  // No
                                Popup.PopupButtonType.None);
                        };
                        headerWidget.close.button.gameObject.SetActive(false);
                    }
                    else
                    {
                        headerWidget.close.button.onUpAction = () =>
                        {
                            Close(onNo);
                            return;
                        };
                    }

                    // onOk is handed to the widget as is, not wrapped in Close, so this controller
                    // does not close the modal on OK. The cancel action is wrapped in Close, and
                    // it is null when onNo is null.
                    dataDownloadWidget.Init(attention, description, fileSize, MasterText.Localize("option_download_caution"), onOk, onNo == null ? null : (Action)(() =>
                        {
                            Close(onNo);
                    return;
                        }));
                }
            );
        }

        public void SetPlayerNameMode(string name, Action onClose = null)
        {
            // The header close object is hidden before Open, so the only visible way out is the
            // widget's completion. That goes through ClosePlayerNameSetting, which shows the close
            // object again.
            headerWidget.close.gameObject.SetActive(false);
            headerWidget.title.text = MasterText.Localize("modal_title_input_name");
            Open(ModalWindowSType.PlayerNameInput, () =>
                {
                    // The hidden close still holds a quit confirmation, which the back key can
                    // fire through OnBack.
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Popup.ShowMessage(MasterText.Localize("sys_confirm_quit_title"),
                            MasterText.Localize("sys_confirm_quit"),
                            () =>
                            {
                                Application.Quit();
                                return;
                            },
                            () =>
                            {
                                return;
                            },  // No
                            Popup.PopupButtonType.None);
                    };

                    // Completion passes through ClosePlayerNameSetting, so the close object and
                    // its interactable flag are both restored before onClose runs.
                    playerNameInputWidget.Init(name, () =>
                        {
                            ClosePlayerNameSetting(onClose);
                    return;
                        });
                }
            );
        }

        public void ChangePlayerNameMode(string name, Action onClose = null)
        {
            // The close object is shown here because SetPlayerNameMode may have left it hidden.
            // Completion and the header close both go through ClosePlayerNameSetting, so onClose
            // runs either way.
            headerWidget.close.gameObject.SetActive(true);
            headerWidget.title.text = MasterText.Localize("modal_title_change_name");
            Open(ModalWindowSType.PlayerNameInput, () =>
                {
                    playerNameInputWidget.Init(name, () =>
                        {
                            ClosePlayerNameSetting(onClose);
                    return;
                        });

                    headerWidget.close.button.onUpAction = () =>
                    {
                        ClosePlayerNameSetting(onClose);
                    return;
                    };
                }
            );
        }

        /// <summary>
        /// Also used for the comment modal. It shows the shared close button again and gives its
        /// interactability back before closing.
        /// </summary>
        void ClosePlayerNameSetting(Action onClose)
        {
            headerWidget.close.gameObject.SetActive(true);
            headerWidget.close.button.interactable = true;
            Close(onClose);
        }
        
        public void SetPlayerCommentMode(string comment, Action onClose = null)
        {
            // Only interactability is restored here. The close GameObject hidden by
            // SetPlayerNameMode is shown again when that name input closes.
            headerWidget.close.button.interactable = true;
            headerWidget.title.text = MasterText.Localize("modal_title_change_comment");
            Open(ModalWindowSType.PlayerCommentInput, () =>
                {
                    // Completion and the header close both use ClosePlayerNameSetting, the same
                    // helper the name modes use, so onClose runs whichever way the modal ends.
                    playerCommentInputWidet.Init(comment, () =>
                        {
                            ClosePlayerNameSetting(onClose);
                    return;
                        });

                    headerWidget.close.button.onUpAction = () =>
                    {
                        ClosePlayerNameSetting(onClose);
                    return;
                    };
                }
            );
        }

        public void SetCharaStatusDetailMode(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int level, int masterWeaponId, int weaponLevel)
        {
            // Display only: the widget gets the master object, character level, weapon id and
            // weapon level, and the header close simply closes with no callback.
            Open(ModalWindowSType.CharaStatusDetail, () =>
                {
                    charaStatusDetailWidget.Init(masterObject, level, masterWeaponId, weaponLevel);
                    headerWidget.title.text = MasterText.Localize("ui_chara_status_detail_title");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                }
            );
        }

        public void SetSupportMode(Action onInheriting)
        {
            // onInheriting is passed to the widget unchanged, not wrapped in Close. The header
            // close only closes.
            Open(ModalWindowSType.Support, () =>
                {
                    headerWidget.title.text = MasterText.Localize("modal_title_support");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                    supportWidget.Init(onInheriting);
                }
            );
        }

        public void SetQuestRewardsMode(string questName, int masterStoryRewardSetId, Action onDecide)
        {
            Open(ModalWindowSType.FirstClearBonus, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onDecide);
                    return;
                    };

                    headerWidget.title.text = MasterText.Localize("modal_s_title_quest_rewards");

                    // The widget is turned on explicitly before Init, and its entry animation
                    // starts only after the OK button's action is wired. OK and the header close
                    // both run onDecide.
                    firstClearWidget.gameObject.SetActive(true);
                    firstClearWidget.Init(questName, masterStoryRewardSetId);
                    firstClearWidget.centerButtonNormal.button.onUpAction = () =>
                    {
                        Close(onDecide);
                    return;
                    };
                    firstClearWidget.OnEntryAnimation();
                }
            );
        }

        public void SetBirthdayInputMode(bool inPurchase, Action<int, int, int> onDecide, Action onClose)
        {
            Open(ModalWindowSType.BirthdayInput, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                    return;
                    };

                    headerWidget.title.text = MasterText.Localize("modal_s_title_birthday_input_mode");

                    // When inPurchase is true the description is left as the widget already has
                    // it. Otherwise it is set from modal_s_desc_birthday_input_mode.
                    if (!inPurchase)
                    {
                        birthdayInputWidget.description.text = MasterText.Localize("modal_s_desc_birthday_input_mode");
                    }

                    birthdayInputWidget.Init((year, month, day) =>
                        {
                            // The entered year, month and day are captured in a new lambda, so
                            // onDecide receives the values chosen at that moment when Close runs
                            // the callback.
                            Close(() => onDecide(year, month, day));
                        },
                        () =>
                        {
                            Close(onClose);
                        });
                }
            );
        }

        public void SetBirthdayConfirmMode(int year, int month, int day, Action<bool, string> onOk, Action onNo)
        {
            Open(ModalWindowSType.BirthdayConfirm, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onNo);
                    return;
                    };

                    headerWidget.title.text = MasterText.Localize("modal_title_confirm_age");
                    // The widget's minor flag and date string are captured and forwarded to onOk
                    // after Close. The no button and the header close run onNo.
                    birthdayConfirmWidget.Init(year, month, day,
                        (minor, date) =>
                        {
                            Close(() => onOk(minor, date));
                        },
                        () =>
                        {
                            Close(onNo);
                        });
                }
            );
        }

        public void SetMinorAlertMode(Action onOk)
        {
            // There is only one outcome: the widget's button and the header close both run onOk,
            // so dismissing the alert counts as acknowledging it.
            Open(ModalWindowSType.MinorAlert, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onOk);
                    return;
                    };

                    headerWidget.title.text = MasterText.Localize("modal_title_attention");
                    minorAlertWidget.Init(() =>
                        {
                            Close(onOk);
                        }
                    );
                }
            );
        }

        public void SetUpperLimitAlertAdultMode(Action onOk, Action onNo)
        {
            // OK runs onOk, while the widget's no action and the header close both run onNo.
            Open(ModalWindowSType.UpperLimitAlertAdult, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onNo);
                    return;
                    };

                    headerWidget.title.text = MasterText.Localize("modal_title_money_alert");
                    upperLimitAlertAdultWidget.Init(() =>
                        {
                            Close(onOk);
                        },
                        () =>
                        {
                            Close(onNo);
                        }
                    );
                }
            );
        }

        public void SetGuildMasterMenuMode(Action openGuildSettings, Action openMemberEdit, Action openApproval, Action openLeave)
        {
            Open(ModalWindowSType.GuildMasterMenu, () =>
                {
                    // The guild-ownership flag is read from GameDataManager.Instance.player when
                    // the callback runs and passed to Init. Each of the four actions closes the
                    // modal and then runs its caller callback, and the header close only closes.
                    guildMasterMenuWidget.Init(
                        GameDataManager.Instance.player.IsOwnerOfGuild(), 
                        () =>
                        {
                            Close(openGuildSettings); 
                        }, 
                        () =>
                        {
                            Close(openMemberEdit); 
                        },
                        () =>
                        {
                            Close(openApproval); 
                        },
                        () => 
                        {
                            Close(openLeave);
                        });
                    headerWidget.title.text = MasterText.Localize("guild_modal_title_0034");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                }
            );
        }

        public void SetLimitBreakSelectMode(ICharacter chara, Player.CharacterParameter parameter, Action<int> onSelect)
        {
            // The header close only closes. Picking an item captures masterItemId and passes it to
            // onSelect after Close.
            Open(ModalWindowSType.LimitBreakSelect, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };

                    headerWidget.title.text = MasterText.Localize("modal_m_title_chara_limit_break");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                    limitBreakSelectWidget.Init(chara, parameter,
                        (masterItemId) =>
                        {
                            Close(() => onSelect(masterItemId));
                        });
                });

        }


        public void SetLimitBreakConfirmMode(ICharacter chara, Player.CharacterParameter parameter, int masterItemId, Action onDecide)
        {
            // The widget's buttons are wired after Init, so these actions are the ones left in
            // place. OK runs onDecide, while cancel and the header close only close.
            Open(ModalWindowSType.LimitBreakConfirm, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };

                    headerWidget.title.text = MasterText.Localize("modal_m_title_chara_limit_break");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                    limitBreakConfirmWidget.Init(chara, parameter, masterItemId);
                    limitBreakConfirmWidget.ok.button.onUpAction = () =>
                    {
                        Close(onDecide);
                    };
                    limitBreakConfirmWidget.cancel.button.onUpAction = () =>
                    {
                        Close();
                    };
                });

        }


        public void SetMaterialNotEnoughMode(ICharacter character, Player.CharacterParameter parameter, int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
        {
            // Display only: the five levels go straight to the widget, and OK and the header close
            // only close, with no callback.
            Open(ModalWindowSType.MaterialNotEnough, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };

                    headerWidget.title.text = MasterText.Localize("modal_s_title_material_not_enougth");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close();
                    };
                    materialNotEnoughWidget.Init(character, parameter, attackLevel, defenseLevel, hpLevel, spChargeLevel, criticalLevel);

                    materialNotEnoughWidget.ok.button.onUpAction = () =>
                    {
                        Close();
                    };
                });
        }


        public void SetWeaponSaleResultMode(int price, Action onClose)
        {
            // OK, the header close and the back key, through OnBack, all run onClose. The price is
            // passed to the widget as is.
            Open(ModalWindowSType.WeaponSaleResult, () =>
                {
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                    };

                    headerWidget.title.text = MasterText.Localize("modal_s_title_weapon_sale_result");
                    headerWidget.close.button.onUpAction = () =>
                    {
                        Close(onClose);
                    };
                    weaponSaleResultWidget.Init(price);

                    weaponSaleResultWidget.ok.button.onUpAction = () =>
                    {
                        Close(onClose);
                    };
                });
        }

        #endregion

        #region インターフェース

        /// <summary>
        /// Base handling runs first, then the current header close action, if any, is fired, so the
        /// back key does what the close button of the open mode does. Neither the button's active
        /// state nor its interactable flag is checked, which is how modes with a hidden close
        /// button still respond to back.
        /// </summary>
        protected override void OnBack()
        {
            base.OnBack();

            if (headerWidget != null && headerWidget.close.button.onUpAction != null)
            {
                headerWidget.close.button.onUpAction();
            }
        }

        /// <summary>
        /// Yields one frame at a time while the frame reports a transition and ends at once if none
        /// is under way. Only windowBaseWidget is checked, not the header.
        /// </summary>
        protected override IEnumerator WaitAnimation()
        {
            while (windowBaseWidget.isDurationTraisition)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Base handling comes first, then the frame and then the header. OnExitAnimation below
        /// uses the same order.
        /// </summary>
        protected override void OnEntryAnimation()
        {
            base.OnEntryAnimation();
            windowBaseWidget.OnEntryAnimation();
            headerWidget.OnEntryAnimation();
        }

        /// <summary>
        /// Mirrors OnEntryAnimation: base first, then frame, then header. WaitAnimation tracks only
        /// the frame's part of this transition.
        /// </summary>
        protected override void OnExitAnimation()
        {
            base.OnExitAnimation();
            windowBaseWidget.OnExitAnimation();
            headerWidget.OnExitAnimation();
        }

        #endregion
    }
}
