/*
 * Lists character decks so the player can pick one weapon from them. Each unit pairs a deck with
 * its index. InitializeListItem sets up the deck widget and binds the three weapon icons so that a
 * tap records the weapon in selectedWeapon before calling the node's handler. It also turns off
 * taps on the character icons. Rows keep deck order.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
public class UIWeaponIconDeckUnit
{
    public int deckIndex { get; private set; }
    public ICharacterDeck deck;
    
    public UIWeaponIconDeckUnit(int deckIndex, ICharacterDeck deck)
    {
        this.deckIndex = deckIndex;
        this.deck = deck;
    }

    private enum PositionInDeck
    {
        Left,
        Center,
        Right
    }
}

/// <summary>
/// コマンド 武器 進化 リスト
/// </summary>
public class UIWeaponIconDeckList : UIIconList<UIWeaponIconDeckUnit, DeckSortType>
{
    /// <summary>
    /// Set by whichever weapon icon was last tapped or pressed, and keeps its previous value until
    /// another weapon icon fires.
    /// </summary>
    public IWeapon selectedWeapon { get; private set; }

    protected override void InitializeListItem(ListNode node)
    {
        var unit = node.obj.GetComponent<CommonDeckUnitWidget>();
        if (unit == null) { return; }

        unit.Initialize(node.data.deckIndex, node.data.deck);

        // Widget weapon slots 0, 1 and 2 map to the left, center and right icons.
        var weaponLeft = unit.weapons[0];
        var weaponCenter = unit.weapons[1];
        var weaponRight = unit.weapons[2];
        if (weaponCenter != null)
        {
            // An icon is disabled only when the weapon can neither be composed nor evolved; if
            // either check returns Ok, the icon stays usable.
            if (weaponCenter.my.CanCompose() != ErrorCode.Ok && weaponCenter.my.CanEvolve() != ErrorCode.Ok)
            {
                unit.weaponIconCenter.Disable();
                unit.weaponIconCenter.DisableTap();
            }

            // selectedWeapon is assigned first so that the node's handler can read which of the
            // three weapons was chosen.
            unit.weaponIconCenter.button.onUpAction = () => {
                selectedWeapon = weaponCenter;
                node.onUpAction();
            };

            unit.weaponIconCenter.button.onPressAction = () => {
                selectedWeapon = weaponCenter;
                node.onPressAction(node.data);
            };
        }
        if (weaponRight != null)
        {
            if (weaponRight.my.CanCompose() != ErrorCode.Ok && weaponRight.my.CanEvolve() != ErrorCode.Ok)
            {
                unit.weaponIconRight.Disable();
                unit.weaponIconRight.DisableTap();
            }

            unit.weaponIconRight.button.onUpAction = () => {
                selectedWeapon = weaponRight;
                node.onUpAction();
            };

            unit.weaponIconRight.button.onPressAction = () => {
                selectedWeapon = weaponRight;
                node.onPressAction(node.data);
            };
        }
        if (weaponLeft != null)
        {
            if (weaponLeft.my.CanCompose() != ErrorCode.Ok && weaponLeft.my.CanEvolve() != ErrorCode.Ok)
            {
                unit.weaponIconLeft.Disable();
                unit.weaponIconLeft.DisableTap();
            }

            unit.weaponIconLeft.button.onUpAction = () => {
                selectedWeapon = weaponLeft;
                node.onUpAction();
            };

            unit.weaponIconLeft.button.onPressAction = () => {
                selectedWeapon = weaponLeft;
                node.onPressAction(node.data);
            };
        }
        
        unit.charaIconLeft.DisableTap();
        unit.charaIconCenter.DisableTap();
        unit.charaIconRight.DisableTap();
    }

    /// <summary>
    /// Ignores the sort key, so rows always order by deck index.
    /// </summary>
    protected override int GetSortingOrderValue(UIWeaponIconDeckUnit data, DeckSortType sortKey)
    {
        return data.deckIndex;
    }
}

}
