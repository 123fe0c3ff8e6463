#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterCharacterSpecialAttack : Jalsato.Master.MasterWrapperBase<CharacterSpecialAttack, CharacterSpecialAttack.Element, int>
    {
        public static int GetEffectId(int id)
        {
            CharacterSpecialAttack.Element element = Get(id);
            if (element == null)
            {
                Debug.LogError("MasterCharacterSpecialAttack:Data Not Found: id: " + id);
                // An unknown id logs an error and gives 0.
                return 0;
            }
            return element.effectId;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
