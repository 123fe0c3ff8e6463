/*
 * Holds the missions from a server response and builds per-type display lists. The constructor
 * reads the missions array into Mission objects. GetMissionList filters that list by type and
 * drops completed missions. It then orders the rest through Sort, which splits them into groups
 * and orders each group with CompareMission. UpdateMissionList replaces the whole list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco.GameData
{
    [Serializable]
    public class MissionList
    {
        /// <summary>
        /// Lets Unity serialize the private list.
        /// </summary>
        [SerializeField]
        private List<Mission> missionList;

        public MissionList(JsonData data)
        {
            LoadMissionList(data);
        }
            
        public IEnumerable GetMissions()
        {
            // Iterates lazily, so it reads whichever list is stored when enumeration starts, and
            // it yields untyped objects.
            foreach (var mission in missionList)
            {
               yield return mission;
            }
        }

        public static MissionList Load(JsonData data)
        {
            return new MissionList(data);
        }

        private void LoadMissionList(JsonData data)
        {
            missionList = new List<Mission>();

            // A null missions value leaves the list empty rather than null.
            if (data["missions"] != null)
            {
                for (int i = 0; i < data["missions"].Count; i++)
                {
                    Mission mission = Mission.LoadData(data["missions"][i]);
                    missionList.Add(mission);
                }
            }
        }

        /// <summary>
        /// 引数で受け取ったタイプと一致する未完了のミッションのリストをreturnします。
        /// </summary>
        public List<Mission> GetMissionList(Mission.Type type)
        {
            List<Mission> list = new List<Mission>();
            for (int i = 0, n = missionList.Count; i < n; i++)
            {
                Mission mission = missionList[i];
                // Completed missions never appear, whatever their type.
                if (mission.type == type && mission.status != Mission.Status.Completed)
                {
                    list.Add(mission);
                }
            }

            // Sort
            list = Sort(list);
            return list;
        }

        /// <summary>
        /// ミッションを以下の優先順位でソートして、順番に格納したリストを返します。
        /// 1. statusが2の要素（報酬を受け取っていないミッション）
        /// 2. isNewが1の要素（新規ミッション）
        /// 3. それ以外の要素
        /// </summary>
        /// <remarks>
        /// 各グループ内は残り期間、進捗、ミッションIDの順でソート
        /// </remarks>
        /// <param name="list">入力リスト</param>
        /// <returns>加工されたリスト</returns>
        private List<Mission> Sort(List<Mission> list)
        {
            // Enumerates copies because removing from a list while enumerating it throws. The
            // input list ends up emptied by the three passes, and only the returned list holds the
            // result.
            List<Mission> tmpList = new List<Mission>(list);
            List<Mission> isNewList = new List<Mission>();

            // isNewであるMissionを、listから削除して、リストに移す
            foreach (Mission mission in tmpList)
            {
                // New missions are taken out first, so a mission that is both new and Accomplished
                // lands in the new group, second in the result.
                if (mission.isNew == true)
                {
                    list.Remove(mission);
                    isNewList.Add(mission);
                }
            }
            isNewList.Sort(CompareMission); // 残期間, 進捗, ミッショーン
                
            tmpList = new List<Mission>(list);
            List<Mission> accomplishedList = new List<Mission>();

            // AccomplisedであるMissionを、listから削除して、リストに移す
            foreach (Mission mission in tmpList)
            {
                if (mission.status == Mission.Status.Accomplished)
                {
                    list.Remove(mission);
                    accomplishedList.Add(mission);
                }
            }
            accomplishedList.Sort(CompareMission); // 残期間, 進捗, ミッショーン
            
            tmpList = new List<Mission>(list);
            List<Mission> remainingList = new List<Mission>();
            foreach (var mission in tmpList)
            {
                list.Remove(mission);
                remainingList.Add(mission);
            }
            remainingList.Sort(CompareMission); // 残期間, 進捗, ミッショーン
  
            // Final order is accomplished, then new, then the rest, each group already sorted.
            // Missions A (Accomplished), B (new) and C (Revealed) come out as A, B, C.
            accomplishedList.AddRange(isNewList);
            accomplishedList.AddRange(remainingList);
            return accomplishedList;
        }

        public void UpdateMissionList(List<Mission> updatedMissionList)
        {
            // Stores the caller's list reference, so later changes made to that list show here.
            missionList = updatedMissionList;
        }

        /// <summary>
        /// ミッション表示のソート用
        /// </summary>
        private static int CompareMission(Mission a, Mission b)
        {
            int diff;

            // 残り期間の昇順
            diff = a.expireAt - b.expireAt;
            // An earlier expireAt sorts first.
            if (diff != 0)
            {
                return diff;
            }

            // 現在の進捗の降順
            Jalsato.Service.Noraneco.Master.Mission.Element aMaster = Jalsato.Service.Noraneco.Master.Mission.Get(a.masterMissionId);
            // Progress becomes a whole percentage: 3 of a requirement of 4 gives 75, and 1 of 3
            // gives 33 after truncation.
            int aPro = (int)(((float)a.progress / (float)aMaster.requirement) * 100f);

            Jalsato.Service.Noraneco.Master.Mission.Element bMaster = Jalsato.Service.Noraneco.Master.Mission.Get(b.masterMissionId);
            int bPro = (int)(((float)b.progress / (float)bMaster.requirement) * 100f);

            // A higher percentage sorts first; ties fall through to the master id in ascending
            // order.
            diff = bPro - aPro;
            if (diff != 0)
            {
                return diff;
            }

            // ミッション ID
            return (aMaster.id - bMaster.id);
        }
    }
}
