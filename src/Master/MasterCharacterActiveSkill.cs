#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterCharacterActiveSkill : Jalsato.Master.MasterWrapperBase<CharacterActiveSkill, CharacterActiveSkill.Element, int>
    {
        public static int GetEffectId(int id)
        {
            CharacterActiveSkill.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterCharacterActiveSkill:Data Not Found: id: " + id);
                // An unknown id logs an error and yields 0, the same value a row with no effect
                // would give.
                return 0;
            }
            return element.effectId;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
