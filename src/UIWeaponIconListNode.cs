/*
 * Scene references for one weapon icon list row: the weapon icon and the owner's thumbnail image.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// UIWeaponIconListのItem情報を管理
/// </summary>
public class UIWeaponIconListNode : MonoBehaviour 
{
	public CommonIconWidget icon;
	public UIImage charaTumbnail;
}

}
