/*
 * Deck status widget that makes the weapon icon open weapon details on tap and wires the character
 * detail button when one exists.
 */
using Jalsato.Service.Noraneco.GameData;
using System;

namespace Jalsato.Service.Noraneco
{
	public class UICharaDeckCharaStatusUnit : CommonLordStatusWidget
	{
		public void Init(int index, ICharacter chara, Action<ICharacter> onCharaDetail = null, Action<IWeapon> onWeaponDetail = null)
		{
			Init(index, chara, (chara != null) ? chara.weapon : null);
			weaponIcon.EnableTap();
			// The handler reads the character field at press time, so it acts on the character
			// from the latest initialisation and ignores taps on an empty slot.
			weaponIcon.button.onPressAction = delegate
			{
				if (onWeaponDetail != null && character != null)
				{
					onWeaponDetail(character.weapon);
				}
			};
			if (charaDetail != null)
			{
				charaDetail.onPressAction = delegate
				{
					if (onCharaDetail != null)
					{
						onCharaDetail(character);
					}
				};
			}
		}
	}
}
