/*
 * Holds the outcome of a gacha draw: the mode it was drawn with and separate result lists for
 * characters and weapons.
 */
using static Jalsato.Service.Noraneco.GameData.Gacha;
using System.Collections.Generic;
namespace Jalsato.Service.Noraneco
{
    public class GachaResult{
        public GachaMode gachaMode;
        public List<Jalsato.Service.Noraneco.GameData.Gacha.Result> characterList;
        public List<Jalsato.Service.Noraneco.GameData.Gacha.Result> weaponList;

        public void SortCharacterList()
        {
        }

        public void SortWeaponList()
        {
        }
    }
}
