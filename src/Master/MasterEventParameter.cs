#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System.Collections.Generic;
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterEventParameter : Jalsato.Master.MasterWrapperBase<EventParameter, EventParameter.Element, int>
    {
        /// <summary>
        /// The dictionary is static and shared, so the most recent load replaces the grouping for
        /// all callers.
        /// </summary>
        private static Dictionary<string, List<EventParameter.Element>> listByKey;

        protected override void OnLoad()
        {
            // A fresh dictionary is built on each load, so rows from an earlier load do not
            // remain.
            MasterEventParameter.listByKey = new Dictionary<string, List<EventParameter.Element>>();
            foreach (EventParameter.Element current in this)
            {
                if (!MasterEventParameter.listByKey.ContainsKey(current.key))
                {
                    // Rows with the same key collect in one list, in the order the table yields
                    // them.
                    MasterEventParameter.listByKey[current.key] = new List<EventParameter.Element>();
                }
                List<EventParameter.Element> list = MasterEventParameter.listByKey[current.key];
                list.Add(current);
            }
        }

        /// <summary>
        /// Returns an empty list, never null, and logs a warning when the grouping is missing or
        /// the key is unknown.
        /// </summary>
        public static List<EventParameter.Element> GetByKeyAndMasterId(string key, int masterId, int eventTime)
        {
            List<EventParameter.Element> list = new List<EventParameter.Element>();
            if (MasterEventParameter.listByKey == null || !MasterEventParameter.listByKey.ContainsKey(key))
            {
                Debug.LogWarning("EventParameter: Data Not Found with key={0}", new object[]
				{
					key
				});
                return list;
            }
            // eventTime and each row's bounds are converted to UTC DateTime values, so the
            // comparison uses a single time base.
            System.DateTime utcDateTime = ServerTime.ToUtcDateTime(eventTime);
            foreach (EventParameter.Element current in MasterEventParameter.listByKey[key])
            {
                System.DateTime dateTime = ServerTime.UtcToUtcDateTime(current.openAt);
                System.DateTime dateTime2 = ServerTime.UtcToUtcDateTime(current.closeAt);
                int conditionMasterId = current.conditionMasterId;
                // Both bounds are inclusive. A conditionMasterId of 0 matches any masterId, so for
                // masterId 5 the rows with condition 5 or 0 pass.
                if (dateTime <= utcDateTime && utcDateTime <= dateTime2 && (conditionMasterId == masterId || conditionMasterId == 0))
                {
                    list.Add(current);
                }
            }
            return list;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
