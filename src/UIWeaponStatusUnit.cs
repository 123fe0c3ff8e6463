/*
 * Fills a weapon status panel with the icon, localized name, attack, defense, critical value and
 * passive skill names, and binds the skill info button to open a skill detail modal. One Init
 * takes an IWeapon, the other a GameData.Weapon identified by its master weapon id, and both set
 * the same fields in the same way. Calling Init again rebinds the button to the new weapon.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// 武器ステータスを表示するクラス
/// </summary>
public class UIWeaponStatusUnit : MonoBehaviour
{
	/// <summary>
	/// アイコン
	/// </summary>
	public CommonIconWidget weaponIcon;

	/// <summary>
	/// 武器名
	/// </summary>
	public UIText weaponName;
	/// <summary>
	/// 攻撃力値
	/// </summary>
	public UIText weaponAttackValue;

	/// <summary>
	/// 防御力値
	/// </summary>
	public UIText weaponDefenseValue;
	
	/// <summary>
	/// クリティカル値
	/// </summary>
	public UIText weaponCriticalValue;

	/// <summary>
	/// 技名
	/// </summary>
	public UIText weaponPassiveSkillValue;

	/// <summary>
	/// スキル情報ボタン
	/// </summary>
	public CommonButtonWidget skillInfoButton;

	/***************************************
		スクリプトから設定する関数たち
	***************************************/

	public void Init(IWeapon weapon)
	{
		weaponIcon.InitializeWeaponMode(weapon);
		// The panel's icon is for display only.
		weaponIcon.DisableTap();

		SetWeaponName(MasterText.Localize(weapon.masterWeapon.name));
		SetWeaponAttack(weapon.attack);
		SetWeaponDefense(weapon.defense);
		SetWeaponCritical(weapon.critical);

        // The skill level is passed along with the weapon id, and the same pair is used again when
        // the button opens the detail view.
        weaponPassiveSkillValue.text = UIUtility.GetWeaponPassiveSkillNames(weapon.masterWeapon.id, weapon.skillLevel);

		// The lambda captures the weapon, so its skill level is read when the button is pressed,
		// not when Init runs.
		skillInfoButton.button.onUpAction = ()=>
        {
			ShowWeaponSkillInfo(weapon.masterWeapon.id, weapon.skillLevel);
		};
	}

	public void Init(GameData.Weapon weapon)
	{
		weaponIcon.InitializeWeaponMode(weapon.masterWeaponId);
		weaponIcon.DisableTap();
		
		SetWeaponName(MasterText.Localize(weapon.masterWeapon.name));
		SetWeaponAttack(weapon.attack);
		SetWeaponDefense(weapon.defense);
		SetWeaponCritical(weapon.critical);
		
        weaponPassiveSkillValue.text = UIUtility.GetWeaponPassiveSkillNames(weapon.masterWeaponId, weapon.skillLevel);
		
		skillInfoButton.button.onUpAction = ()=>
        {
            ShowWeaponSkillInfo(weapon.masterWeaponId, weapon.skillLevel);
		};
	}

	/// <summary>
	/// 武器名を設定する
	/// </summary>
	/// <param name="value">武器名</param>
	public void SetWeaponName(string value)
	{
		weaponName.text = value;
	}

	public void SetWeaponAttack(int value)
	{
		weaponAttackValue.text = value.ToString();
	}
	
	public void SetWeaponDefense(int value)
	{
		weaponDefenseValue.text = value.ToString();
	}

	public void SetWeaponCritical(int value)
	{
		weaponCriticalValue.text = value.ToString();
	}

	private void ShowWeaponSkillInfo (int masterWeaponId, int passiveSkillLevel)
	{
		//スキル情報画面を表示
		var modal = UIManager.instance.AddView("modalWindowM") as ModalWindowMController;
		// A fixed sorting order, so the modal's canvas draws above canvases with a lower order.
		modal.GetComponent<Canvas>().sortingOrder = 9012;
		modal.SetWeaponSkillDetailMode(masterWeaponId, passiveSkillLevel);
	}
}

}
