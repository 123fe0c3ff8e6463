/*
 * Fills the weapon evolution confirmation modal. It lists the required materials with owned versus
 * required counts, compares the current stats with the evolved weapon's values at level 1, and
 * shows required versus owned SC. Rarity is rendered as star widths before and after. Init reads
 * the player's material collection and SC from GameDataManager, and looks up the evolved weapon
 * through the master wrapper using evolveToMasterWeaponId.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Master;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

//****************************************************************
// 武器覚醒確認ウィンドウM
//****************************************************************
namespace Jalsato.Service.Noraneco
{
	public class ModalWindowMWeaponEvolutionConfirmWidget : Widget
	{
		// inspector variables
		public CommonButtonWidget cancel;
		public CommonButtonWidget evolve;
		public RectTransform buttons;
		public UIImage footerLine;
		public UIText attention;
		public UIText description;
		public UIText possessionScValue;
		public UIText possessionScLabel;
		public RectTransform possessionSc;
		public UIText requireScValue;
		public UIText requireScLabel;
		public RectTransform requireSc;
		public UIImage materialBg;
		public RectTransform material3;
		public RectTransform material2;
		public UIText materialNum1;
		public CommonIconWidget materialIcon1;
		public RectTransform material1;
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
		public UIImage rareArrow;
		public UIImage rareStarBefore;
		public UIImage rareStarAfter;
		public RectTransform status;

		/// <summary>
		/// Material slots filled in order; unused ones are hidden after the loop.
		/// </summary>
		public UICharaUpgradeMaterialIcon[] icons;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void Init(IWeapon weapon)
		{
			// 加工材料
			var materials = weapon.my.GetMaterialsToEvolve();
			int index = 0;
			foreach (var pair in materials)
			{
				// Entries with a non-positive item id or quantity are ignored and consume no icon
				// slot.
				if (pair.Key <= 0 || pair.Value <= 0)
				{
					continue;
				}

				var icon = icons[index];
				icon.gameObject.SetActive(true);
				icon.icon.DisableTap();
				icon.icon.InitializeItemMode(pair.Key);

				IMaterial targetMaterial = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(pair.Key);
				int required = pair.Value;
				int have = targetMaterial.quantity;

				icon.quantity.enabled = true;
				// Quantity text shows owned against required for this material, formatted by
				// UIUtility.
				icon.quantity.text = UIUtility.GetQuantityFormatString(have, required);
				index++;
			}
			// Hides every slot past the last filled one. Example: two valid materials with four
			// icons hide slots 2 and 3.
			for (int i = index; i < icons.Length; i++)
			{
				icons[i].gameObject.SetActive(false);
			}
			
			var masterEvolvedWeapon = MasterWrapperBase<Master.Weapon, Master.Weapon.Element, int>.Get(weapon.masterWeapon.evolveToMasterWeaponId);
			// Stats after evolving are computed from the evolved weapon's min, max and exponent
			// curve, with 1.0 as the first argument, matching the after-level of 1 passed to
			// SetLevel.
			var afterAttack = Utils.CalculateLevelParameter(1.0, masterEvolvedWeapon.maxLevel, masterEvolvedWeapon.attackMin, masterEvolvedWeapon.attackMax, masterEvolvedWeapon.attackExponent);
			var afterDefense = Utils.CalculateLevelParameter(1.0, masterEvolvedWeapon.maxLevel, masterEvolvedWeapon.defenseMin, masterEvolvedWeapon.defenseMax, masterEvolvedWeapon.defenseExponent);
			var afterCritical = Utils.CalculateLevelParameter(1.0, masterEvolvedWeapon.maxLevel, masterEvolvedWeapon.criticalMin, masterEvolvedWeapon.criticalMax, masterEvolvedWeapon.criticalExponent);
			 
			
			// 強化値表示
			SetLevel(weapon.level, 1, weapon.masterWeapon.maxLevel);
			// The int casts truncate toward zero, e.g. 123.9 is shown as 123.
			SetAttackPoint(weapon.attack, (int)afterAttack);
			SetDefensePoint(weapon.defense, (int)afterDefense);
			SetCriticalPoint(weapon.critical, (int)afterCritical);
			
			// SC
			requireScValue.text = weapon.masterWeapon.evolveSc.ToString("N0"); // 材料のSC(masterより)
			// "N0" formats with group separators and no decimals for the current culture, e.g.
			// 12345 as "12,345" in English cultures.
			possessionScValue.text = GameDataManager.Instance.player.sc.amount.ToString("N0"); //所持SC

			// レアリティ
			SetRarity(rareStarBefore, weapon.masterWeapon.rarity);
			SetRarity(rareStarAfter, masterEvolvedWeapon.rarity);
		}

		/// <summary>
		/// The star image width is the large star width times rarity; only the width of sizeDelta
		/// changes. Example: rarity 4 gives four times starSizeL.x.
		/// </summary>
		public void SetRarity(UIImage image, int rariry)
		{
			var size = image.rectTransform.sizeDelta;
			size.x = CommonIconWidget.starSizeL.x * rariry;
			image.rectTransform.sizeDelta = size;
		}

		/// <summary>
		/// Only level and levelAfter are written to the labels.
		/// </summary>
		public void SetLevel(int level, int levelAfter, int maxLevel)
		{
			lvValue.text = level.ToString();
			lvResultValue.text = levelAfter.ToString();
		}
		
		public void SetAttackPoint(int attack, int attackAfter)
		{
			attackValue.text = attack.ToString();
			attackResultValue.text = attackAfter.ToString();
		}
		
		public void SetDefensePoint(int defense, int defenseAfter)
		{
			defenseValue.text = defense.ToString();
			defenseResultValue.text = defenseAfter.ToString();
		}
		
		public void SetCriticalPoint(int critical, int criticalAfter)
		{
			criticalValue.text = critical.ToString();
			criticalResultValue.text = criticalAfter.ToString();
		}
	}
}
