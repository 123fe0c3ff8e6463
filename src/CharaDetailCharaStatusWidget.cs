/*
 * Shows a character detail card with a status view and a skill view, switched by two buttons.
 * Three Init overloads feed one another. The ICharacter one passes live values and counts unlocked
 * awakenings. The master-data one derives every stat from levels and passes zero awakenings. Both
 * end in the full overload, which fills the texts and icons and resets to the status view. It also
 * keeps the master object, levels and weapon id so the two info buttons can open modal windows for
 * the same character.
 */
using UnityEngine;
using System;
using Jalsato.Service.Common;
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class CharaDetailCharaStatusWidget : Widget
	{
		public UIImage rareStar;
		public RectTransform frame;
		public UIText onSkillLabel;
		public UIImage onSkill;
		public UIText switchSkillLabel;
		public UIButton switchSkill;
		public UIText onStatusLabel;
		public UIImage onStatus;
		public UIText switchStatusLabel;
		public UIButton switchStatus;
		public RectTransform switchButton;
		public UIImage statusBg;
		public UIText weaponName;
		public CommonIconWidget weaponIcon;
		public UIText costValue;
		public UIText costLabel;
		public UIText criticalValue;
		public UIText criticalLabel;
		public UIText spChargeValue;
		public UIText spChargeLabel;
		public UIText defenseValue;
		public UIText defenseLabel;
		public UIText attackValue;
		public UIText attackLabel;
		public UIText hpValue;
		public UIText hpLabel;
		public UIImage limit4;
		public UIImage limit3;
		public UIImage limit2;
		public UIImage limit1;
		public UIText limitLabel;
		public UIText lvValue;
		public UIText evolutionDisableLabel;
		public UIImage evolutionDisable;
		public UIText evolutionEnableLabel;
		public UIImage evolutionEnable;
		public CommonButtonWidget charaStatusInfo;
		public RectTransform status;
		public UIText charaPassiveSkillName;
		public UIText charaPassiveSkillLabel;
		public UIText charaActiveSkillName;
		public UIText charaActiveSkillLabel;
		public UIText charaSpecialAttackName;
		public UIImage activeSkillElement;
		public CommonButtonWidget charaSkillInfo;
		public RectTransform skill;
		public UIImage[] limitBreakOnIcons;

		/// <summary>
		/// Kept from the last full Init so the info buttons can rebuild the same character in their
		/// modal windows.
		/// </summary>
		private Master.Object.Element masterObject;

		private int level;

		private int activeSkillLevel;

		private int passiveSkillLevel;

		private int masterWeaponId;

		private int weaponLevel;

		/// <summary>
		/// Each nonzero awakening flag counts one, giving 0 to 5, which the limit-break icons show.
		/// The weapon's live attack, defense and critical are passed separately and added to the
		/// character's stats by the full overload.
		/// </summary>
		public void Init(ICharacter character)
		{
			int awakeCount = ((character.hpAwakeningUnlocked != 0) ? 1 : 0) + ((character.attackAwakeningUnlocked != 0) ? 1 : 0) + ((character.defenseAwakeningUnlocked != 0) ? 1 : 0) + ((character.spChargeAwakeningUnlocked != 0) ? 1 : 0) + ((character.criticalAwakeningUnlocked != 0) ? 1 : 0);
			Init(character.masterObject, character.level, character.GetLevelMax(), character.hp, character.attack, character.defense, character.spCharge, character.critical, character.activeSkillLevel, character.passiveSkillLevel, awakeCount, character.weapon.masterWeapon.id, character.weapon.level, character.weapon.attack, character.weapon.defense, character.weapon.critical);
		}

		/// <summary>
		/// Derives stats from master curves, not live data. Character stats use level against the
		/// character's max level, and weapon stats use weaponLevel against the weapon's maxLevel.
		/// Each result is truncated to int.
		/// </summary>
		public void Init(Master.Object.Element masterObject, int level, int activeSkillLevel, int passiveSkillLevel, int masterWeaponId, int weaponLevel)
		{
			Master.Weapon.Element element = MasterWrapperBase<Master.Weapon, Master.Weapon.Element, int>.Get(masterWeaponId);
			int levelMax = masterObject.GetCharacterEnhancement().GetLevelMax();
			int maxLevel = element.maxLevel;
			int hp = (int)Utils.CalculateLevelParameter(level, levelMax, masterObject.hpMin, masterObject.hpMax, masterObject.hpExponent);
			int attack = (int)Utils.CalculateLevelParameter(level, levelMax, masterObject.attackMin, masterObject.attackMax, masterObject.attackExponent);
			int defense = (int)Utils.CalculateLevelParameter(level, levelMax, masterObject.defenseMin, masterObject.defenseMax, masterObject.defenseExponent);
			int spCharge = (int)Utils.CalculateLevelParameter(level, levelMax, masterObject.spChargeMin, masterObject.spChargeMax, masterObject.spChargeExponent);
			int critical = (int)Utils.CalculateLevelParameter(level, levelMax, masterObject.criticalMin, masterObject.criticalMax, masterObject.criticalExponent);
			int weaponAttack = (int)Utils.CalculateLevelParameter(weaponLevel, maxLevel, element.attackMin, element.attackMax, element.attackExponent);
			int weaponDefense = (int)Utils.CalculateLevelParameter(weaponLevel, maxLevel, element.defenseMin, element.defenseMax, element.defenseExponent);
			int weaponCritical = (int)Utils.CalculateLevelParameter(weaponLevel, maxLevel, element.criticalMin, element.criticalMax, element.criticalExponent);
			// Master-only data carries no awakenings, so no limit-break icons are lit.
			Init(masterObject, level, levelMax, hp, attack, defense, spCharge, critical, activeSkillLevel, passiveSkillLevel, 0, masterWeaponId, weaponLevel, weaponAttack, weaponDefense, weaponCritical);
		}

		public void Init(Master.Object.Element masterObject, int level, int maxLevel, int hp, int attack, int defense, int spCharge, int critical, int activeSkillLevel, int passiveSkillLevel, int awakeCount, int masterWeaponId, int weaponLevel, int weaponAttack, int weaponDefense, int weaponCritical)
		{
			this.masterObject = masterObject;
			this.level = level;
			this.activeSkillLevel = activeSkillLevel;
			this.passiveSkillLevel = passiveSkillLevel;
			this.masterWeaponId = masterWeaponId;
			this.weaponLevel = weaponLevel;
			Master.Weapon.Element element = MasterWrapperBase<Master.Weapon, Master.Weapon.Element, int>.Get(masterWeaponId);
			// Handlers are assigned, not added, so calling Init again replaces them instead of
			// stacking them.
			switchSkill.onUpAction = ShowSkill;
			switchStatus.onUpAction = ShowStatus;
			// Only the current level is coloured: level 20 of 80 gives a light-yellow "Lv.20"
			// followed by "/80".
			lvValue.text = string.Format("{0}/{1}", UIUtility.AddColorTag("Lv." + level, UIUtility.UIColor_LightYellow), maxLevel);
			SetLimitBreakCount(awakeCount);
			SetRarity(masterObject.rarity);
			hpValue.text = hp.ToString("N0");
			// Attack, defense and critical add the weapon's value; HP and SP charge have no weapon
			// part.
			attackValue.text = (attack + weaponAttack).ToString("N0");
			defenseValue.text = (defense + weaponDefense).ToString("N0");
			spChargeValue.text = spCharge.ToString("N0");
			criticalValue.text = (critical + weaponCritical).ToString("N0");
			weaponIcon.InitializeWeaponMode(masterWeaponId);
			weaponIcon.ShowLevel(weaponLevel, element.maxLevel);
			weaponIcon.DisableTap();
			weaponName.text = MasterText.Localize(element.name);
			costValue.text = masterObject.cost.ToString();
			// An evolve target id of 0 means no evolution, which shows the disabled marker
			// instead.
			bool canEvolve = masterObject.evolveToMasterObjectId != 0;
			evolutionDisable.gameObject.SetActive(!canEvolve);
			evolutionEnable.gameObject.SetActive(canEvolve);
			charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName(masterObject, activeSkillLevel);
			charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(masterObject, level, passiveSkillLevel);
			charaSpecialAttackName.text = UIUtility.GetCharacterSpacialAttackName(masterObject);
			activeSkillElement.imageName = UIUtility.GetElementIconImageName(masterObject.element, "XS");
			activeSkillElement.Initialize();
			charaSkillInfo.button.onUpAction = ShowCharaSkillInfo;
			charaStatusInfo.button.onUpAction = ShowCharaStatusInfo;
			ShowStatus();
		}

		private void SetRarity(int value)
		{
			Vector2 sizeDelta = rareStar.rectTransform.sizeDelta;
			// Stretches one star image to 68 units per star, so rarity 4 gives a width of 272.
			sizeDelta.x = (float)value * 68f;
			rareStar.rectTransform.sizeDelta = sizeDelta;
		}

		private void SetLimitBreakCount(int value)
		{
			// Lights the first value icons: a value of 2 enables icons 0 and 1.
			for (int i = 0; i < limitBreakOnIcons.Length; i++)
			{
				limitBreakOnIcons[i].enabled = i < value;
			}
		}

		private void ShowStatus()
		{
			status.gameObject.SetActive(value: true);
			skill.gameObject.SetActive(value: false);
			switchStatus.gameObject.SetActive(value: false);
			switchSkill.gameObject.SetActive(value: true);
			onSkill.gameObject.SetActive(value: false);
			onStatus.gameObject.SetActive(value: true);
		}

		private void ShowSkill()
		{
			status.gameObject.SetActive(value: false);
			skill.gameObject.SetActive(value: true);
			switchStatus.gameObject.SetActive(value: true);
			switchSkill.gameObject.SetActive(value: false);
			onSkill.gameObject.SetActive(value: true);
			onStatus.gameObject.SetActive(value: false);
		}

		private void ShowCharaStatusInfo()
		{
			ModalWindowSController modalWindowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
			// Raises the modal's canvas to sorting order 9012 so it draws above canvases with a
			// lower order.
			modalWindowSController.GetComponent<Canvas>().sortingOrder = 9012;
			modalWindowSController.SetCharaStatusDetailMode(masterObject, level, masterWeaponId, weaponLevel);
		}

		private void ShowCharaSkillInfo()
		{
			ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
			modalWindowMController.GetComponent<Canvas>().sortingOrder = 9012;
			modalWindowMController.SetCharaSkillDetailMode(masterObject, level, activeSkillLevel, passiveSkillLevel, delegate
			{
			});
		}
	}
}
