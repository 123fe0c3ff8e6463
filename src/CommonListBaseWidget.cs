/*
 * Holds references to a list screen's background, divider, description, container, scroll view,
 * count texts, sort label and sort button, with no behavior of its own.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service;

namespace Jalsato.Service.Noraneco
{
	public class CommonListBaseWidget : Widget
	{
		public UIImage listBg;
		public UIImage listLine;
		public UIText listDescription;
		public RectTransform listContainer;
        public UIScrollView scrollView;
		public UIText listItemNumValue;
		public UIText listItemNumLabel;
		public UIText sortLabelText;
		public RectTransform sortLabel;

		public CommonButtonWidget sort;
	}
}
