/*
 * Holds references for a progress display: a circle, gauge, bar image, percent and title texts.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco {
public class TitleProgressBarWidget : Widget {
	public RectTransform circle;

	public UIImage gaugeBar;

	public UIGauge gauge;

	public UIText percent;

	public UIText title;
}
}
