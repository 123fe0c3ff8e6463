#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterBattleParameter : Jalsato.Master.MasterWrapperBase<BattleParameter, BattleParameter.Element, int>
    {
        /// <summary>
        /// The enum values equal the row ids the getters request, and the getters put them into
        /// their log messages.
        /// </summary>
        public enum Type
        {
            HpAlert = 22,
            HugeBossTutorialHpPercent = 24,
        }

        public static float GetPinchHpPercent()
        {
            // Row 22 is HpAlert. If it is absent, the result is 20f.
            BattleParameter.Element element = Get(22);
            if (element == null)
            {
                // Concatenating the enum member adds its name, such as HpAlert, to the message,
                // not the number.
                Debug.LogError("MasterBattleParameter : Data Not Found : id: " + MasterBattleParameter.Type.HpAlert);
                return 20f;
            }
            return element.value;
        }

        public static int GetHugeBossTutorialHpPercent()
        {
            BattleParameter.Element element = Get(24);
            if (element == null)
            {
                Debug.LogError("MasterBattleParameter : Data Not Found : id: " + MasterBattleParameter.Type.HugeBossTutorialHpPercent);
                return 95;
            }
            // The cast truncates a fractional value toward zero, for example 95.7 becomes 95.
            return (int)element.value;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
