/*
 * Builds the awakening-choice modal for one character. Each of the five parameter rows shows
 * either an "already" image or a "yet" image, and a separate marker on the row for the chosen
 * parameter. A localized description names that parameter. One item row per required material
 * shows the owned and required counts and a button that passes the material's master item id to
 * onSelect. Rows are filled in order from limiBreakItems, and the remaining rows are hidden, so
 * Init can be called again on the same instance.
 */
using System;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSLimitBreakSelectWidget : Jalsato.Service.Common.Widget
	{
		public Jalsato.Service.Common.UIImage materialListBg;

		public CommonButtonWidget select3;

		public Jalsato.Service.Common.UIText material3Num;

		public CommonIconWidget material3Icon;

		public UnityEngine.RectTransform selectMaterial3;

		public CommonButtonWidget select2;

		public Jalsato.Service.Common.UIText material2Num;

		public CommonIconWidget material2Icon;

		public UnityEngine.RectTransform selectMaterial2;

		public CommonButtonWidget select1;

		public Jalsato.Service.Common.UIText material1Num;

		public CommonIconWidget material1Icon;

		public UnityEngine.RectTransform selectMaterial1;

		public Jalsato.Service.Common.UIText description;

		public Jalsato.Service.Common.UIImage criLimitYet;

		public Jalsato.Service.Common.UIImage criLimitAlready;

		public Jalsato.Service.Common.UIImage criLimitSelected;

		public Jalsato.Service.Common.UIText label;

		public Jalsato.Service.Common.UIImage spcLimitYet;

		public Jalsato.Service.Common.UIImage spcLimitAlready;

		public Jalsato.Service.Common.UIImage spcLimitSelected;

		public Jalsato.Service.Common.UIText spcLabel;

		public Jalsato.Service.Common.UIImage defLimitYet;

		public Jalsato.Service.Common.UIImage defLimitAlready;

		public Jalsato.Service.Common.UIImage defLimitSelected;

		public Jalsato.Service.Common.UIText defLabel;

		public Jalsato.Service.Common.UIImage atkLimitYet;

		public Jalsato.Service.Common.UIImage atkLimitAlready;

		public Jalsato.Service.Common.UIImage atkLimitSelected;

		public Jalsato.Service.Common.UIText atkLabel;

		public Jalsato.Service.Common.UIImage hpLimitYet;

		public Jalsato.Service.Common.UIImage hpLimitAlready;

		public Jalsato.Service.Common.UIImage hpLimitSelected;

		public Jalsato.Service.Common.UIText hpLabel;

		public UnityEngine.RectTransform limitIcon;

		/// <summary>
		/// Row pool filled from index 0. It must hold at least as many rows as the
		/// required-material dictionary has entries, because the loop indexes it without a bounds
		/// check.
		/// </summary>
		public UICharaUpgradeLimiBreakItem[] limiBreakItems;

		public void OnEntryAnimation()
		{
			// GetComponent looks up an Animator on this GameObject each call and plays the named
			// state from its start.
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(Jalsato.Service.Noraneco.GameData.ICharacter chara, Jalsato.Service.Noraneco.GameData.Player.CharacterParameter parameter, System.Action<int> onSelect)
		{
			// A row counts as unlocked only when its counter is above zero; zero or a negative
			// value shows the "yet" image (set below as the inverse).
			this.hpLimitAlready.enabled = (chara.hpAwakeningUnlocked > 0);
			this.atkLimitAlready.enabled = (chara.attackAwakeningUnlocked > 0);
			this.defLimitAlready.enabled = (chara.defenseAwakeningUnlocked > 0);
			this.spcLimitAlready.enabled = (chara.spChargeAwakeningUnlocked > 0);
			this.criLimitAlready.enabled = (chara.criticalAwakeningUnlocked > 0);
			// The selected marker is independent of the unlocked state, so a row can show both. If
			// parameter matches none of the five values, no marker is shown.
			this.hpLimitSelected.enabled = (parameter == Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Hp);
			this.atkLimitSelected.enabled = (parameter == Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Attack);
			this.defLimitSelected.enabled = (parameter == Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Defense);
			this.spcLimitSelected.enabled = (parameter == Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.SpCharge);
			this.criLimitSelected.enabled = (parameter == Jalsato.Service.Noraneco.GameData.Player.CharacterParameter.Critical);
			// Each Yet image is the negation of its Already image, so exactly one of the two is
			// visible per row.
			this.hpLimitYet.enabled = !this.hpLimitAlready.enabled;
			this.atkLimitYet.enabled = !this.atkLimitAlready.enabled;
			this.defLimitYet.enabled = !this.defLimitAlready.enabled;
			this.spcLimitYet.enabled = !this.spcLimitAlready.enabled;
			this.criLimitYet.enabled = !this.criLimitAlready.enabled;
			string format = Jalsato.Service.Noraneco.Master.MasterText.Localize("ui_description_awakening_select");
			string pamemeterShortName = UIUtility.GetPamemeterShortName(parameter);
			// The localized format receives the parameter's short name as argument 0.
			this.description.text = string.Format(format, pamemeterShortName);
			// Maps master item id to required quantity. Rows appear in the dictionary's
			// enumeration order.
			System.Collections.Generic.Dictionary<int, int> requiredMaterialToAwake = chara.masterEnhancement.GetRequiredMaterialToAwake();
			int num = 0;
			foreach (System.Collections.Generic.KeyValuePair<int, int> current in requiredMaterialToAwake)
			{
				int key = current.Key;
				int value = current.Value;
				UICharaUpgradeLimiBreakItem uICharaUpgradeLimiBreakItem = this.limiBreakItems[num];
				uICharaUpgradeLimiBreakItem.gameObject.SetActive(true);
				// The result is dereferenced without a null check, so the collection is expected
				// to return an entry for every required id.
				Jalsato.Service.Noraneco.GameData.IMaterial iMaterial = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(key);
				int quantity = iMaterial.quantity;
				uICharaUpgradeLimiBreakItem.quantity.text = UIUtility.GetQuantityFormatString(quantity, value);
				uICharaUpgradeLimiBreakItem.icon.InitializeItemMode(key);
				// The button is enabled only when owned is at least required. For example, 3 owned
				// of 5 disables it, and 5 of 5 enables it.
				if (quantity < value)
				{
					uICharaUpgradeLimiBreakItem.button.Disable(false);
				}
				else
				{
					uICharaUpgradeLimiBreakItem.button.Enable(false);
				}
				// key is declared inside the loop, so each closure sends its own row's id.
				// Assigning with = replaces any handler from an earlier Init instead of stacking
				// handlers.
				uICharaUpgradeLimiBreakItem.button.button.onUpAction = delegate
				{
					onSelect.Invoke(key);
				};
				num++;
			}
			// Hides rows left over from a previous call with more materials.
			for (int i = num; i < this.limiBreakItems.Length; i++)
			{
				this.limiBreakItems[i].gameObject.SetActive(false);
			}
		}
	}
}
