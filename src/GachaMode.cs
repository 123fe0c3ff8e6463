/*
 * Picks whether a gacha draws characters or weapons.
 */
namespace Jalsato.Service.Noraneco {
    public enum GachaMode {
        Character,
        Weapon,
    }
}
