/*
 * Holds a balloon, name and text fields and a text writer reference, with no logic.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class WeaponSaleListNaviCharaWidget : Widget {
	public UIImage balloon;

	public UIText naviText;

	public UIText naviCharaNameValue;

	public UITalkTextWriter talkTextWriter;
}
}
