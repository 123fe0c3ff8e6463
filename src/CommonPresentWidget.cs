/*
 * Holds the present button and the badge rect with its count text.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonPresentWidget : Widget
	{
		public UIButton presentButton;

		public UIText presentBadgeValue;

		public RectTransform presentBadge;
	}
}
