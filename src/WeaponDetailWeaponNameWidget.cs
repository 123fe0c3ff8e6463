/*
 * Shows a weapon's localized name and category. Init reads both from a master weapon record, and
 * SetWeaponCategory can also be called alone. It sets the category text, assigns the large icon's
 * image name and then calls that icon's Initialize.
 */
using Jalsato.Service.Common;
using UnityEngine;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {
public class WeaponDetailWeaponNameWidget : Widget {
	public UIImage weaponNameBg;

	public UIText weaponTypeValue;

	public UIImage weaponTypeIconLarge;

	public UIImage line;

	public UIText weaponNameValue;

	public UIImage weaponTypeIcon;

	public RectTransform weaponType;

	public UIImage[] evutionIconOff;

	public UIImage[] evutionIconOn;

	public void Init(Service.Noraneco.Master.Weapon.Element masterWeapon)
	{
		this.weaponNameValue.text = MasterText.Localize(masterWeapon.name);
		this.SetWeaponCategory(masterWeapon.category);
	}

	public void SetWeaponCategory(int category)
	{
		this.weaponTypeValue.text = UIUtility.GetWeaponCategoryName(category);
		
		this.weaponTypeIconLarge.imageName = UIUtility.GetWeaponCategoryIconImageName(category);
		this.weaponTypeIconLarge.Initialize(null);
	}
}
}
