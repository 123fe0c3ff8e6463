/*
 * Holds references for a filter panel: four element buttons and four weapon-type buttons, each
 * paired with an icon image, a title and container for each group, and buttons to show organized
 * or all. It defines no behaviour.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class WeaponUpgradeRefinementWidget : Widget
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
		/// <summary>
		/// These icon images are separate fields from the buttons above, one for each element and
		/// each weapon type.
		/// </summary>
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
