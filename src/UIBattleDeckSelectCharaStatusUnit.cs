/*
 * Fills one slot of the pre-battle deck screen with a character's name, portrait, level, stats,
 * skills and weapon. Init takes one of the player's own characters with its weapon. InitForHelper
 * takes a helper and scales its stats down to the best level in the player's deck. Three overlaid
 * CanvasGroups (empty, status and skill) are switched by alpha and raycast blocking, not by
 * deactivating them. At click time, the detail buttons tell an own character from a helper by
 * checking character for null.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class UIBattleDeckSelectCharaStatusUnit : MonoBehaviour
	{
		/// <summary>
		/// Null for helper and empty slots, and the click handlers branch on exactly that.
		/// </summary>
		protected ICharacter character;

		protected Helper helper;

		protected IWeapon weapon;

		public Action<int, ICharacter> onCharaChangeButtonUp;

		public Action<int, IWeapon> onWeaponChangeButtonUp;

		public UIImage bg;

		public CanvasGroup skillRoot;

		public CanvasGroup statusRoot;

		public CanvasGroup emptyRoot;

		public CanvasGroup lvLimit;

		public UIImage illustration;

		public UIImage rarity;

		public UIText unitNumber;

		public UIText charaName;

		public UIText level;

		public UIText hp;

		public UIText attack;

		public UIText defense;

		public UIText spCharge;

		public UIText critical;

		public UIText charaActiveSkillName;

		public UIText charaPassiveSkillName;

		public UIText charaSpecialAttackName;

		public UIText weaponPassiveSkillName;

		public UIImage helperBadge;

		public UIImage thumbnailFrame;

		public UIImage activeSkillElement;

		public UIText costValue;

		public UIText costLabel;

		public CommonButtonWidget charaSkillDetailButton;

		public CommonButtonWidget weaponSkillDetailButton;

		public CommonIconWidget weaponIcon;

		public UIButton charaDetail;

		/// <summary>
		/// Both Init methods set this. While it is true, ShowCharacterStatus and ShowCharacterSkill
		/// do nothing, so an empty slot keeps its empty view.
		/// </summary>
		private bool isEmpty;

		public int index
		{
			get;
			private set;
		}

		public void Init(int index, ICharacter chara, IWeapon weapon)
		{
			this.character = chara;
			this.helper = null;
			this.weapon = weapon;
			this.index = index;
			// All three roots are activated here. The Show methods then decide by alpha which one
			// is visible.
			this.skillRoot.gameObject.SetActive(true);
			this.statusRoot.gameObject.SetActive(true);
			this.emptyRoot.gameObject.SetActive(true);
			this.helperBadge.gameObject.SetActive(false);
			this.costValue.enabled = true;
			this.costLabel.enabled = true;
			this.bg.imageName = "frameBase";
			this.bg.imagePath = "UIImage/Common";
			this.bg.Initialize(null);
			this.isEmpty = (chara == null);
			if (this.isEmpty)
			{
				this.ShowCharacterEmpty();
			}
			else
			{
				this.SetCharaName(MasterText.Localize(chara.masterObject.name));
				this.SetIllustration(chara.masterObject.id);
				this.SetLevel(chara.level);
				this.SetRarity(chara.masterObject.rarity);
				this.SetHp(chara.hp);
				// The shown attack adds the weapon's attack to the character's own.
				this.SetAttack(chara.attack + chara.weapon.attack);
				this.SetDefense(chara.defense);
				this.SetSpCharge(chara.spCharge);
				this.SetCritical(chara.critical);
				this.SetCost(chara.masterObject.cost);
				this.weaponIcon.InitializeWeaponMode(weapon);
				this.weaponIcon.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);
				this.weaponSkillDetailButton.button.onUpAction = delegate
				{
					this.ShowWeaponSkillInfo(chara.weapon.masterWeapon.id, chara.weapon.skillLevel);
				};
				this.charaSkillDetailButton.button.onUpAction = new Action(this.ShowCharaSkillInfo);
				this.SetCharaElement(chara.masterObject.element);
				this.charaActiveSkillName.text = string.Format("Lv.{0} {1}", chara.activeSkillLevel, chara.masterObject.activeSkillName);
				this.charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(chara);
				this.charaSpecialAttackName.text = UIUtility.GetCharacterSpacialAttackName(this.character);
				this.weaponPassiveSkillName.text = UIUtility.GetWeaponPassiveSkillNames(weapon);
				this.weaponSkillDetailButton.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(weapon.masterWeapon) > 0);
				// Own characters are never level-capped here, so the cap marker stays hidden.
				this.lvLimit.alpha = 0f;
				this.ShowCharacterStatus();
				this.thumbnailFrame.color = UIUtility.GetElementColor(this.character.masterObject.element);
				this.thumbnailFrame.type = Image.Type.Sliced;
				// Text of 15 or more characters, counting the "Lv.n " prefix, gets a font one
				// point smaller.
				if (this.charaActiveSkillName.text.Length >= 15)
				{
					this.charaActiveSkillName.fontSize = 24;
				}
				else
				{
					this.charaActiveSkillName.fontSize = 25;
				}
			}
		}

		/// <summary>
		/// Shows a helper in the slot, with its level held down to the highest level in the
		/// player's deck at deckIndex. The helper badge is shown and the cost text is hidden.
		/// </summary>
		public void InitForHelper(int deckIndex, Helper helper)
		{
			this.helper = helper;
			this.character = null;
			this.skillRoot.gameObject.SetActive(true);
			this.statusRoot.gameObject.SetActive(true);
			this.emptyRoot.gameObject.SetActive(true);
			this.helperBadge.gameObject.SetActive(true);
			this.costValue.enabled = false;
			this.costLabel.enabled = false;
			this.bg.imageName = "frameBase_fff499";
			this.bg.imagePath = "UIImage/Common";
			this.bg.Initialize(null);
			this.bg.Initialize(null);
			this.isEmpty = (helper == null);
			if (this.isEmpty)
			{
				this.ShowCharacterEmpty();
			}
			else
			{
				int num = helper.character.level;
				int num2 = 0;
				ICharacterDeckCollection characterDeckCollection = GameDataManager.Instance.player.characterDeckCollection;
				ICharacterDeck deck = characterDeckCollection.GetDeck(deckIndex);
				// Finds the highest level among the deck's non-null characters. A deck with none
				// of them leaves it at 0.
				for (int i = 0; i < deck.Count(); i++)
				{
					IMyCharacter character = deck.GetCharacter(i);
					if (character != null && num2 < character.level)
					{
						num2 = character.level;
					}
				}
				// Percentage of the helper's level that the deck allows. It stays 100 when the
				// helper is at or below the deck's best level. When the helper is capped, the
				// helper's level is at least 1, so the division is safe and its result is below
				// 100. For example, helper level 80 with best deck level 60 gives 75, and the
				// level shown becomes 60.
				int num3 = 100;
				if (helper.character.level > num2)
				{
					num3 = 100 * num2 / helper.character.level;
					num = num2;
				}
				this.SetCharaElement(helper.character.masterObject.element);
				this.thumbnailFrame.color = UIUtility.GetElementColor(helper.character.masterObject.element);
				this.thumbnailFrame.type = Image.Type.Sliced;
				Jalsato.Service.Noraneco.Master.Weapon.Element element = Jalsato.Service.Noraneco.Master.Weapon.Get(helper.character.weapon.masterWeaponId);
				// Weapon bonuses come from the weapon's own level curve, and the cap does not
				// scale them.
				int num4 = (int)Utils.CalculateLevelParameter(helper.character.weapon.level, element.maxLevel, element.attackMin, element.attackMax, element.attackExponent);
				int num5 = (int)Utils.CalculateLevelParameter(helper.character.weapon.level, element.maxLevel, element.defenseMin, element.defenseMax, element.defenseExponent);
				int num6 = (int)Utils.CalculateLevelParameter(helper.character.weapon.level, element.maxLevel, element.criticalMin, element.criticalMax, element.criticalExponent);
				int num7 = helper.character.hp;
				int num8 = helper.character.attack;
				int num9 = helper.character.defense;
				int num10 = helper.character.spCharge;
				int num11 = helper.character.critical;
				// Each stat keeps its master minimum and scales only the part above it. For
				// example, hp 5000 with hpMin 1000 at 75 percent gives 1000 + 4000 × 0.75 = 4000.
				// A best deck level of 0 leaves every stat at its minimum.
				if (num3 < 100)
				{
					int num12 = helper.character.hp - helper.character.masterObject.hpMin;
					int num13 = helper.character.attack - helper.character.masterObject.attackMin;
					int num14 = helper.character.defense - helper.character.masterObject.defenseMin;
					int num15 = helper.character.spCharge - helper.character.masterObject.spChargeMin;
					int num16 = helper.character.critical - helper.character.masterObject.criticalMin;
					num7 = helper.character.masterObject.hpMin + (int)((float)num12 * (float)num3 / 100f);
					num8 = helper.character.masterObject.attackMin + (int)((float)num13 * (float)num3 / 100f);
					num9 = helper.character.masterObject.defenseMin + (int)((float)num14 * (float)num3 / 100f);
					num10 = helper.character.masterObject.spChargeMin + (int)((float)num15 * (float)num3 / 100f);
					num11 = helper.character.masterObject.criticalMin + (int)((float)num16 * (float)num3 / 100f);
				}
				this.SetCharaName(MasterText.Localize(helper.character.masterObject.name));
				this.SetIllustration(helper.character.masterObject.id);
				this.SetRarity(helper.character.masterObject.rarity);
				this.SetLevel(num);
				this.SetHp(num7);
				// Attack, defense and critical add the unscaled weapon bonuses to the scaled
				// character values. Hp and spCharge get no weapon bonus.
				this.SetAttack(num8 + num4);
				this.SetDefense(num9 + num5);
				this.SetSpCharge(num10);
				this.SetCritical(num11 + num6);
				// Runs after the setters, because each setter rewrites the text that gets tagged.
				// Capped values are shown in the negative colour, and the level-limit marker
				// appears.
				if (num < helper.character.level)
				{
					this.level.text = UIUtility.AddColorTag(this.level.text, UIUtility.NegativeColor);
					this.hp.text = UIUtility.AddColorTag(this.hp.text, UIUtility.NegativeColor);
					this.attack.text = UIUtility.AddColorTag(this.attack.text, UIUtility.NegativeColor);
					this.defense.text = UIUtility.AddColorTag(this.defense.text, UIUtility.NegativeColor);
					this.spCharge.text = UIUtility.AddColorTag(this.spCharge.text, UIUtility.NegativeColor);
					this.critical.text = UIUtility.AddColorTag(this.critical.text, UIUtility.NegativeColor);
					this.lvLimit.alpha = 1f;
				}
				else
				{
					this.lvLimit.alpha = 0f;
				}
				this.weaponIcon.InitializeWeaponMode(helper.character.weapon.masterWeaponId);
				this.weaponIcon.ShowLevel(helper.character.weapon.level, element.maxLevel);
				this.weaponSkillDetailButton.button.onUpAction = delegate
				{
					this.ShowWeaponSkillInfo(helper.character.weapon.masterWeaponId, helper.character.weapon.skillLevel);
				};
				this.charaSkillDetailButton.button.onUpAction = delegate
				{
					this.ShowHelperSkillInfo(helper);
				};
				UIText uIText = this.charaActiveSkillName;
				string text = this.charaActiveSkillName.text = string.Format("Lv.{0} {1}", helper.character.activeSkillLevel, helper.character.masterObject.activeSkillName);
				uIText.text = text;
				this.charaPassiveSkillName.text = UIUtility.GetCharacterPassiveSkillNames(helper.character.masterObject, helper.character.level, helper.character.passiveSkillLevel);
				this.charaSpecialAttackName.text = UIUtility.GetCharacterSpacialAttackName(helper.character.masterObject);
				this.weaponPassiveSkillName.text = UIUtility.GetWeaponPassiveSkillNames(helper.character.weapon.masterWeapon.id, helper.character.weapon.skillLevel);
				this.weaponSkillDetailButton.gameObject.SetActive(false);
				this.weaponSkillDetailButton.gameObject.SetActive(UIUtility.GetWeaponPassiveSkillCount(element) > 0);
				this.ShowCharacterStatus();
				if (this.charaActiveSkillName.text.Length >= 15)
				{
					this.charaActiveSkillName.fontSize = 24;
				}
				else
				{
					this.charaActiveSkillName.fontSize = 25;
				}
			}
		}

		/// <summary>
		/// Only the empty view stays visible and blocks raycasts, and the level-limit marker is
		/// hidden.
		/// </summary>
		public void ShowCharacterEmpty()
		{
			this.emptyRoot.alpha = 1f;
			this.emptyRoot.blocksRaycasts = true;
			this.skillRoot.alpha = 0f;
			this.skillRoot.blocksRaycasts = false;
			this.statusRoot.alpha = 0f;
			this.statusRoot.blocksRaycasts = false;
			this.lvLimit.alpha = 0f;
		}

		/// <summary>
		/// Only the stat view stays visible and blocks raycasts.
		/// </summary>
		public void ShowCharacterStatus()
		{
			if (!this.isEmpty)
			{
				this.emptyRoot.alpha = 0f;
				this.emptyRoot.blocksRaycasts = false;
				this.skillRoot.alpha = 0f;
				this.skillRoot.blocksRaycasts = false;
				this.statusRoot.alpha = 1f;
				this.statusRoot.blocksRaycasts = true;
			}
		}

		public void ShowCharacterSkill()
		{
			if (!this.isEmpty)
			{
				this.emptyRoot.alpha = 0f;
				this.emptyRoot.blocksRaycasts = false;
				this.skillRoot.alpha = 1f;
				this.skillRoot.blocksRaycasts = true;
				this.statusRoot.alpha = 0f;
				this.statusRoot.blocksRaycasts = false;
			}
		}

		public void SetCharaName(string name)
		{
			this.charaName.text = name;
		}

		/// <summary>
		/// Loads the portrait from the asset bundle path built from the master object's asset name.
		/// </summary>
		private void SetIllustration(int masterObjectId)
		{
			string assetName = MasterObject.GetAssetName(masterObjectId);
			string uICharacterThumbAssetBundlePath = UIUtility.GetUICharacterThumbAssetBundlePath(assetName);
			this.illustration.imageName = string.Format("charaThumb_{0:D3}", assetName);
			this.illustration.LoadAssetBundleImageWithLoading(assetName, uICharacterThumbAssetBundlePath, null);
		}

		public void SetLevel(int value)
		{
			this.level.text = "Lv." + value;
		}

		/// <summary>
		/// The width is the rarity times one large star's width, so rarity 4 is four star widths
		/// wide.
		/// </summary>
		public void SetRarity(int value)
		{
			Vector2 sizeDelta = this.rarity.rectTransform.sizeDelta;
			sizeDelta.x = (float)value * CommonIconWidget.starSizeL.x;
			this.rarity.rectTransform.sizeDelta = sizeDelta;
		}

		/// <summary>
		/// N0 gives digit grouping and no decimals in the current culture, so 12345 shows as 12,345
		/// under en-US.
		/// </summary>
		public void SetHp(int value)
		{
			this.hp.text = value.ToString("N0");
		}

		public void SetAttack(int value)
		{
			this.attack.text = value.ToString("N0");
		}

		public void SetDefense(int value)
		{
			this.defense.text = value.ToString("N0");
		}

		/// <summary>
		/// The value is a float, so N0 rounds it to a whole number for display.
		/// </summary>
		public void SetSpCharge(float value)
		{
			this.spCharge.text = value.ToString("N0");
		}

		public void SetCritical(int value)
		{
			this.critical.text = value.ToString("N0");
		}

		public void SetCost(int value)
		{
			this.costValue.text = value.ToString("N0");
		}

		/// <summary>
		/// The handler reads character when clicked, not when it is set. A slot with no character,
		/// including one Init left empty, goes to actionForHelper with the current helper, which
		/// may be null.
		/// </summary>
		public void SetOnCharaDetail(Action<ICharacter> action, Action<Helper> actionForHelper)
		{
			this.charaDetail.onUpAction = delegate
			{
				if (this.character == null)
				{
					actionForHelper(this.helper);
				}
				else
				{
					action(this.character);
				}
			};
		}

		/// <summary>
		/// Makes the same click-time choice as SetOnCharaDetail. Helper slots pass the helper
		/// character's weapon.self.
		/// </summary>
		public void SetOnWeaponDetail(Action<IWeapon> action, Action<Jalsato.Service.Noraneco.GameData.Weapon> actionForHelper)
		{
			this.weaponIcon.button.onUpAction = delegate
			{
				if (this.character == null)
				{
					actionForHelper(this.helper.character.weapon.self);
				}
				else
				{
					action(this.character.weapon);
				}
			};
		}

		/// <summary>
		/// Each call adds a new modalWindowM view and puts it into weapon skill detail mode.
		/// </summary>
		private void ShowWeaponSkillInfo(int masterWeaponId, int passiveSkillLevel)
		{
			ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
			modalWindowMController.SetWeaponSkillDetailMode(masterWeaponId, passiveSkillLevel);
		}

		/// <summary>
		/// Reads the character field, so it is wired only in Init, where that field is set. The
		/// callback it passes does nothing.
		/// </summary>
		private void ShowCharaSkillInfo()
		{
			ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
			modalWindowMController.SetCharaSkillDetailMode(this.character, delegate
			{
			});
		}

		private void ShowHelperSkillInfo(Helper helper)
		{
			ModalWindowMController modalWindowMController = UIManager.instance.AddView("modalWindowM", null) as ModalWindowMController;
			modalWindowMController.SetHelperSkillDetailMode(helper, delegate
			{
			});
		}

		/// <summary>
		/// Element 0 hides the element icon. Any other value loads that element's XS icon.
		/// </summary>
		public void SetCharaElement(int element)
		{
			if (element == 0)
			{
				this.activeSkillElement.enabled = false;
			}
			else
			{
				this.activeSkillElement.enabled = true;
				this.activeSkillElement.imageName = UIUtility.GetElementIconImageName(element, "XS");
				this.activeSkillElement.Initialize(null);
			}
		}
	}
}
