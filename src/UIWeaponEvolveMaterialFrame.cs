/*
 * Scene references for one evolve material display: its icon, quantity text and item name text.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco {

/// <summary>
/// 進化に使う、消費素材表示
/// </summary>
public class UIWeaponEvolveMaterialFrame : MonoBehaviour
{
	public CommonIconWidget icon;
	
	public UIText quantity;

	public UIText itemName;
}

}
