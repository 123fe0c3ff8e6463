/*
 * Shows a confirmation dialog for combining material weapons into a target weapon. Init rebuilds
 * one icon per material from a hidden template, shows the player's SC beside the SC the combine
 * costs, and previews the level and stats the weapon would reach. That level comes from
 * GetWeaponLevelByExp, given current plus devoted experience. The same level feeds SetLevel and
 * the attack, defense and critical setters. Each setter shows the before value and reveals the
 * after value and arrow only when the stat rises.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMWeaponUpgradeConfirmWidget : Widget
	{
		public CommonButtonWidget no;
		public CommonButtonWidget yes;
		public RectTransform buttons;
		public UIImage footerLine;
		public UIText description;
		public UIText possessionScValue;
		public UIText possessionScLabel;
		public RectTransform possessionSc;
		public UIText requireScValue;
		public UIText requireScLabel;
		public RectTransform requireSc;
		public UIImage materialBg;
		public CommonIconWidget materialIcon9;
		public CommonIconWidget materialIcon8;
		public CommonIconWidget materialIcon7;
		public CommonIconWidget materialIcon6;
		public CommonIconWidget materialIcon5;
		public CommonIconWidget materialIcon4;
		public CommonIconWidget materialIcon3;
		public CommonIconWidget materialIcon2;
		public CommonIconWidget materialIcon1;
		public RectTransform materials;
		public UIText criticalResultValue;
		public UIImage criticalArrow;
		public UIText criticalValue;
		public UIText criticalLabel;
		public UIText defenseResultValue;
		public UIImage defenseArrow;
		public UIText defenseValue;
		public UIText defenseLabel;
		public UIText attackResultValue;
		public UIImage attackArrow;
		public UIText attackValue;
		public UIText attackLabel;
		public UIText lvResultValue;
		public UIImage lvArrow;
		public UIText lvValue;
		public UIText lvLabel;
		public RectTransform status;
		public CommonIconWidget iconBase;

		/// <summary>
		/// Icon clones made by the last Init call. The next call destroys them first, so repeated
		/// calls don't stack icons under materials.
		/// </summary>
		private List<CommonIconWidget> weaponIcons = new List<CommonIconWidget>();

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(IWeapon weapon, IWeapon[] composeMaterials)
		{
			for (int i = 0; i < this.weaponIcons.Count; i++)
			{
				UnityEngine.Object.Destroy(this.weaponIcons[i].gameObject);
			}
			this.weaponIcons.Clear();
			// The template stays hidden, and clones made from it while it is inactive start hidden
			// too. The loop below shows them.
			this.iconBase.gameObject.SetActive(false);
			for (int i = 0; i < composeMaterials.Length; i++)
			{
				GameObject iconObject = UnityEngine.Object.Instantiate(this.iconBase.gameObject);
				// Passing false keeps the template's local position, rotation and scale under the
				// new parent, rather than preserving its world placement.
				iconObject.transform.SetParent(this.materials.transform, false);
				CommonIconWidget icon = iconObject.GetComponent<CommonIconWidget>();
				this.weaponIcons.Add(icon);
			}
			// Icon i shows composeMaterials[i] with its level, and tapping it is disabled.
			for (int i = 0; i < this.weaponIcons.Count; i++)
			{
				this.weaponIcons[i].gameObject.SetActive(true);
				this.weaponIcons[i].InitializeWeaponMode(composeMaterials[i]);
				this.weaponIcons[i].ShowWeaponLevel(composeMaterials[i]);
				this.weaponIcons[i].DisableTap();
			}
			this.possessionScValue.text = GameDataManager.Instance.player.sc.amount.ToString("N0");
			this.requireScValue.text = weapon.my.GetScToCompose(composeMaterials).ToString("N0");
			// Experience after the combine is the weapon's current exp plus what the materials
			// would add, and the preview level is derived from this sum.
			int totalExp = weapon.exp + weapon.my.GetDevotedExpToCompose(composeMaterials);
			int weaponLevelByExp = GetWeaponLevelByExp(weapon, totalExp);
			SetLevel(weapon.level, weaponLevelByExp, weapon.masterWeapon.maxLevel);
			SetAttackPoint(weapon.GetAttackAtLevel(weapon.level), weapon.GetAttackAtLevel(weaponLevelByExp));
			SetDefensePoint(weapon.GetDefenseAtLevel(weapon.level), weapon.GetDefenseAtLevel(weaponLevelByExp));
			SetCriticalPoint(weapon.GetCriticalAtLevel(weapon.level), weapon.GetCriticalAtLevel(weaponLevelByExp));
		}

		/// <summary>
		/// Walks up from the current level and returns the first level whose next level needs more
		/// experience than exp. For example, at level 3 with max 5, exp 180, and 100 needed for
		/// level 4 and 250 for level 5, it returns 4. If exp meets every threshold, or the weapon
		/// is already at max, the result is maxLevel.
		/// </summary>
		private int GetWeaponLevelByExp(IWeapon weapon, int exp)
		{
			for (int i = weapon.level; i < weapon.masterWeapon.maxLevel; i++)
			{
				if (exp < weapon.my.GetRequiredExpToLevel(i + 1))
				{
					return i;
				}
			}
			return weapon.masterWeapon.maxLevel;
		}

		public void SetLevel(int level, int levelAfter, int maxLevel)
		{
			// With no gain, the value shows levelAfter over maxLevel, and the arrow and result
			// text are hidden.
			bool isLevelUp = level < levelAfter;
			if (isLevelUp)
			{
				this.lvValue.text = level.ToString();
				this.lvResultValue.text = levelAfter.ToString();
			}
			else
			{
				this.lvValue.text = string.Format("{0}/{1}", levelAfter, maxLevel);
			}
			this.lvResultValue.enabled = isLevelUp;
			this.lvArrow.enabled = isLevelUp;
		}

		public void SetAttackPoint(int attack, int attackAfter)
		{
			this.attackValue.text = attack.ToString();
			this.attackResultValue.text = attackAfter.ToString();
			// The after value is always written but only shown, with its arrow, when strictly
			// higher. The defense and critical setters follow the same rule.
			this.attackResultValue.enabled = (attack < attackAfter);
			this.attackArrow.enabled = (attack < attackAfter);
		}

		public void SetDefensePoint(int defense, int defenseAfter)
		{
			this.defenseValue.text = defense.ToString();
			this.defenseResultValue.text = defenseAfter.ToString();
			this.defenseResultValue.enabled = (defense < defenseAfter);
			this.defenseArrow.enabled = (defense < defenseAfter);
		}

		public void SetCriticalPoint(int critical, int criticalAfter)
		{
			this.criticalValue.text = critical.ToString();
			this.criticalResultValue.text = criticalAfter.ToString();
			this.criticalResultValue.enabled = (critical < criticalAfter);
			this.criticalArrow.enabled = (critical < criticalAfter);
		}
	}
}
