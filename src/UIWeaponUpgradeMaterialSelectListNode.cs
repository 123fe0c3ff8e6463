/*
 * Scene references for one material select row: the weapon icon, a selected mark, a number text
 * and a skill up image.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// UIWeaponUpgradeMaterialSelectListのItem情報を管理
/// </summary>
public class UIWeaponUpgradeMaterialSelectListNode : MonoBehaviour 
{
	public CommonIconWidget icon;
	public UIImage selected;
	public UIText number;
	public UIImage skillup;
}

}
