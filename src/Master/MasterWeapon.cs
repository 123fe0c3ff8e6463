/*
 * Reads single fields from a weapon row looked up by id through MasterWeapon.Get. Each accessor
 * repeats the same lookup. When no row comes back, it logs an error and returns a fallback: None
 * for the two enums, null for the asset name and 0 for the projectile id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class MasterWeapon : MasterWrapperBase<Weapon, Weapon.Element, int> {
        public static Weapon.Category GetGategory(int weaponId)
        {
            var t = MasterWeapon.Get(weaponId);
            if (t == null)
            {
                Debug.LogError("Data Not Found: weaponId: " + weaponId);
                return Weapon.Category.None;
            }
            // The stored int is cast straight to the enum, so a number the enum does not name
            // passes through unchanged instead of failing.
            return (Weapon.Category)t.category;
        }

        public static Weapon.ElementType GetElementType(int weaponId)
        {
            var t = MasterWeapon.Get(weaponId);
            if (t == null)
            {
                Debug.LogError("Data Not Found: weaponId: " + weaponId);
                return Weapon.ElementType.None;
            }
            return (Weapon.ElementType)t.element;
        }

        public static string GetAssetName(int weaponId)
        {
            var t = MasterWeapon.Get(weaponId);
            if (t == null)
            {
                Debug.LogError("Data Not Found: weaponId: " + weaponId);
                return null;
            }
            return t.assetName;
        }

        public static int GetMilitaryProjectileId(int weaponId)
        {
            var t = MasterWeapon.Get(weaponId);
            if (t == null)
            {
                Debug.LogError("Data Not Found: weaponId: " + weaponId);
                return 0;
            }
            return t.masterMilitaryProjectileId;
        }
    }
}
