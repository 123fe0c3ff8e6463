/*
 * Holds references for character and weapon lists in three layouts: a character grid, a deck view
 * with three character icons, and a sub-deck view pairing three character icons with three weapon
 * icons. The widget also holds a total count display, a description and line, and sort controls.
 */
using UnityEngine;

using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CommonListWidget : Widget
	{
		public UIImage listBg;

		public UIImage listLine;

		public UIText listDescription;

		public UIButton weaponListDeckScrollViewItem;

		public RectTransform listContainerDeckSub;

		public UIScrollView weaponListDeck;

		public UIText deckUnitNameSubValue;

		public CommonIconWidget charaIconSub3;

		public CommonIconWidget weaponIcon3;

		public RectTransform unit3;

		public CommonIconWidget charaIconSub2;

		public CommonIconWidget weaponIcon2;

		public RectTransform unit2;

		/// <summary>
		/// Each unitN rect groups one sub character icon with its weapon icon, numbered 1 to 3.
		/// </summary>
		public CommonIconWidget charaIconSub1;

		public CommonIconWidget weaponIcon1;

		public RectTransform unit1;

		public RectTransform weaponListDeckItem;

		public UIButton charaListDeckScrollViewItem;

		public RectTransform listContainerDeck;

		public UIScrollView charaListDeck;

		public UIText deckUnitNameValue;

		public CommonIconWidget charaIcon3;

		public CommonIconWidget charaIcon2;

		public CommonIconWidget charaIcon1;

		public RectTransform charaListDeckItem;

		public UIButton charaListScrollViewItem;

		public RectTransform listContainerGrid;

		public UIScrollView charaListGrid;

		/// <summary>
		/// Grid item icon for the charaListGrid scroll view.
		/// </summary>
		public CommonIconWidget charaListGridItem;

		public UIText totalCharaNumTitle;

		public UIText totalCharaNumValue;

		public RectTransform totalCharaNum;

		public UIText sortLabelText;

		public RectTransform sortLabel;

		/// <summary>
		/// Sort is a CommonButtonWidget, so its size and sprites follow that widget's Initialize
		/// rules.
		/// </summary>
		public CommonButtonWidget sort;
	}
}
