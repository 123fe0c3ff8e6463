/*
 * Builds a launcher panel of buttons from a list of name and action pairs, cloning one button
 * template per entry and filling rows of eleven. The first row is the existing container, and each
 * further row is a clone of lineObject placed 200 units lower. The background panel grows by 200
 * units for each extra row.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service;
using Jalsato.Service.Noraneco;
using Object = UnityEngine.Object;

namespace Jalsato.Service.Noraneco
{
	public class DebugLauncherWidget : Widget
	{
		public GameObject lineObject;
		public RectTransform lineParent;

		public RectTransform bgPanel;
		public RectTransform container;
		public RectTransform item;

		public UIButton closeButton;

		public class Item
		{
			public string name;
			public System.Action action;
		}

		private const int ONE_LINE_ITEM_NUM = 11;
		private const float ONE_LINE_H = 200.0f;

		public void Init(List<Item> itemList)
		{
			if (itemList == null || itemList.Count <= 0)
				return;

			// The template is switched on while cloning so that the copies start active, and it is
			// switched off again at the end.
			item.gameObject.SetActive(true);

			var itemNum = itemList.Count;
			// Counts the rows beyond the first. For example, 23 items give (23 - 1) / 11 = 2, so
			// three rows hold 11, 11 and 1 buttons, while 11 items give 0.
			var lineNum = (itemNum - 1) / ONE_LINE_ITEM_NUM;
			var baseH = bgPanel.sizeDelta.y;
			var totalH = baseH + ONE_LINE_H * lineNum;

			bgPanel.anchoredPosition = new Vector2(bgPanel.anchoredPosition.x, totalH / -2.0f);
			bgPanel.sizeDelta = new Vector2(bgPanel.sizeDelta.x, totalH);

			var Contents = new List<Transform>();
			Contents.Add(container.transform);

			for (int i = 1; i <= lineNum; ++i)
			{
				var line = Object.Instantiate(lineObject, Vector3.zero, Quaternion.identity, lineParent);
				line.GetComponent<RectTransform>().anchoredPosition = new Vector2(0.0f, -ONE_LINE_H * i);
				Contents.Add(line.transform.FindChild("Viewport/Content"));
			}

			// idx counts the slots left in the current row. When it reaches 0, later buttons go to
			// the next content in the list.
			int idx = ONE_LINE_ITEM_NUM;
			int contentIndex = 0;
			foreach (var i in itemList)
			{
				var go = Object.Instantiate(item);
				go.GetComponent<UIButton>().onUpAction = i.action;
				go.GetComponentInChildren<UIText>().text = i.name;
				go.transform.SetParent(Contents[contentIndex]);
				go.transform.localScale = Vector3.one;
				go.name = "button";
				idx--;
				if (idx <= 0)
				{
					contentIndex++;
					idx = ONE_LINE_ITEM_NUM;
				}
			}

			item.gameObject.SetActive(false);
		}
	}
}
