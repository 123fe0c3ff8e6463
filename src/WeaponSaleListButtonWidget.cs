/*
 * Holds clear and decide buttons, required-amount texts and an underline, with no logic.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class WeaponSaleListButtonWidget : Widget {
	public CommonButtonWidget clear;

	public CommonButtonWidget decide;

	public UIText requireScValue;

	public UIText requireScLabel;

	public RectTransform requireSc;

	public UIImage underLine;
}
}
