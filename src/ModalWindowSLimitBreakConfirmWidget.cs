/*
 * Fills a limit-break confirmation for one character and one chosen parameter. Init checks five
 * stats: HP, attack, defense, SP charge and critical. A stat shows the "already" marker when its
 * awakening unlock count is at least 1, and the "yet" marker where "already" is off. The chosen
 * stat is highlighted. Init then writes a localized description with the parameter's short name,
 * and shows the held count of the given material against the required count.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSLimitBreakConfirmWidget : Widget
	{
		// ボタン
		public CommonButtonWidget ok;
		public CommonButtonWidget cancel;

		// フッター
		public UIImage footerLine;
		public UIText materialNum;
		public CommonIconWidget materialIcon;
		public RectTransform selectMaterial;

		public UIText description;

		// クリティカルの限界突破可能状況
		public UIImage criLimitYet;
		public UIImage criLimitAlready;
		public UIImage criLimitSelected;
		public UIText label;

		// 特攻の限界突破可能状況
		public UIImage spcLimitYet;
		public UIImage spcLimitAlready;
		public UIImage spcLimitSelected;
		public UIText spcLabel;

		// 防御の限界突破可能状況
		public UIImage defLimitYet;
		public UIImage defLimitAlready;
		public UIImage defLimitSelected;
		public UIText defLabel;

		// 攻撃の限界突破可能状況
		public UIImage atkLimitYet;
		public UIImage atkLimitAlready;
		public UIImage atkLimitSelected;
		public UIText atkLabel;

		// HPの限界突破可能状況
		public UIImage hpLimitYet;
		public UIImage hpLimitAlready;
		public UIImage hpLimitSelected;
		public UIText hpLabel;

		// 選択されたのLimitIcon
		public RectTransform limitIcon;

		public UICharaUpgradeLimiBreakItem limiBreakItem;

		public void OnEntryAnimation()
		{
			GetComponent<Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		// 初期化 
		public void Init(ICharacter chara, Player.CharacterParameter parameter, int masterItemId)
		{
			// E.g. hpAwakeningUnlocked 0 turns the marker off and the yet marker on; 2 turns it
			// on.
			hpLimitAlready.enabled = (1 <= chara.hpAwakeningUnlocked);
			atkLimitAlready.enabled = (1 <= chara.attackAwakeningUnlocked);
			defLimitAlready.enabled = (1 <= chara.defenseAwakeningUnlocked);
			spcLimitAlready.enabled = (1 <= chara.spChargeAwakeningUnlocked);
			criLimitAlready.enabled = (1 <= chara.criticalAwakeningUnlocked);

			// 突破可能な上昇値の表示
			hpLimitSelected.enabled = (parameter == Player.CharacterParameter.Hp);
			atkLimitSelected.enabled = (parameter == Player.CharacterParameter.Attack);
			defLimitSelected.enabled = (parameter == Player.CharacterParameter.Defense);
			spcLimitSelected.enabled = (parameter == Player.CharacterParameter.SpCharge);
			criLimitSelected.enabled = (parameter == Player.CharacterParameter.Critical);

			// 突破しているので非表示
			hpLimitYet.enabled = (!hpLimitAlready.enabled);
			atkLimitYet.enabled = (!atkLimitAlready.enabled);
			defLimitYet.enabled = (!defLimitAlready.enabled);
			spcLimitYet.enabled = (!spcLimitAlready.enabled);
			criLimitYet.enabled = (!criLimitAlready.enabled);

			// アイテム使用の説明文
			string descriptionText = MasterText.Localize("ui_description_awakening_confirm");
			string typeName = UIUtility.GetPamemeterShortName(parameter);
			description.text = string.Format(descriptionText, typeName);

			// 突破アイテムの個数
			int necessaryQuantity = 0;
			// Linear search for the entry keyed by masterItemId; if none matches, the required
			// count stays 0.
			var requiredMaterialToAwake = chara.masterEnhancement.GetRequiredMaterialToAwake();
			foreach(var material in requiredMaterialToAwake)
			{
				if (material.Key == masterItemId)
				{
					necessaryQuantity = material.Value;
					break;
				}
			}

			UICharaUpgradeLimiBreakItem limiBreak = this.limiBreakItem;
			limiBreak.gameObject.SetActive(true);
			var m = GameDataManager.Instance.player.materialCollection.TryGetByMasterItemId(masterItemId);
			int quantity = m.quantity;
			// The held count from the player's material collection comes first and the required
			// count second.
			limiBreak.quantity.text = UIUtility.GetQuantityFormatString(quantity, necessaryQuantity);
			// The icon uses the same item id as the count lookup.
			limiBreak.icon.InitializeItemMode(masterItemId);
		}
	}
}
