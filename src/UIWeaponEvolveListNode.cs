/*
 * Scene references for one evolve list row: a weapon icon plus three material icons, each paired
 * by number with its count text.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// UIWeaponEvolveListのItem情報を管理
/// </summary>
public class UIWeaponEvolveListNode : MonoBehaviour 
{
	public CommonIconWidget weaponIcon;
	public CommonIconWidget material1;
	public CommonIconWidget material2;
	public CommonIconWidget material3;
    public UIText materialNum1;
    public UIText materialNum2;
    public UIText materialNum3;
}

}
