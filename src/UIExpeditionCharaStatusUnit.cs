/*
 * Fills a character status panel from a Character and a weapon: name, rarity stars, level, stats,
 * illustration, weapon icon and an optional HP gauge. Init is the entry point and runs the setters
 * in turn. The character is stored in a protected field so that subclasses can use it in later
 * callbacks. Passing a null character updates nothing, so the previous contents stay on screen.
 */
using UnityEngine;

using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
public class UIExpeditionCharaStatusUnit : MonoBehaviour {
	public UIImage		illustration;
	public UIText		charaName;
	public UIText		charaNameSkill;
	public UIText		level;
	public UIText		levelSkill;
	public UIText		hp;
	public UIText		attack;
	public UIText		defense;
	public UIText		spCharge;
	public UIText		critical;
	public CommonIconWidget	weaponIcon;
	public UIImage		rareStar;
	public UIGauge hpGauge;
    
	protected Character	character;

	public virtual void Init(int index, Character chara){
		// When given a character, uses the character's own equipped weapon. With a null character,
		// a null weapon is passed and Init does nothing.
		Init(index, chara, chara != null ? chara.weapon.self : null);
	}

	/// <summary>
	/// The base class does not store index. Whenever chara is non-null, weapon must be non-null
	/// too, because its fields are read with no check.
	/// </summary>
	public virtual void Init(int index, Character chara, GameData.Weapon weapon){
		character = chara;

		if(chara != null)
		{
			SetCharaName(MasterText.Localize(chara.masterObject.name));
			SetRarity(chara.masterObject.rarity);
			SetLevel(chara.level);
			SetHp(chara.hp);
			// Attack, critical and defense show character plus weapon values; for example, 100 +
			// 20 shows "120". HP and SP charge come from the character alone.
			SetAttack(chara.attack + weapon.attack);
			SetCritical(chara.critical + weapon.critical);
			SetDefense(chara.defense + weapon.defense);
			SetSpCharge(chara.spCharge);

			SetIllustration(chara.masterObjectId);
			weaponIcon.InitializeWeaponMode(weapon.masterWeaponId);
			weaponIcon.ShowLevel(weapon.level, weapon.masterWeapon.maxLevel);
	
			// The gauge is optional, and the illustration tint is only changed when a gauge
			// exists. At 0 HP or below, the illustration is greyed and the gauge is emptied.
			if(hpGauge != null)
			{
				if(chara.hp > 0)
				{
					illustration.color = UnityEngine.Color.white;
					
					if(chara.hpMax > 0)
					{
						hpGauge.value = (float)chara.hp / chara.hpMax;
						hpGauge.targetGraphic.color = UIUtility.UIColor_Hp_Green;
					}
					else
					{
						hpGauge.value = 0.0f;
					}
				}
				else
				{
					illustration.color = UIUtility.GrayoutColor;
					hpGauge.value = 0;
				}
			}
		}
	}

	private void SetIllustration(int masterObjectId)
	{
		var assetName = MasterObject.GetAssetName(masterObjectId);
		var assetBundlePath = UIUtility.GetUICharacterThumbAssetBundlePath(assetName);
		illustration.imageName = string.Format("charaThumb_{0:D3}", assetName);
		illustration.LoadAssetBundleImageWithLoading(assetName, assetBundlePath, null);
	}
	
	public void SetCharaName(string name)
	{
		charaName.text = name;

		// The optional skill-view label mirrors the main name. SetLevel treats levelSkill the same
		// way.
		if(charaNameSkill != null)
		{
			charaNameSkill.text = charaName.text;
		}
	}

	public void SetRarity(int value)
	{
		Vector2 size = rareStar.rectTransform.sizeDelta;
		// Only the width changes: it is one large star width per rarity point, so rarity 3 gives
		// three star widths.
		size.x = value * CommonIconWidget.starSizeL.x;
		rareStar.rectTransform.sizeDelta = size;
	}
	
	public void SetLevel(int value)
	{
		level.text = "Lv." + value;

		if(levelSkill != null)
		{
			levelSkill.text = level.text;
		}
	}
	
	public void SetHp(int value)
	{
		hp.text = value.ToString("N0");
	}

	public void SetAttack(int value)
	{
		attack.text = value.ToString("N0");
	}
	
	public void SetDefense(int value)
	{
		defense.text = value.ToString("N0");
	}
	
	public void SetSpCharge(float value)
	{
		// "N0" uses group separators and no decimals, so a float SP charge is rounded for display;
		// for example, 1234 shows as "1,234" in cultures that use a comma.
		spCharge.text = value.ToString("N0");
	}
	
	public void SetCritical(int value)
	{
		critical.text = value.ToString("N0");
	}
}
}
