#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System.Collections.Generic;
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterEnableCharaTips : Jalsato.Master.MasterWrapperBase<EnableCharaTips, EnableCharaTips.Element, int>
    {
        public static EnableCharaTips.Element GetRandom()
        {
            int count = instance.master.list.Count;
            // UnityEngine.Random.Range with int bounds excludes the upper bound, so the index
            // falls in 0 to count - 1.
            int index = UnityEngine.Random.Range(0, count);
            return instance.master.list[index];
        }

        /// <summary>
        /// now is compared against openAt and closeAt converted to Unix time by ServerTime, and
        /// both bounds are inclusive.
        /// </summary>
        public static List<EnableCharaTips.Element> GetActiveList(int now)
        {
            List<EnableCharaTips.Element> list = new List<EnableCharaTips.Element>();
            foreach (EnableCharaTips.Element current in instance.master.list)
            {
                int num = ServerTime.UtcToUnixTime(current.openAt);
                if (now >= num)
                {
                    // closeAt is converted only for rows that have already opened, which skips the
                    // second conversion for future rows.
                    int num2 = ServerTime.UtcToUnixTime(current.closeAt);
                    if (now <= num2)
                    {
                        list.Add(current);
                    }
                }
            }
            return list;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
