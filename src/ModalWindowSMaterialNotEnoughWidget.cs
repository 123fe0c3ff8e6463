/*
 * Shows the materials needed to raise one character parameter by a single level, with owned and
 * required counts for each. Only the parameter named by parameter uses the passed level plus one;
 * the other four use the character's stored levels. Rows come from the items pool in order, extras
 * are hidden, and the ok button is not wired here.
 */
using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSMaterialNotEnoughWidget : Jalsato.Service.Common.Widget
	{
		public CommonButtonWidget ok;

		public Jalsato.Service.Common.UIImage footerLine;

		public Jalsato.Service.Common.UIImage materialBg;

		public UnityEngine.RectTransform material3;

		public UnityEngine.RectTransform material2;

		public Jalsato.Service.Common.UIText materialNum1;

		public CommonIconWidget materialIcon1;

		public UnityEngine.RectTransform material1;

		public UnityEngine.RectTransform materials;

		public Jalsato.Service.Common.UIText description;

		public UICharaUpgradeMaterialIcon[] items;

		public void OnEntryAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(Jalsato.Service.Noraneco.GameData.ICharacter character, Jalsato.Service.Noraneco.GameData.Player.CharacterParameter parameter, int attackLevel, int defenseLevel, int hpLevel, int spChargeLevel, int criticalLevel)
		{
			// For example, with parameter Attack and attackLevel 4, the request uses 5 for attack
			// and character.defenseLevel, hpLevel and the rest as stored. The level arguments for
			// unselected parameters are ignored.
			System.Collections.Generic.Dictionary<int, int> requiredMaterialsToLevelUp = character.my.GetRequiredMaterialsToLevelUp(parameter.Equals(Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Attack) ? (attackLevel + 1) : character.attackLevel, parameter.Equals(Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Defense) ? (defenseLevel + 1) : character.defenseLevel, parameter.Equals(Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Hp) ? (hpLevel + 1) : character.hpLevel, parameter.Equals(Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.SpCharge) ? (spChargeLevel + 1) : character.spChargeLevel, parameter.Equals(Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Critical) ? (criticalLevel + 1) : character.criticalLevel);
			int num = 0;
			foreach (System.Collections.Generic.KeyValuePair<int, int> current in requiredMaterialsToLevelUp)
			{
				// Materials beyond the pool size are not shown. For example, 4 materials with 3
				// slots display only the first 3.
				if (num >= this.items.Length)
				{
					break;
				}
				UICharaUpgradeMaterialIcon uICharaUpgradeMaterialIcon = this.items[num];
				uICharaUpgradeMaterialIcon.icon.InitializeItemMode(current.Key);
				// Icons here are display-only, so tapping them is turned off.
				uICharaUpgradeMaterialIcon.icon.DisableTap();
				uICharaUpgradeMaterialIcon.gameObject.SetActive(true);
				// Dereferenced directly, so a material entry must exist for each required id.
				Jalsato.Service.Noraneco.GameData.IMaterial iMaterial = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(current.Key);
				int quantity = iMaterial.quantity;
				int value = current.Value;
				uICharaUpgradeMaterialIcon.quantity.text = UIUtility.GetQuantityFormatString(quantity, value);
				num++;
			}
			// Hides slots left over from a previous call.
			for (int i = num; i < this.items.Length; i++)
			{
				this.items[i].gameObject.SetActive(false);
			}
		}
	}
}
