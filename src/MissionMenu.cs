/*
 * Shows missions by tab (normal, daily, weekly and event) and lets the player complete every
 * accomplished mission at once. Init wires up the tabs and callbacks, and Open selects the normal
 * tab; each tab tap marks the tab being left as read and then switches. Each build stores itself
 * in onReload, so after a complete-all the same tab is rebuilt. BuildMissionList collects the
 * accomplished mission ids while it fills the list, and OnCompleteAll sends those ids. When
 * anything succeeded, the result popup refreshes the present count and the mission list, then
 * calls onUpdate and onReload.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ミッションのメニュー
    /// </summary>
    public class MissionMenu : Jalsato.Service.Common.Widget
    {
        /// <summary>
        /// The selected tab: UpdateTab highlights it, and OnCompleteAll and the refresh use it to
        /// pick the list.
        /// </summary>
        GameData.Mission.Type currentTab;

        public CommonButtonWidget historyButotn;
        public UnityEngine.RectTransform listItem;
        public RectTransform container;

        public CommonButtonWidget completeAllButton;
        public Jalsato.Service.Common.UIText noMissionDescription;
        // タブ
        public UIMissionTab normalTab;
        public UIMissionTab dailyTab;
        public UIMissionTab weeklyTab;
        public UIMissionTab eventTab;

        // リスト
        public UIMissionList uiMissionList;
        public UIMissionListNode uiMissionListNode;

        /// <summary>
        /// Callbacks from Init and the current builder; every list row is given them so it can
        /// trigger the same reload and update.
        /// </summary>
        Action onClose;
        Action onReload;
        Action<int, int> onUpdate;

        //完了できる全てのミッションのリスト
        List<int> completeMissionIdList;
        /// <summary>
        /// Creates the id list that BuildMissionList clears as its first step, so Awake must run
        /// before any build.
        /// </summary>
        private void Awake()
        {
            completeMissionIdList = new List<int>();
        }

        public void Init(Action onShowHistory, Action<int, int> onUpdate, Action onClose)
        {
            // 達成可能なミッションがないと表示しない
            noMissionDescription.gameObject.SetActive(false);
            this.gameObject.SetActive(true);
            this.onClose = onClose;
            this.onUpdate = onUpdate;
            // Every badge starts at zero here; UpdateTab sets the real counts on Open and on each
            // build.
            this.normalTab.Init(0, new Action(this.OnTapNormalMissionTab));
            this.dailyTab.Init(0, new Action(this.OnTapDailyMissionTab));
            this.weeklyTab.Init(0, new Action(this.OnTapWeeklyMissionTab));
            this.eventTab.Init(0, new Action(this.OnTapEventMissionTab));
            this.normalTab.Switch(true);
            this.dailyTab.Switch(false);
            this.weeklyTab.Switch(false);
            this.eventTab.Switch(false);
            this.listItem.gameObject.SetActive(false);
            historyButotn.button.onUpAction = onShowHistory;
        }

        public void Open()
        {
            UpdateTab(Singleton<MissionManager>.Instance.currentMissionBadge);

            // 通常タブを開く
            onReload = BuildNormalMissionList;
            currentTab = GameData.Mission.Type.Normal;
            BuildMissionList();
        }

        public void Close()
        {
        }

        void OnTapNormalMissionTab()
        {
            // currentTab still holds the tab being left, so that tab is marked read, not the one
            // tapped.
            Singleton<MissionManager>.Instance.PutReadMark(currentTab);
            BuildNormalMissionList();
        }

        void BuildNormalMissionList()
        {
            onReload = BuildNormalMissionList;
            currentTab = GameData.Mission.Type.Normal;
            BuildMissionList();
        }

        void OnTapDailyMissionTab()
        {
            Singleton<MissionManager>.Instance.PutReadMark(currentTab);
            BuildDailyMissionList();
        }

        void BuildDailyMissionList()
        {
            onReload = BuildDailyMissionList;
            currentTab = GameData.Mission.Type.Daily;
            BuildMissionList();
        }

        void OnTapWeeklyMissionTab()
        {
            Singleton<MissionManager>.Instance.PutReadMark(currentTab);
            BuildWeeklyMissionList();
        }

        void BuildWeeklyMissionList()
        {
            onReload = BuildWeeklyMissionList;
            currentTab = GameData.Mission.Type.Weekly;
            BuildMissionList();
        }

        void OnTapEventMissionTab()
        {
            Singleton<MissionManager>.Instance.PutReadMark(currentTab);
            BuildEventMissionList();
        }

        void BuildEventMissionList()
        {
            onReload = BuildEventMissionList;
            currentTab = GameData.Mission.Type.Event;
            BuildMissionList();
        }

        void BuildMissionList()
        {
            completeMissionIdList.Clear();
            GameSceneManager.Instance.StopUnderCommunication();
            UpdateTab(Singleton<MissionManager>.Instance.currentMissionBadge);
            this.listItem.gameObject.SetActive(true);
            List<UIMissionListData> datas = new List<UIMissionListData>();
            IList<GameData.Mission> missionList = Singleton<MissionManager>.Instance.GetMissionList(currentTab);
            int currentTime = ServerTime.now;
            foreach (GameData.Mission mission in missionList)
            {
                //有効性検査
                if (!IsValidateMission(mission))
                {
                    continue;
                }
                // Ids are gathered before the expiry check and without duplicates, so an
                // accomplished mission is added even when it is not listed.
                if(mission.status == GameData.Mission.Status.Accomplished)//まとめて完了できるものとする
                {
                    if (!completeMissionIdList.Contains(mission.masterMissionId)) completeMissionIdList.Add(mission.masterMissionId);
                }
                // An expireAt of 0 means no expiry. Otherwise a mission with expireAt 1000 is
                // listed at time 1000 and dropped at 1001.
                if (0 == mission.expireAt || currentTime <= mission.expireAt)
                {
                    datas.Add(new UIMissionListData(mission, onReload, onUpdate, onClose));
                }
            }
            // The empty message shows when no row passes the filters, even if some accomplished
            // ids were collected.
            noMissionDescription.gameObject.SetActive((datas.Count < 1));
            this.uiMissionList.InitializeWithInstantiate(datas.ToArray(), this.uiMissionListNode, MissionSortType.TimeStamp, SortOrder.None, null, null, null, true);
            // listItem is active only while the rows are created.
            this.listItem.gameObject.SetActive(false);

            //完了できる要素があるか
            completeAllButton.button.interactable = completeMissionIdList.Count > 0;
            //完了処理
            completeAllButton.button.onUpAction = OnCompleteAll;
            //ミッションのバッジを更新
            Singleton<MissionManager>.Instance.UpdateBadge();
        }


        /// <summary>
        /// 有効なミッションであるか
        /// </summary>
        /// <param name="mission"></param>
        /// <returns></returns>
        private bool IsValidateMission(GameData.Mission mission)
        {
            // Missions that are null, or whose masterMissionId has no master entry, are skipped
            // entirely, including by complete-all.
            if (mission == null)
            {
                return false;
            }
            // マスターが設定されているか
            Jalsato.Service.Noraneco.Master.Mission.Element masterMission = Jalsato.Service.Noraneco.Master.Mission.Get(mission.masterMissionId);
            if (masterMission == null)
            {
                return false;
            }

            return true;
        }

        void UpdateTab(GameData.MissionBadge missionBadge)
        {
            // All tabs are switched off first, so that only the current tab ends up highlighted.
            this.normalTab.Switch(false);
            this.dailyTab.Switch(false);
            this.weeklyTab.Switch(false);
            this.eventTab.Switch(false);

            this.normalTab.UpdateBadge(missionBadge.normalSum);
            this.dailyTab.UpdateBadge(missionBadge.dailySum);
            this.weeklyTab.UpdateBadge(missionBadge.weeklySum);
            this.eventTab.UpdateBadge(missionBadge.eventSum);
            switch (currentTab)
            {
                case GameData.Mission.Type.Normal:
                    this.normalTab.Switch(true);
                    break;
                case GameData.Mission.Type.Daily:
                    this.dailyTab.Switch(true);
                    break;
                case GameData.Mission.Type.Weekly:
                    this.weeklyTab.Switch(true);
                    break;
                case GameData.Mission.Type.Event:
                    this.eventTab.Switch(true);
                    break;
            }
        }


        void OnCompleteAll()
        {
            GameSceneManager.Instance.PlayUnderCommunication(true);
            // Sends the ids collected by the last build of the current tab.
            Singleton<MissionManager>.Instance.CompleteMissionAll(currentTab, completeMissionIdList, OnReceiveCompleteAll);
        }

        void OnReceiveCompleteAll(int successNum, int errorNum)
        {
            GameSceneManager.Instance.StopUnderCommunication();

            ModalWindowSController popup = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;

            string successStr = string.Empty;
            string errorStr = string.Empty;
            string str = string.Empty;
            // Example: 3 successes and 1 error give the combined mission_desc_0013 text with both
            // parts, 2 successes alone give only the mission_desc_0011 text, and zero for both
            // leaves the message empty.
            if (successNum > 0)
            {
                successStr = string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("mission_desc_0011"), successNum);
                str = successStr;
            }
            if (errorNum > 0)
            {
                errorStr = string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("mission_desc_0012"), errorNum);
                str = errorStr;
            }
            if (successNum > 0 && errorNum > 0)
            {
                str = string.Format(Jalsato.Service.Noraneco.Master.MasterText.Localize("mission_desc_0013"), successStr, errorStr);
            }
            // 達成に成功してたら受け取れるように
            Action callback = delegate ()
            {
                GameSceneManager.Instance.PlayUnderCommunication(true);
                Singleton<PresentManager>.Instance.GetPresentCount(delegate (GameData.ErrorCode presentError, int presentNum)
                {
                    // The mission list for currentTab is refreshed once the present count arrives,
                    // whatever presentError is.
                    Singleton<MissionManager>.Instance.UpdateMissionList(currentTab, delegate ()
                    {
                        GameSceneManager.Instance.StopUnderCommunication();
                        if (onUpdate != null)
                        {
                            // Passes the manager's totalNum and the new present count to the
                            // owner.
                            onUpdate.Invoke(Singleton<MissionManager>.Instance.totalNum, presentNum);
                        }

                        if (onReload != null)
                        {
                            onReload.Invoke();
                        }
                    });
                });
            };
            // With no successes the popup gets no callback, so closing it neither refreshes nor
            // reloads.
            if (successNum <= 0)
            {
                callback = null;
            }
            // The sound plays for every result, including when nothing succeeded.
            NoranecoSoundEngine.GetInstance().Play("se_common_get_present", false, 0.5f);
            popup.SetMessageOKMode(Jalsato.Service.Noraneco.Master.MasterText.Localize("modal_title_mission_completed"), str, Jalsato.Service.Noraneco.Master.MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, callback,
                                 callback, null);
        }

    }
}
