/*
 * Holds one mission's state as sent by the server, built either from JSON through LoadData or
 * directly through Init.
 */
using System;
using LitJson;
using Jalsato.Service.Noraneco.ServerAPI;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.GameData
{
    public class Mission
    {
        public enum Status
        {
            /// <summary>
            /// Counts on from 1 (Revealed 1, Accomplished 2, Completed 3). Load casts the JSON
            /// integer straight to this enum.
            /// </summary>
            Revealed = 1,
            Accomplished,
            Completed,
        }

        public enum Type
        {
            /// <summary>
            /// Normal is 1, Daily 2, Weekly 3 and Event 4; Load casts the JSON type integer
            /// straight to this enum.
            /// </summary>
            Normal = 1,
            Daily,
            Weekly,
            Event
        }

        public Mission.Type type { get; private set; }
        public int masterMissionId { get; private set; }
        public Mission.Status status { get; private set; }
        public int progress { get; private set; }
        public int expireAt{ get; private set; }
        public int completedAt { get; private set; }
        public bool isNew { get; private set; }

        /// <summary>
        /// Settable from outside, unlike the other properties, and left untouched by Init and Load.
        /// </summary>
        public ErrorCode receiveErrorCode { get; set; }

        public void Init(Type type, int masterMissionId, Status status, int progress, int expireAt, int completedAt, bool isNew)
        {
            this.type = type;
            this.masterMissionId = masterMissionId;
            this.status = status;
            this.progress = progress;
            this.expireAt = expireAt;
            this.completedAt = completedAt;
            this.isNew = isNew;
        }

        /// <summary>
        /// isNewを消す
        /// </summary>
        public void PutReadMark()
        {
            // Only clears the local flag; nothing is sent anywhere.
            isNew = false;
        }

        /// <summary>
        /// JsonDataからデータを読み込みます
        /// </summary>
        public static Mission LoadData(JsonData data)
        {
            Mission mission = new Mission();
            mission.Load(data);
            return mission;
        }

        private void Load(JsonData data)
        {
            type = (Mission.Type)Utils.TryGetInt(data, "type");
            masterMissionId = Utils.TryGetInt(data, "masterMissionId");
            status = (Mission.Status)Utils.TryGetInt(data, "status");
            progress = Utils.TryGetInt(data, "progress");
            // Read as a long and capped so it fits in an int: 3000000000 becomes 2147483647.
            expireAt = (int)Math.Min(Utils.TryGetLong(data, "expireAt"), int.MaxValue);
            completedAt = Utils.TryGetInt(data, "completedAt");
            isNew = Utils.TryGetBool(data, "isNew");
        }
    }
}
