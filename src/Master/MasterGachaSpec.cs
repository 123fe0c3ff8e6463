#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System.Collections.Generic;
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterGachaSpec : Jalsato.Master.MasterWrapperBase<GachaSpec, GachaSpec.Element, int>
    {
        /// <summary>
        /// Returns the first row in table order that matches both the gacha id and the type, or
        /// null when none matches.
        /// </summary>
        public static GachaSpec.Element GetByMasterGachaIdAndType(int masterGachaId, GachaSpec.GachaSpecType gachaType)
        {
            foreach (GachaSpec.Element current in instance)
            {
                if (current.masterGachaId == masterGachaId && current.type == gachaType)
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// The result is a new list, empty rather than null when no spec matches.
        /// </summary>
        public static List<GachaSpec.Element> GetByMasterGachaId(int masterGachaId)
        {
            List<GachaSpec.Element> list = new List<GachaSpec.Element>();
            foreach (GachaSpec.Element current in instance)
            {
                if (current.masterGachaId == masterGachaId)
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
