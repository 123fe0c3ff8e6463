/*
 * Displays one character's card: name, rarity stars, level, cost, stats, illustration, weapon icon
 * and skill names. It switches between an empty view, a status view and a skill view by activating
 * child roots. Init fills everything from a live character and wires the optional detail buttons
 * to open modal views, while InitOnlyCharacterIcon fills the header from master records alone.
 * ShowCharacterStatus and ShowCharacterSkill use the character stored by Init and do nothing
 * without one.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;
using MasterElement = Jalsato.Service.Noraneco.Master.Object.Element;
using WeaponElement = Jalsato.Service.Noraneco.Master.Weapon.Element;

namespace Jalsato.Service.Noraneco
{
	public class UICharaStatusUnit : MonoBehaviour
	{
		protected ICharacter character;

		protected IWeapon weapon;

		protected int characterLevel;

		protected MasterElement masterObject;

		protected int weaponLevel;

		protected WeaponElement masterWeapon;

		public RectTransform skillRoot;

		public RectTransform statusRoot;

		public RectTransform emptyRoot;

		public UIImage illustration;

		public UIText unitNumber;

		public UIText charaName;

		public UIText level;

		public UIText cost;

		public UIText hp;

		public UIText attack;

		public UIText defense;

		public UIText spCharge;

		public UIText critical;

		public UIText charaActiveSkillName;

		public UIText charaPassiveSkillName;

		public UIText weaponPassiveSkillName;

		public CommonButtonWidget charaSkillDetailButton;

		public CommonButtonWidget weaponSkillDetailButton;

		public CommonButtonWidget charaDetailButton;

		public CommonIconWidget weaponIcon;

		public UIImage rareStar;

		public int index
		{
			get;
			private set;
		}

		/// <summary>
		/// Character, weapon and index are stored first, so a null character still updates them;
		/// the empty view is then shown and the method returns without wiring any button.
		/// </summary>
		public void Init(int index, ICharacter chara, IWeapon weapon, bool statusWithWeapon = true)
		{
			character = chara;
			this.weapon = weapon;
			this.index = index;
			if (chara == null)
			{
				ShowCharacterEmpty();
				return;
			}
			SetCharaName(MasterText.Localize(chara.masterObject.name));
			SetRarity(chara.masterObject.rarity);
			SetLevel(chara.level);
			SetCost(chara.masterObject.cost);
			SetHp(chara.hp);
			// With statusWithWeapon, the weapon stats come from chara.weapon, not the weapon
			// argument: attack 100 with a weapon attack of 30 shows 130. HP and SP charge are
			// shown without weapon stats.
			if (statusWithWeapon)
			{
				SetAttack(chara.attack + chara.weapon.attack);
				SetCritical(chara.critical + chara.weapon.critical);
				SetDefense(chara.defense + chara.weapon.defense);
			}
			else
			{
				SetAttack(chara.attack);
				SetCritical(chara.critical);
				SetDefense(chara.defense);
			}
			SetSpCharge(chara.spCharge);
			SetIllustration(chara);
			weaponIcon.InitializeWeaponMode(weapon);
			if (weaponSkillDetailButton != null)
			{
				weaponSkillDetailButton.button.onUpAction = ShowWeaponSkillInfo;
				// The weapon skill button shows only when the weapon argument's master record has
				// at least one passive skill.
				weaponSkillDetailButton.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);
			}
			if (charaSkillDetailButton != null)
			{
				charaSkillDetailButton.button.onUpAction = ShowCharaSkillInfo;
			}
			if (charaDetailButton != null)
			{
				charaDetailButton.button.onUpAction = ShowCharaDetail;
			}
			ShowCharacterStatus();
		}

		/// <summary>
		/// Fills only name, rarity, level, cost, illustration and an untappable weapon icon from
		/// master data. The character and weapon fields are not touched, so the status and skill
		/// views still reflect the last Init.
		/// </summary>
		public void InitOnlyCharacterIcon(int index, int level, MasterElement masterObject, int weaponLevel, WeaponElement masterWeapon, bool statusWithWeapon = false)
		{
			characterLevel = level;
			this.weaponLevel = weaponLevel;
			this.masterObject = masterObject;
			this.masterWeapon = masterWeapon;
			this.index = index;
			SetCharaName(MasterText.Localize(masterObject.name));
			SetRarity(masterObject.rarity);
			SetLevel(characterLevel);
			SetCost(masterObject.cost);
			SetIllustrationByMasterObjectId(masterObject.id);
			weaponIcon.InitializeWeaponMode(masterWeapon.id);
			weaponIcon.ShowLevel(weaponLevel, masterWeapon.maxLevel);
			weaponIcon.DisableTap();
		}

		private void SetIllustration(ICharacter chara)
		{
			SetIllustrationByMasterObjectId(chara.masterObject.id);
		}

		private void SetIllustrationByMasterObjectId(int masterObjectId)
		{
			// The asset name gives both the bundle path and the image name inside that bundle.
			string assetName = MasterObject.GetAssetName(masterObjectId);
			string uICharacterThumbAssetBundlePath = UIUtility.GetUICharacterThumbAssetBundlePath(assetName);
			illustration.imageName = $"charaThumb_{assetName:D3}";
			illustration.LoadAssetBundleImageWithLoading(assetName, uICharacterThumbAssetBundlePath);
		}

		/// <summary>
		/// emptyRoot is optional here, while statusRoot and skillRoot must be assigned.
		/// </summary>
		public void ShowCharacterEmpty()
		{
			if (emptyRoot != null)
			{
				emptyRoot.gameObject.SetActive(value: true);
			}
			statusRoot.gameObject.SetActive(value: false);
			skillRoot.gameObject.SetActive(value: false);
		}

		public void ShowCharacterStatus()
		{
			if (character == null)
			{
				return;
			}
			if (emptyRoot != null)
			{
				emptyRoot.gameObject.SetActive(value: false);
			}
			if (skillRoot != null)
			{
				skillRoot.gameObject.SetActive(value: false);
			}
			statusRoot.gameObject.SetActive(value: true);
		}

		/// <summary>
		/// Unlike ShowCharacterStatus, this requires skillRoot to be assigned. Skill names are
		/// rebuilt on every call from the stored character and weapon.
		/// </summary>
		public void ShowCharacterSkill()
		{
			if (character == null)
			{
				return;
			}
			if (emptyRoot != null)
			{
				emptyRoot.gameObject.SetActive(value: false);
			}
			skillRoot.gameObject.SetActive(value: true);
			statusRoot.gameObject.SetActive(value: false);
			charaActiveSkillName.text = UIUtility.GetCharacterActiveSkillName(character);
			charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(character);
			weaponPassiveSkillName.text = UIUtility.GetWeaponPassiveSkillNames(weapon);
		}

		public void SetCharaName(string name)
		{
			charaName.text = name;
		}

		/// <summary>
		/// The star image is picked by rarity, so rarity 4 loads "stars4". Once it has loaded, the
		/// callback resizes the rect to the sprite's pixel size, so different star counts are not
		/// stretched.
		/// </summary>
		public void SetRarity(int value)
		{
			rareStar.imagePath = "UIImage/Common";
			rareStar.imageName = "stars" + value.ToString();
			rareStar.Initialize(delegate
			{
				rareStar.rectTransform.sizeDelta = new Vector2(rareStar.sprite.rect.width, rareStar.sprite.rect.height);
			});
		}

		public void SetLevel(int value)
		{
			level.text = value.ToString();
		}

		public void SetCost(int value)
		{
			cost.text = value.ToString();
		}

		public void SetHp(int value)
		{
			hp.text = value.ToString();
		}

		public void SetAttack(int value)
		{
			attack.text = value.ToString();
		}

		public void SetDefense(int value)
		{
			defense.text = value.ToString();
		}

		public void SetSpCharge(float value)
		{
			spCharge.text = value.ToString();
		}

		public void SetCritical(int value)
		{
			critical.text = value.ToString();
		}

		private void ShowWeaponSkillInfo()
		{
			// The modal's Canvas gets a fixed sorting order, and Unity draws canvases with a
			// higher order over lower ones. The skill level shown comes from the stored weapon.
			ModalWindowMController obj = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
			obj.GetComponent<Canvas>().sortingOrder = 9012;
			obj.SetWeaponSkillDetailMode(weapon.masterWeapon.id, weapon.skillLevel);
		}

		private void ShowCharaSkillInfo()
		{
			ModalWindowMController obj = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
			obj.GetComponent<Canvas>().sortingOrder = 9012;
			obj.SetCharaSkillDetailMode(character, delegate
			{
			});
		}

		private void ShowCharaDetail()
		{
			CharaDetailController charaDetailController = UIManager.instance.AddView("charaDetail") as CharaDetailController;
			charaDetailController.Init(character, delegate
			{
			});
		}
	}
}
