#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterBuff : Jalsato.Master.MasterWrapperBase<Buff, Buff.Element, int>
    {
        public static bool TryGetBattleUITextInfo(int id, out string text, out int colorType)
        {
            // The out values are set before the lookup, so on a false return they hold an empty
            // string and 0, never unassigned data.
            text = string.Empty;
            colorType = 0;
            Buff.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterBuff:Data Not Found: id: " + id);
                return false;
            }
            text = element.battleUIText;
            colorType = element.battleUITextColor;
            return true;
        }

        /// <summary>
        /// Both condition effect getters return 0 for an unknown id, so 0 can mean either no effect
        /// or no row.
        /// </summary>
        public static int GetConditionEffectId1(int id)
        {
            Buff.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterBuff:Data Not Found: id: " + id);
                return 0;
            }
            return element.conditionEffectId1;
        }

        public static int GetConditionEffectId2(int id)
        {
            Buff.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterBuff:Data Not Found: id: " + id);
                return 0;
            }
            return element.conditionEffectId2;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
