/*
 * Fills a stat breakdown table with character, character skill, weapon, weapon skill and total
 * rows for HP, attack, defense, SP charge and critical. Init computes each character stat from the
 * master character's min, max and exponent at the given level, against the enhancement level cap.
 * Each weapon stat is computed the same way from the master weapon, and the totals row adds the
 * weapon value to the character value per stat. Every value uses the N0 format, so large numbers
 * get group separators.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSCharaStatusDetailWidget : Widget
	{
		public UIImage bg;
		public RectTransform lines;
		/// <summary>
		/// Value labels for the five rows. Init fills all of them and leaves the row and column
		/// labels untouched.
		/// </summary>
		public UIText totalParameterCriticalValue;
		public UIText totalParameterSpChargeValue;
		public UIText totalParameterDefenseValue;
		public UIText totalParameterAttackValue;
		public UIText totalParameterHpValue;
		public UIText totalParameterLabel;
		public RectTransform totalParameter;
		public UIText weaponSkillParameterCriticalValue;
		public UIText weaponSkillParameterSpChargeValue;
		public UIText weaponSkillParameterDefenseValue;
		public UIText weaponSkillParameterAttackValue;
		public UIText weaponSkillParameterHpValue;
		public UIText weaponSkillParameterLabel;
		public RectTransform weaponSkillParameter;
		public UIText weaponParameterCriticalValue;
		public UIText weaponParameterSpChargeValue;
		public UIText weaponParameterDefenseValue;
		public UIText weaponParameterAttackValue;
		public UIText weaponParameterHpValue;
		public UIText weaponParameterLabel;
		public RectTransform weaponParameter;
		public UIText charaSkillParameterCriticalValue;
		public UIText charaSkillParameterSpChargeValue;
		public UIText charaSkillParameterDefenseValue;
		public UIText charaSkillParameterAttackValue;
		public UIText charaSkillParameterHpValue;
		public UIText charaSkillParameterLabel;
		public RectTransform charaSkillParameter;
		public UIText charaParameterCriticalValue;
		public UIText charaParameterSpChargeValue;
		public UIText charaParameterDefenseValue;
		public UIText charaParameterAttackValue;
		public UIText charaParameterHpValue;
		public UIText charaParameterLabel;
		public RectTransform charaParameter;
		public UIText criticalLabel;
		public UIText spChargeLabel;
		public UIText defenseLabel;
		public UIText attackLabel;
		public UIText hpLabel;
		public RectTransform labels;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		/// <summary>
		/// Character and weapon stats are computed at the given levels, as the character detail
		/// shows them.
		/// </summary>
		public void Init(Jalsato.Service.Noraneco.Master.Object.Element masterObject, int level, int masterWeaponId, int weaponLevel)
		{
			// masterWeaponId must exist in the weapon master, because its maxLevel is read right
			// away.
			Jalsato.Service.Noraneco.Master.Weapon.Element masterWeapon = Jalsato.Service.Noraneco.Master.Weapon.Get(masterWeaponId);
			// The character's level cap comes from its enhancement data, not from a field on the
			// master object.
			int maxLevel = masterObject.GetCharacterEnhancement().GetLevelMax();
			int weaponMaxLevel = masterWeapon.maxLevel;
			// Each stat curve takes the level, the cap, the stat's minimum and maximum, and an
			// exponent, so one helper serves both character and weapon stats.
			int charaHp = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(level, maxLevel, masterObject.hpMin, masterObject.hpMax, masterObject.hpExponent);
			int charaAttack = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(level, maxLevel, masterObject.attackMin, masterObject.attackMax, masterObject.attackExponent);
			int charaDefense = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(level, maxLevel, masterObject.defenseMin, masterObject.defenseMax, masterObject.defenseExponent);
			int charaSpCharge = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(level, maxLevel, masterObject.spChargeMin, masterObject.spChargeMax, masterObject.spChargeExponent);
			int charaCritical = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(level, maxLevel, masterObject.criticalMin, masterObject.criticalMax, masterObject.criticalExponent);
			// The weapon master supplies curves for attack, defense and critical only. Its HP and
			// SP charge are held at 0 below.
			int weaponAttack = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(weaponLevel, weaponMaxLevel, masterWeapon.attackMin, masterWeapon.attackMax, masterWeapon.attackExponent);
			int weaponDefense = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(weaponLevel, weaponMaxLevel, masterWeapon.defenseMin, masterWeapon.defenseMax, masterWeapon.defenseExponent);
			int weaponCritical = (int)Jalsato.Service.Noraneco.GameData.Utils.CalculateLevelParameter(weaponLevel, weaponMaxLevel, masterWeapon.criticalMin, masterWeapon.criticalMax, masterWeapon.criticalExponent);
			// Both skill rows are fixed at zero, so they show 0 for every stat and add nothing to
			// the totals.
			int charaSkillHp = 0;
			int charaSkillAttack = 0;
			int charaSkillDefense = 0;
			int charaSkillSpCharge = 0;
			int charaSkillCritical = 0;
			int weaponHp = 0;
			int weaponSpCharge = 0;
			int weaponSkillHp = 0;
			int weaponSkillAttack = 0;
			int weaponSkillDefense = 0;
			int weaponSkillSpCharge = 0;
			int weaponSkillCritical = 0;
			this.charaParameterHpValue.text = charaHp.ToString("N0");
			this.charaParameterAttackValue.text = charaAttack.ToString("N0");
			this.charaParameterDefenseValue.text = charaDefense.ToString("N0");
			this.charaParameterSpChargeValue.text = charaSpCharge.ToString("N0");
			this.charaParameterCriticalValue.text = charaCritical.ToString("N0");
			this.charaSkillParameterHpValue.text = charaSkillHp.ToString("N0");
			this.charaSkillParameterAttackValue.text = charaSkillAttack.ToString("N0");
			this.charaSkillParameterDefenseValue.text = charaSkillDefense.ToString("N0");
			this.charaSkillParameterSpChargeValue.text = charaSkillSpCharge.ToString("N0");
			this.charaSkillParameterCriticalValue.text = charaSkillCritical.ToString("N0");
			this.weaponParameterHpValue.text = weaponHp.ToString("N0");
			this.weaponParameterAttackValue.text = weaponAttack.ToString("N0");
			this.weaponParameterDefenseValue.text = weaponDefense.ToString("N0");
			this.weaponParameterSpChargeValue.text = weaponSpCharge.ToString("N0");
			this.weaponParameterCriticalValue.text = weaponCritical.ToString("N0");
			this.weaponSkillParameterHpValue.text = weaponSkillHp.ToString("N0");
			this.weaponSkillParameterAttackValue.text = weaponSkillAttack.ToString("N0");
			this.weaponSkillParameterDefenseValue.text = weaponSkillDefense.ToString("N0");
			this.weaponSkillParameterSpChargeValue.text = weaponSkillSpCharge.ToString("N0");
			this.weaponSkillParameterCriticalValue.text = weaponSkillCritical.ToString("N0");
			// Totals add character and weapon values. HP and SP charge equal the character's
			// alone, since the weapon adds 0 there. For example, attack 1,200 plus weapon attack
			// 350 shows 1,550.
			int totalHp = charaHp;
			int totalAttack = charaAttack + weaponAttack;
			int totalDefense = charaDefense + weaponDefense;
			int totalSpCharge = charaSpCharge;
			int totalCritical = charaCritical + weaponCritical;
			this.totalParameterHpValue.text = totalHp.ToString("N0");
			this.totalParameterAttackValue.text = totalAttack.ToString("N0");
			this.totalParameterDefenseValue.text = totalDefense.ToString("N0");
			this.totalParameterSpChargeValue.text = totalSpCharge.ToString("N0");
			this.totalParameterCriticalValue.text = totalCritical.ToString("N0");
		}
	}
}
