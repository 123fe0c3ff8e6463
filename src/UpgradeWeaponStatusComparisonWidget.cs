/*
 * Holds references for a before-and-after status comparison: level before and after with an arrow,
 * and before, after and title texts for attack, MP recovery, combo count and attribute, plus four
 * attribute icons and background images. Other code fills them; this class has no logic.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class UpgradeWeaponStatusComparisonWidget : Widget {
	public UIImage bg;

	public UIText attributeAfterValue;

	public UIText attributeBeforeValue;

	public UIImage iconAttribute4;

	public UIImage iconAttribute3;

	public UIImage iconAttribute2;

	public UIImage iconAttribute1;

	public UIText attributeTitle;

	public RectTransform attribute;

	public UIText comboNumAfterValue;

	public UIText comboNumBeforeValue;

	public UIText comboNumTitle;

	public RectTransform comboNum;

	public UIText mpRecoveryAfterValue;

	public UIText mpRecoveryBeforeValue;

	public UIText mpRecoveryTitle;

	public RectTransform mpRecovery;

	public UIText attackAfterValue;

	public UIText attackBeforeValue;

	public UIText attackTitle;

	public RectTransform attack;

	public RectTransform status;

	public UIImage headerBg;

	public UIImage arrow;

	public UIText lvAfter;

	public UIText lvBefore;

	public RectTransform lv;
}
}
