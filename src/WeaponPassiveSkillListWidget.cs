/*
 * Inspector references for a weapon's passive skill list: a name label, an icon, a scroll view
 * with its content container and scroll bar, and a row template.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class WeaponPassiveSkillListWidget : Widget
	{
		public UIText weaponName;

		public UIScrollView scrollView;

		public RectTransform scrollContainer;

		public GameObject scrollBar;

		public CommonWeaponPassiveSkillWidget listItem;

		public CommonIconWidget weaponIcon;
	}
}
