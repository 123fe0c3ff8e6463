/*
 * Names which deck screen is showing, whether code runs in runtime or edit mode, and which asset
 * kind the sprite and icon tests show.
 */
using System;

namespace Jalsato.Service.Noraneco
{
    [Flags]
    public enum CharacterDeckSceneLocation
    {
        GeneralDeck,
        BattleDeck,
        WeaponUpgrade,
        CharaUpgrade,
        WeaponSell,
    }

    public enum ExecMode {
        RuntimeMode,
        EditMode,
    }

    public enum CharacterSpriteTestMode
    {
        thumb,
        talk,
        pose,
    }

    public enum CommonIconTestMode
    {
        item,
        character,
        weapon
    }
}
