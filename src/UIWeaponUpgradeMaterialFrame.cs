/*
 * Scene references for one upgrade material slot: its icon, the frame button and the skill up
 * image.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {

/// <summary>
/// 武器強化の素材枠
/// </summary>
public class UIWeaponUpgradeMaterialFrame : MonoBehaviour 
{
	public CommonIconWidget icon;
	
	public UIButton frame;
	
    /// <summary>
    /// 強化アイコン
    /// </summary>
    public UIImage skillup;
}

}
