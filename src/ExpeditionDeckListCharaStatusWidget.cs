/*
 * Fills one character card in the expedition deck list. It shows name, level, rarity bar, stats,
 * weapon icon, skill names, portrait and an HP gauge, or an empty-slot state when given null. Init
 * stores the character, and the status/skill toggles and both skill-info popups read it later. The
 * status and skill panels share the frame, tab, name and level elements, and each toggle method
 * sets the full visibility state itself. Empty and filled cards can follow each other on the same
 * instance.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 遠征キャラクター状態一覧Widget
	/// </summary>
	public class ExpeditionDeckListCharaStatusWidget : Widget
	{
		public UIText emptyLabel;
		public RectTransform empty;
		public RectTransform tabFrame;
		public UIText onSkillLabel;
		public UIImage onSkill;
		public UIText switchSkillLabel;
		public UIButton switchSkill;
		public UIText onStatusLabel;
		public UIImage onStatus;
		public UIText switchStatusLabel;
		public UIButton switchStatus;
		public RectTransform switchButton;
		public RectTransform frame;
		public UIText weaponSkillName;
		public UIText weaponSkillLabel;
		public CommonButtonWidget weaponSkillInfo;
		public UIText charaPassiveSkillName;
		public UIText charaPassiveSkillLabel;
		public UIText charaActiveSkillName;
		public UIText charaActiveSkillLabel;
		public CommonButtonWidget charaSkillInfo;
		public RectTransform skill;
		
		public UIImage illustration;
		public UIImage hpGaugeBar;
		public UIGauge hpGauge;
		public CommonIconWidget weaponIcon;
		public UIImage rare;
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
		public RectTransform status;
		public UIText charaName;
		public UIText lvValue;
		public RectTransform lv;

		public UIText lvSkillValue;
		public UIText charaNameSkill;
		public UIText charaSpecialAttackName;
		public UIImage charaActiveSkillElementIcon;
		public UIButton charaDetail;

		/// <summary>
		/// Reassigned by every Init and null for an empty slot. The toggle methods return early
		/// when it is null, so the switch buttons do nothing on an empty card.
		/// </summary>
		Character character;

		/// <summary>
		/// キャラ情報状態更新
		/// </summary>
		public void Init (int index, Character chara)
		{
			// Assigned before the null check, so a card reused as empty forgets its previous
			// character.
			character	= chara;

			if (chara == null) {
				// キャラクタが居ない場合は、空状態を表示して処理終了
				ShowCharacterEmpty ();

				return;
			}

			SetCharaName (MasterText.Localize (chara.masterObject.name));
			SetRarity (chara.masterObject.rarity);
			SetLevel (chara.level);
			SetHp (chara.hp);
			// Shown attack is character plus weapon attack, so 120 + 35 displays 155. The other
			// stats are shown as stored. This line and the weapon lines below need chara.weapon to
			// be set.
			SetAttack (chara.attack + chara.weapon.attack);
			SetDefense (chara.defense);
			SetMpRecovery (chara.spCharge);
			SetCritical (chara.critical);

			weaponIcon.InitializeWeaponMode (chara.weapon.masterWeaponId);
			weaponIcon.ShowLevel (chara.weapon.level, chara.weapon.masterWeapon.maxLevel);
			
			// Info and switch handlers are only wired for a real character; the empty path returns
			// before reaching them.
			weaponSkillInfo.button.onUpAction = ShowWeaponSkillInfo;
			charaSkillInfo.button.onUpAction = ShowCharaSkillInfo;
			
			// 装備欄にキャラがいる場合キャラ情報表示、装備欄が空の場合は何も表示しない
			ShowCharacterStatus ();
			
			SetIllustration (chara.masterObjectId);

			// 他ウィジェットの表示を参考に、スキルとステータスで表示を切り替え
			switchSkill.onUpAction = ShowCharacterSkill;
			// The status panel shown above is the starting view; these buttons flip between it and
			// the skill panel.
			switchStatus.onUpAction = ShowCharacterStatus;
			
			charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName (chara.masterObject, chara.activeSkillLevel);
			charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames (chara.masterObject, chara.masterPassiveSkillIds.ToArray (), chara.passiveSkillLevel);
			charaSpecialAttackName.text = UIUtility.GetCharacterSpacialAttackName (chara.masterObject);
			weaponSkillName.text = UIUtility.GetWeaponPassiveSkillNames (chara.weapon.masterWeaponId, chara.weapon.skillLevel);
			
			// The weapon skill info button appears only when the weapon's master data has at least
			// one passive skill.
			weaponSkillInfo.gameObject.SetActive ((UIUtility.GetWeaponPassiveSkillCount (chara.weapon.masterWeapon) > 0));
			
			charaActiveSkillElementIcon.imageName	= UIUtility.GetElementIconImageName (chara.masterObject.element, "XS");
			charaActiveSkillElementIcon.Initialize (null);
			// A living character gets a white portrait and a green gauge at hp/hpMax; for example,
			// 300/1200 gives 0.25. An hpMax of zero leaves the gauge at 0 instead of dividing by
			// it. At hp 0 or below, the portrait is grayed out and the gauge is emptied.
			if (chara.hp > 0) {
				illustration.color	= UnityEngine.Color.white;
				if (chara.hpMax > 0) {
					hpGauge.value			= (float)chara.hp / (float)chara.hpMax;
					hpGauge.targetGraphic.color		= UnityEngine.Color.green;
				} else {
					hpGauge.value			= 0.0f;
				}
			} else {
				illustration.color		= UIUtility.GrayoutColor;
				hpGauge.value			= 0.0f;
			}
		}
		
		/// <summary>
		/// キャラクターの画像を設定
		/// </summary>
		void SetIllustration (int masterObjectId)
		{
			// The master object supplies the asset name, which is used both for the image name and
			// to build the asset bundle path the image is loaded from.
			string charaAssetName    	= MasterObject.GetAssetName (masterObjectId);
			string charaAssetPath    	= UIUtility.GetUICharacterThumbAssetBundlePath (charaAssetName);
			
			illustration.imageName      = string.Format ("charaThumb_{0:D3}", charaAssetName);
			illustration.LoadAssetBundleImage (charaAssetName, charaAssetPath);
		}
		
		/// <summary>
		/// キャラクターが装備されていない状態を表示
		/// </summary>
		void ShowCharacterEmpty ()
		{
			// Only the empty marker stays visible. Name and level are disabled as components
			// rather than deactivated, and ShowCharacterStatus and ShowCharacterSkill re-enable
			// them.
			empty.gameObject.SetActive (true);
			skill.gameObject.SetActive (false);
			status.gameObject.SetActive (false);
			frame.gameObject.SetActive (false);
			switchButton.gameObject.SetActive (false);
			charaName.enabled = false;
			lvValue.enabled = false;
			tabFrame.gameObject.SetActive (false);
		}
		
		/// <summary>
		/// キャラ能力を表示
		/// </summary>
		void ShowCharacterStatus ()
		{
			if (character == null) {
				return;
			}

			// Every element is set explicitly because a previous empty Init on the same card may
			// have hidden the frame, switch buttons and tab.
			frame.gameObject.SetActive (true);
			switchButton.gameObject.SetActive (true);

			onSkill.gameObject.SetActive (false);
			switchSkill.gameObject.SetActive (true);
			
			onStatus.gameObject.SetActive (true);
			switchStatus.gameObject.SetActive (false);

			empty.gameObject.SetActive (false);
			skill.gameObject.SetActive (false);
			status.gameObject.SetActive (true);

			charaName.enabled = true;
			lvValue.enabled = true;
			tabFrame.gameObject.SetActive (true);
		}
		
		/// <summary>
		/// キャラクタースキルを表示
		/// </summary>
		void ShowCharacterSkill ()
		{
			if (character == null) {
				return;
			}

			// Same shared elements as the status view, with the skill panel shown and the status
			// panel hidden.
			frame.gameObject.SetActive (true);
			switchButton.gameObject.SetActive (true);

			onSkill.gameObject.SetActive (true);
			switchSkill.gameObject.SetActive (false);
			
			onStatus.gameObject.SetActive (false);
			switchStatus.gameObject.SetActive (true);

			empty.gameObject.SetActive (false);
			skill.gameObject.SetActive (true);
			status.gameObject.SetActive (false);

			charaName.enabled = true;
			lvValue.enabled = true;
			tabFrame.gameObject.SetActive (true);
		}
		
		////////////////////// 以下、Init用関数////////////////////////////////
		
		public void SetCharaName (string name)
		{
			// The name goes to both the status and the skill header, so switching panels shows the
			// same name.
			charaNameSkill.text = charaName.text = name;
		}
		
		public void SetRarity (int value)
		{
			Vector2 rect			= rare.rectTransform.sizeDelta;
			// The bar's width is 29 units per rarity step, and its height is kept; rarity 4 gives
			// a width of 116.
			rect.x					= value * 29.0f;
			rare.rectTransform.sizeDelta	= rect;
		}
		
		public void SetLevel (int value)
		{
			// Both panels show the level as "Lv." plus the number; level 12 shows "Lv.12".
			lvSkillValue.text = lvValue.text		= "Lv." + value;
		}
		
		public void SetHp (int value)
		{
			hpValue.text				= value.ToString ();
		}
		
		public void SetAttack (int value)
		{
			attackValue.text			= value.ToString ();
		}
		
		public void SetDefense (int value)
		{
			defenseValue.text			= value.ToString ();
		}
		
		public void SetMpRecovery (int value)
		{
			spChargeValue.text			= value.ToString ();
		}
		
		public void SetCritical (int value)
		{
			criticalValue.text			= value.ToString ();
		}

		private void ShowWeaponSkillInfo ()
		{
			ModalWindowMController controller = UIManager.instance.AddView ("modalWindowM", null) as ModalWindowMController;
			// Reads the stored character; this is only reachable after Init wired it for a
			// non-null character.
			controller.SetWeaponSkillDetailMode (character.weapon.masterWeapon.id, character.weapon.skillLevel);
		}
		
		private void ShowCharaSkillInfo ()
		{
			ModalWindowMController controller = UIManager.instance.AddView ("modalWindowM", null) as ModalWindowMController;
			// The modal's close callback only deactivates its own GameObject.
			controller.SetCharaSkillDetailMode (character, () => {
				controller.gameObject.SetActive (false);
			});
		}
	}
}
