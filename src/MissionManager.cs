/*
 * Keeps a client-side cache of missions grouped by type, plus a badge of per-type counts, and
 * drives the server calls that refresh, complete and list missions through
 * GameDataManager.Instance.player. GetMissionAll is a coroutine that first updates progress, then
 * loads the Normal list, then fires the Daily, Weekly and Event requests, and rebuilds
 * missionListDict from GameDataManager.Instance.missionList. Completing missions moves them from
 * their type's list in missionListDict to the front of completedMissionList. Badge counts come
 * either from the server's sums or, in UpdateBadge, from counting accomplished missions locally.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class MissionManager : Singleton<MissionManager>
    {
        /// <summary>
        /// Callbacks waiting for the completed-mission request; several callers can be combined
        /// here before one response arrives, and the response handler clears the field before
        /// invoking them.
        /// </summary>
        private System.Action<GameData.ErrorCode> onFinishGetCompletedMissionList = null;

        /// <summary>
        /// Per-type mission lists; the lists are handed out by reference, so removals here are seen
        /// by any caller still holding one.
        /// </summary>
        Dictionary<GameData.Mission.Type, List<GameData.Mission>> missionListDict = new Dictionary<GameData.Mission.Type, List<GameData.Mission>>();
        GameData.MissionBadge _badge;
        private IList<GameData.Mission> completedMissionList = new List<GameData.Mission>();

        public GameData.MissionBadge currentMissionBadge
        {
            get
            {
                // Created lazily, so the getter never returns null and callers can read counts
                // before any server data has arrived.
                if (_badge == null)
                {
                    _badge = new GameData.MissionBadge();
                }
                return _badge;
            }
            private set
            {
                _badge = value;
            }
        }

        public bool alreadyGetCompletedMissionList { get; private set; }

        public int totalNum
        {
            get
            {
                GameData.MissionBadge badge = currentMissionBadge;
                if (badge != null)
                    return badge.total;//任務未取得前でも取得できるようにして空チェックを減らしておく
                else
                    return 0;
            }
        }

        public bool isFinishNormal { get; private set; }

        public bool isFinishDaily { get; private set; }

        public bool isFinishWeekly { get; private set; }

        public bool isFinishEvent { get; private set; }

        public bool isFinishCheckAndUpdate { get; private set; }

        #region API Method
        /// <summary>
        /// The five flags are reset first so pollers see false until each matching callback runs.
        /// </summary>
        public System.Collections.IEnumerator GetMissionAll()
        {
            isFinishCheckAndUpdate = false;
            isFinishNormal = false;
            isFinishDaily = false;
            isFinishWeekly = false;
            isFinishEvent = false;

            CheckAndUpdateProgress((error) => { isFinishCheckAndUpdate = true; });
            // Progress must be updated on the server before any list is fetched, so the coroutine
            // yields one frame at a time until that callback sets the flag.
            while (!isFinishCheckAndUpdate) { yield return null; }


            GameDataManager.Instance.player.GetUpdatedMissionList((int)GameData.Mission.Type.Normal, (errorCode, list, badge) =>
            {
                // The Normal request's badge sums seed all four counts; the Daily, Weekly and
                // Event callbacks below recount locally through UpdateBadge instead.
                currentMissionBadge.Init(badge.normalSum, badge.dailySum, badge.weeklySum, badge.eventSum);
                isFinishNormal = true;
            });
            while (!isFinishNormal) { yield return null; }

            // The Daily, Weekly and Event requests are started back to back and the coroutine ends
            // without waiting for them; their completion shows only through isFinishDaily,
            // isFinishWeekly and isFinishEvent.
            GameDataManager.Instance.player.GetUpdatedMissionList((int)GameData.Mission.Type.Daily, (errorCode, list, badge) =>
            {
                UpdateBadge();
                isFinishDaily = true;
            });

            GameDataManager.Instance.player.GetUpdatedMissionList((int)GameData.Mission.Type.Weekly, (errorCode, list, badge) =>
            {
                UpdateBadge();
                isFinishWeekly = true;
            });

            GameDataManager.Instance.player.GetUpdatedMissionList((int)GameData.Mission.Type.Event, (errorCode, list, badge) =>
            {
                UpdateBadge();
                isFinishEvent = true;
            });

            // A fresh dictionary is filled with one entry for each value of the Mission.Type enum,
            // taken from whatever GameDataManager.Instance.missionList holds when this line runs.
            missionListDict = new Dictionary<GameData.Mission.Type, List<GameData.Mission>>();

            GameData.MissionList gameDataMissionList = GameDataManager.Instance.missionList;
            foreach (GameData.Mission.Type type in Enum.GetValues(typeof(GameData.Mission.Type)))
            {
                var list = gameDataMissionList.GetMissionList(type);
                missionListDict.Add(type, list);
            }
        }

        public void GetMissionBadge(System.Action onFinish)
        {
            GameDataManager.Instance.player.GetMissionBadge((errorCode, badge) =>
            {
                currentMissionBadge.Init(badge.normalSum, badge.dailySum, badge.weeklySum, badge.eventSum);
                onFinish();

            });
        }

        /// <summary>
        /// 受け取ったMission.typeのリストを返すだけ
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<GameData.Mission> GetMissionList(GameData.Mission.Type type)
        {
            // An absent type yields a new empty list; a present one returns the stored list
            // itself, not a copy.
            if (!missionListDict.ContainsKey(type))
            {
                return new List<GameData.Mission>();
            }
            else
            {
                return missionListDict[type];
            }
        }

        public void UpdateMissionList(GameData.Mission.Type type, System.Action onFinish)
        {
            GameDataManager.Instance.player.GetUpdatedMissionList((int)type, (errorCode, list, badge) =>
            {
                // Only a successful response replaces the badge and this type's cached list;
                // onFinish is invoked whether or not the request succeeded.
                if (errorCode == GameData.ErrorCode.Ok)
                {

                    currentMissionBadge.Init(badge.normalSum, badge.dailySum, badge.weeklySum, badge.eventSum);
                    List<GameData.Mission> missionList = GameDataManager.Instance.missionList.GetMissionList(type);
                    missionListDict[type] = missionList;
                }

                if (onFinish != null)
                {
                    onFinish();
                }
            });
        }

        public void PutReadMark(GameData.Mission.Type type)
        {
            // Only missions still flagged isNew get PutReadMark; a type with no cached list does
            // nothing.
            if (missionListDict != null && missionListDict.ContainsKey(type))
            {
                List<GameData.Mission> list = missionListDict[type];
                foreach (GameData.Mission mission in list)
                {
                    if (mission.isNew)
                    {
                        mission.PutReadMark();
                    }
                }
            }
        }

        public IList<GameData.Mission> GetCompletedMissionList()
        {
            // Returns the live list, so later AddCompletedMissionList calls show up in it.
            return this.completedMissionList;
        }

        private GameData.Mission GetMissionFromDict(GameData.Mission mission)
        {
            // Linear search by masterMissionId in the mission's own type list; returns null when
            // no entry matches, and the dictionary indexer throws if the type has no entry at all.
            int len = missionListDict[mission.type].Count;

            List<GameData.Mission> list = missionListDict[mission.type];
            for (int idx = 0; idx < len; idx++)
            {
                GameData.Mission data = list[idx];
                if (mission.masterMissionId == data.masterMissionId)
                {
                    return data;
                }
            }

            return null;
        }

        public void AddCompletedMissionList(GameData.Mission mission, System.Action reload)
        {
            // The mission is removed from its active list by reference and inserted at index 0, so
            // completedMissionList keeps the newest completion first.
            missionListDict[mission.type].Remove(mission);
            completedMissionList.Insert(0, mission);
            if (reload != null)
            {
                reload();
            }
        }

        /// <summary>
        /// Once a fetch has succeeded, later calls make no request and the action is invoked
        /// at once with Ok.
        /// </summary>
        public void UpdateCompletedMissionList(System.Action<GameData.ErrorCode> action = null)
        {
            // Once a fetch has succeeded the cached list is used; after a failed fetch the flag
            // stays false, so the next call requests again.
            if (this.alreadyGetCompletedMissionList)
            {
                if (action != null)
                {
                    action(GameData.ErrorCode.Ok);
                }
                return;
            }

            // Each call before success adds its action and issues its own request; whichever
            // response arrives first invokes every action gathered so far.
            this.onFinishGetCompletedMissionList += action;
            GameDataManager.Instance.player.GetCompletedMissionList(this.OnFinishGetCompletdMissionList);
        }

        private void OnFinishGetCompletdMissionList(GameData.ErrorCode errorCode, IList<GameData.Mission> list)
        {
            if (errorCode == GameData.ErrorCode.Ok)
            {
                this.completedMissionList = list;
                this.alreadyGetCompletedMissionList = true;
            }
            // The delegate is copied and the field cleared before invoking, so an action that
            // calls UpdateCompletedMissionList again registers for the next request instead of
            // being run twice.
            System.Action<GameData.ErrorCode> onFinish = this.onFinishGetCompletedMissionList;
            this.onFinishGetCompletedMissionList = null;
            if (onFinish != null)
            {
                onFinish(errorCode);
            }
        }

        /// <summary>
        /// Only the error code is forwarded; the list in the server's callback is discarded.
        /// </summary>
        public void CheckAndUpdateProgress(System.Action<GameData.ErrorCode> onFinish)
        {
            GameDataManager.Instance.player.UpdateMissionProgress((error, list) =>
            {
                if (onFinish != null)
                {
                    onFinish(error);
                }
            });
        }

        /// <summary>
        /// 現在持っている任務情報からバッヂ表示みたいなの更新する
        /// </summary>
        public void UpdateBadge()
        {
            // Counts come from GameDataManager.Instance.missionList rather than missionListDict,
            // and only missions with status Accomplished are counted in each of the four types.
            MissionList missionList = GameDataManager.Instance.missionList;

            List<GameData.Mission> missions = missionList.GetMissionList(GameData.Mission.Type.Normal);
            int numNormal = 0;
            foreach (var mission in missions)
            {
                if (mission.status == GameData.Mission.Status.Accomplished)
                {
                    numNormal++;
                }
            }
            missions = missionList.GetMissionList(GameData.Mission.Type.Daily);
            int numDaily = 0;
            foreach (var mission in missions)
            {
                if (mission.status == GameData.Mission.Status.Accomplished)
                {
                    numDaily++;
                }
            }
            missions = missionList.GetMissionList(GameData.Mission.Type.Weekly);
            int numWeekly = 0;
            foreach (var mission in missions)
            {
                if (mission.status == GameData.Mission.Status.Accomplished)
                {
                    numWeekly++;
                }
            }

            missions = missionList.GetMissionList(GameData.Mission.Type.Event);
            int numEvent = 0;
            foreach (var mission in missions)
            {
                if (mission.status == GameData.Mission.Status.Accomplished)
                {
                    numEvent++;
                }
            }

            currentMissionBadge.Init(numNormal, numDaily, numWeekly, numEvent);
        }

        public void Dump()
        {
        }
        #endregion

        

        /// <summary>
        /// ミッション一括クリア
        /// </summary>
        /// <param name="type"></param>
        /// <param name="missionIdList">ミッションIDリスト</param>
        /// <param name="onFinish">第一引数:成功数、第二引数:失敗数</param>
        public void CompleteMissionAll(GameData.Mission.Type type, List<int> missionIdList, System.Action<int, int> onFinish)
        {
            // Success and failure are counted from the per-request error codes, while the moved
            // missions come from successList; for errors [Ok, Ok, other] onFinish receives (2, 1).
            GameDataManager.Instance.player.CompleteMission(missionIdList, (successList, errors) =>
            {
                int successCount = 0;
                int errorCount = 0;
                foreach (GameData.ErrorCode errorCode in errors)
                {
                    if (errorCode == ErrorCode.Ok)
                    {
                        successCount++;
                    }
                    else
                    {
                        errorCount++;
                    }
                }
                foreach (int masterMissionId in successList)
                {
                    AddCompletedMissionList(type, masterMissionId);
                }

                // The badge is refreshed from the server only when at least one mission succeeded,
                // and onFinish is called without waiting for that refresh.
                if (successCount > 0)
                {
                    GameDataManager.Instance.player.GetMissionBadge((errorCode2, badge) =>
                    {
                        currentMissionBadge.Init(badge.normalSum, badge.dailySum, badge.weeklySum, badge.eventSum);


                    });
                }

                if (onFinish != null)
                {
                    onFinish(successCount, errorCount);
                }
            });
        }

        /// <summary>
        /// Finds the first cached mission of the given type with this master id and moves it to the
        /// completed list; an id not in the cache is ignored.
        /// </summary>
        private void AddCompletedMissionList(GameData.Mission.Type type, int masterMissionId)
        {
            List<GameData.Mission> list = missionListDict[type];
            GameData.Mission rec = null;
            foreach (GameData.Mission mission in list)
            {
                if (mission.masterMissionId == masterMissionId)
                {
                    rec = mission;
                    break;

                }
            }

            if (rec != null)
            {
                AddCompletedMissionList(rec, null);
            }

        }

        public void CompleteMission(int masterMissionId, System.Action<ErrorCode> onFinish)
        {
            // On success the badge is fetched before onFinish runs, so onFinish receives the badge
            // request's error code rather than the completion's; onFinish is invoked without a
            // null check.
            GameDataManager.Instance.player.CompleteMission(masterMissionId, (error) =>
            {
                if (error == ErrorCode.Ok)
                {
                    GameDataManager.Instance.player.GetMissionBadge((error2, badge) =>
                    {
                        currentMissionBadge.Init(badge.normalSum, badge.dailySum, badge.weeklySum, badge.eventSum);

                        onFinish(error2);
                    });
                }
                else
                {
                    Debug.LogWarning("complete mission error:" + error);
                    onFinish(error);
                }
            });
        }
    }
}
