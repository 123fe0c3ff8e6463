/*
 * Inspector references for the weapon evolution filter panel: four element buttons and four
 * weapon-type buttons, each with its own icon image, plus section titles, layout containers, a
 * divider line, and two common buttons for organized and full display. The class declares no
 * behavior.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class WeaponEvolveRefinementWidget : Widget
	{
		public UIImage refinementBg;

		public UIButton tree;

		public UIButton thunder;

		public UIButton water;

		public UIButton fire;

		public UIText elementTypeTitle;

		public RectTransform elementType;

		public UIButton knuckle;

		public UIButton hummer;

		public UIButton doubleSword;

		public UIButton largeSword;

		public UIText weaponTypeTitle;

		public RectTransform weaponType;

		public UIImage refinementLine;

		public CommonButtonWidget showOrganized;

		public CommonButtonWidget showAll;

		public UIText refinementTitle;

		public UIImage treeIcon;

		public UIImage thunderIcon;

		public UIImage waterIcon;

		public UIImage fireIcon;

		public UIImage knuckleIcon;

		public UIImage hummerIcon;

		public UIImage doubleSwordIcon;

		public UIImage largeSwordIcon;
	}
}
