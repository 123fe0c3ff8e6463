/*
 * Shows the completed missions, fetching them through the mission manager first if they are not
 * cached yet. A fetch shows a communication indicator. On an error it offers an OK popup that
 * retries the same fetch, so it keeps asking until a fetch succeeds. BuildList then fills the
 * list, or shows the no-history text when there is nothing to show.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ミッション達成履歴のメニュー
    /// </summary>
    public class MissionHistoryMenu : Jalsato.Service.Common.Widget
    {
        public CommonButtonWidget backButton;

        public UnityEngine.RectTransform listItem;
        public RectTransform container;
        public UIMissionHistoryList missionHistoryList;
        public UIMissionHistoryListNode missionHistoryListNode;

        public Jalsato.Service.Common.UIText noHistoryDescription;

        public void Init(Action onShowMission)
        {
            noHistoryDescription.gameObject.SetActive(false);
            listItem.gameObject.SetActive(false);
            // The back button runs the caller's action directly.
            backButton.button.onUpAction = onShowMission;

            if (Singleton<MissionManager>.Instance.alreadyGetCompletedMissionList)
            {
                this.BuildList();
            }
            else
            {
                GameSceneManager.Instance.PlayUnderCommunication(true);
                Singleton<MissionManager>.Instance.UpdateCompletedMissionList(OnFinishGetCompletedMissionList);
            }
        }

        void OnFinishGetCompletedMissionList(GameData.ErrorCode errorCode)
        {
            GameSceneManager.Instance.StopUnderCommunication();
            // Any nonzero code counts as a failure, and the retry passes this same method as its
            // callback.
            if (errorCode != 0)
            {
                ModalWindowSController popup = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                popup.SetMessageOKMode(string.Empty, string.Empty, Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, delegate
                {
                    // The popup is removed before the retry, so each failed attempt leaves only
                    // its own popup.
                    Jalsato.Service.Common.UIManager.instance.RemoveView(popup);
                    GameSceneManager.Instance.PlayUnderCommunication(true);
                    Singleton<MissionManager>.Instance.UpdateCompletedMissionList(OnFinishGetCompletedMissionList);
                }, null, null);
            }
            else
            {
                this.BuildList();
            }
        }

        void BuildList()
        {
            IList<GameData.Mission> infoList = Singleton<MissionManager>.Instance.GetCompletedMissionList();
            // For an empty list only the description is shown, and the list is not rebuilt.
            if (0 < infoList.Count)
            {
                this.noHistoryDescription.gameObject.SetActive(false);

                // listItem is active only while the nodes are created and is hidden again right
                // after.
                this.listItem.gameObject.SetActive(true);
                List<UIMissionHistoryListData> datas = new List<UIMissionHistoryListData>();
                foreach (GameData.Mission mission in infoList)
                {
                    datas.Add(new UIMissionHistoryListData(mission));
                }
                this.missionHistoryList.InitializeWithInstantiate(datas.ToArray(), this.missionHistoryListNode, MissionHistorySortType.TimeStamp, SortOrder.None, null, null, null, true);
                this.listItem.gameObject.SetActive(false);
            }
            else
            {
                this.noHistoryDescription.gameObject.SetActive(true);
            }
        }
    }
}
