/*
 * Confirmation widget for a character change. After the base initialisation, it shows the weapon's
 * attack, defense and critical as signed values and makes the weapon icon untappable, even without
 * a weapon.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class UICharaChangeConfirmCharaStatusUnit : CommonLordStatusWidget
	{
		public UIText weaponAttackValue;

		public UIText weaponDefenseValue;

		public UIText weaponCriticalValue;

		public void Init(int index, ICharacter chara, IWeapon weapon)
		{
			Init(index, chara, weapon, false);
			if (weapon != null)
			{
				SetWeaponAttackPoint(weapon.attack);
				SetWeaponDefense(weapon.defense);
				SetWeaponCritical(weapon.critical);
			}
			weaponIcon.DisableTap();
		}

		/// <summary>
		/// Only positive values get an explicit plus sign: 12 shows "+12", 0 shows "0" and -3 shows
		/// "-3" from ToString's own minus.
		/// </summary>
		private void SetParameterDiff(UIText text, int value)
		{
			if (value > 0)
			{
				text.text = $"+{value}";
			}
			else
			{
				text.text = value.ToString();
			}
		}

		public void SetWeaponAttackPoint(int value)
		{
			SetParameterDiff(weaponAttackValue, value);
		}

		public void SetWeaponDefense(int value)
		{
			SetParameterDiff(weaponDefenseValue, value);
		}

		public void SetWeaponCritical(int value)
		{
			SetParameterDiff(weaponCriticalValue, value);
		}
	}
}
