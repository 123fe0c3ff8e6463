/*
 * Scene references for one upgrade list row: the weapon icon and the owner's thumbnail image.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// UIWeaponUpgradeListのItem情報を管理
/// </summary>
public class UIWeaponUpgradeListNode : MonoBehaviour 
{
	public CommonIconWidget icon;
	public UIImage charaTumbnail;
}

}
