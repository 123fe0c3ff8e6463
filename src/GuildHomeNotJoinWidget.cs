/*
 * Shows the guild home for a player who is not in a guild, choosing between a pending-request view
 * and a menu with guild recommendations. Init, or ShowMenu, stores the visit callback, and Init
 * also stores the join-request list; the button handlers read these later, so one of them must run
 * first. The create and search buttons open a large modal, while cancel asks for confirmation,
 * sends the cancel for the first stored request and reports the outcome in a small modal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class GuildHomeNotJoinWidget : Jalsato.Service.Common.Widget
    {
        public GuildNotJoinedMenuWidget menuWidget;
        public GuildRecommendWidget recommentListWidget;
        public GuildApprovalPendingWidget approvalPendingWidget;
        /// <summary>
        /// Visit callback given to the search popup and the list widgets; it stays null until Init
        /// or ShowMenu runs.
        /// </summary>
        private Action<GameData.Guild, GuildScene.VisitType> onVisit = null;
        /// <summary>
        /// Join requests from the last Init; only the first element is used, by the pending view
        /// and by ShowRequestCancel.
        /// </summary>
        IList<GameData.GuildJoinRequest> requestList;

        /// <summary>
        /// An empty list counts the same as null.
        /// </summary>
        bool ExistRequest(IList<GameData.GuildJoinRequest> list)
        {
            return list != null && 0 < list.Count;
        }

        /// <summary>
        /// Shows the menu and hides the recommend list and the pending-approval view.
        /// </summary>
        public void HideAll()
        {
            menuWidget.gameObject.SetActive(true);
            recommentListWidget.gameObject.SetActive(false);
            approvalPendingWidget.gameObject.SetActive(false);
        }

        /// <summary>
        /// The onFinish argument is not used; onVisit is stored for the search popup, as Init does.
        /// </summary>
        public void ShowMenu(Action onFinish, Action<GameData.Guild, GuildScene.VisitType> onVisit)
        {
            this.onVisit = onVisit;
            this.menuWidget.gameObject.SetActive(true);
            // The menu gets false for the request flag and no cancel action.
            menuWidget.Init(false,
                new Action(this.ShowCreateGuild),
                new Action(this.ShowSearchGuild),
                null
            );

            // The recommend list is only shown here, not reinitialized, so it keeps the contents
            // from the last Init.
            this.recommentListWidget.gameObject.SetActive(true);
        }

        public void Init(IList<GameData.Guild> recommendGuildList, Action<GameData.Guild, GuildScene.VisitType> onVisit,
    IList<GameData.GuildJoinRequest> list)
        {
            this.requestList = list;
            this.onVisit = onVisit;
            // A pending request takes precedence: the menu and recommendations are hidden, and
            // only the first request is shown, with a cancel action.
            if (ExistRequest(list))
            {
                this.menuWidget.gameObject.SetActive(false);
                this.recommentListWidget.gameObject.SetActive(false);
                this.approvalPendingWidget.gameObject.SetActive(true);
                this.approvalPendingWidget.Init(list[0], new Action(this.ShowRequestCancel), onVisit);
            }
            else
            {
                this.menuWidget.gameObject.SetActive(true);
                this.recommentListWidget.gameObject.SetActive(true);
                this.approvalPendingWidget.gameObject.SetActive(false);
                // In this branch ExistRequest(list) is false, so the menu and the recommend list
                // both receive false for the request flag.
                this.menuWidget.Init(ExistRequest(list), new Action(this.ShowCreateGuild),
                    new Action(this.ShowSearchGuild),
                    new Action(this.ShowRequestCancel)
                );

                recommentListWidget.Init(recommendGuildList, onVisit, ExistRequest(list));
            }
        }

        void ShowCreateGuild()
        {
            ModalWindowLController popup = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", null) as ModalWindowLController;
            popup.SetGuildCreateMode(UIGuildUtility.onChangeGuildInfo);
        }

        void ShowSearchGuild()
        {
            ModalWindowLController popup = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", null) as ModalWindowLController;
            // Uses the stored onVisit, so it depends on Init or ShowMenu having run.
            popup.SetGuildSearchMode(onVisit);
        }

        void ShowRequestCancel()
        {
            GameData.GuildJoinRequest request;
            // With no stored requests, request stays null and no popup appears.
            if (requestList != null && 0 < requestList.Count)
            {
                request = requestList[0];
            }
            else
            {
                request = null;
            }
            if (request != null)
            {
                ModalWindowSController popup = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                popup.SetMessageYesNoMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("guild_modal_title_0006"), Jalsato.Service.Noraneco.Master.MasterText.Localize("guild_desc_0008"), string.Empty, delegate ()
                {
                    // YES
                    GameSceneManager.Instance.PlayUnderCommunication(true);
                    GameDataManager.Instance.player.CancelRequestJoinGuild(request, delegate (GameData.ErrorCode error)
                    {
                        GameSceneManager.Instance.StopUnderCommunication();
                        // NotFound is handled like success, so a request already gone on the
                        // server is reported as cancelled, and OK calls
                        // UIGuildUtility.onChangeGuildInfo.
                        if (error == 0 || error == GameData.ErrorCode.NotFound)
                        {
                            ModalWindowSController popup2 = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                            popup2.SetMessageOKMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("guild_modal_title_0007"), Jalsato.Service.Noraneco.Master.MasterText.Localize("guild_desc_0009"), Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, UIGuildUtility.onChangeGuildInfo, null, null);
                        }
                        else
                        {
                            // Any other error shows a failure message whose OK has no callback.
                            ModalWindowSController popup3 = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                            popup3.SetMessageOKMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("guild_modal_title_0008"), Jalsato.Service.Noraneco.Master.MasterText.Localize("guild_desc_0010"), Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, null, null, null);
                        }
                        return;
                    });
                    return;
                }, null);
            }
        }
    }
}
