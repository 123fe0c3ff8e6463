/*
 * Shows a value as a non-interactive slider whose disabled tint is white, so it draws untinted.
 */
using UnityEngine.UI;
namespace Jalsato.Service.Common {
public class UIGauge : Slider { 
	public ViewController controller;
	public Widget widget;
	protected override void Awake() {
		base.Awake();
		interactable = false;
		ColorBlock colors = this.colors;
		colors.disabledColor = UnityEngine.Color.white;
		this.colors = colors;
	}
}
}
