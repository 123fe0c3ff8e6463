/*
 * Exposes a text field, a name label and a balloon image for assignment in the scene.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CharaUpgradeNaviCharaWidget : Widget {
	public UIText naviText;
	public UIText naviCharaNameValue;
	public UIImage balloon;
	
}
}
