/*
 * Keeps four per-type mission counts and their total. The counts are loaded from JSON or set
 * through Init, replaced as a whole by Update, and lowered one type at a time by Subtract.
 */
using System;
using LitJson;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Service.Noraneco.GameData
{
  public class MissionBadge
    {
     #region Getter Properties
     public int normalSum { get; private set;}
        public int dailySum { get; private set; }
        public int weeklySum { get; private set; }
        public int eventSum { get; private set; }
        public int total
        {
            // Computed on each read, so it follows every change to the four counts.
            get { return normalSum + dailySum + weeklySum + eventSum; }
        }
        #endregion
     
        /// <summary>
        /// Not copied by Update and not set by Init or Load.
        /// </summary>
        public ErrorCode receiveErrorCode { get; set; }

        public void Init(int normalSum, int dailySum, int weeklySum, int eventSum)
        {
            this.normalSum = normalSum;
            this.dailySum = dailySum;
            this.weeklySum = weeklySum;
            this.eventSum = eventSum;
        }

        public void Load(JsonData data)
        {
            normalSum = Utils.TryGetInt(data, "normalSum");
            dailySum = Utils.TryGetInt(data, "dailySum");
            weeklySum = Utils.TryGetInt(data, "weeklySum");
            eventSum = Utils.TryGetInt(data, "eventSum");
        }

        public void Update(MissionBadge updatedMissionBadge)
        {
            // Copies only the four counts from the other instance; later changes to that instance
            // do not affect this one.
            normalSum = updatedMissionBadge.normalSum;
            dailySum = updatedMissionBadge.dailySum;
            weeklySum = updatedMissionBadge.weeklySum;
            eventSum = updatedMissionBadge.eventSum;
        }

        /// <summary>
        /// Lowers the count for the given type by the given amount. A type outside the four cases
        /// changes nothing, and counts can go negative: dailySum 1 minus 3 gives -2.
        /// </summary>
        public void Subtract(Mission.Type type, int newValue)
        {
            switch (type)
            {
                case Mission.Type.Normal:
                    normalSum -= newValue;
                    break;
                case Mission.Type.Daily:
                    dailySum -= newValue;
                    break;
                case Mission.Type.Weekly:
                    weeklySum -= newValue;
                    break;
                case Mission.Type.Event:
                    eventSum -= newValue;
                    break;
            }
        }
    }
}
