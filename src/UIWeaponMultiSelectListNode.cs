/*
 * Scene references for one multi-select row: the weapon icon, a selected mark and a number text.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// UIWeaponMultiSelectListのItem情報を管理
/// </summary>
public class UIWeaponMultiSelectListNode : MonoBehaviour 
{
	public CommonIconWidget icon;
	public UIImage selected;
	public UIText number;
}

}
