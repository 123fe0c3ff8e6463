/*
 * Holds references for an event side menu: an event name label, a back button, and separate quest
 * and stage lists, each with a container, a content rect and a scroll view; it defines no
 * behaviour.
 */
using UnityEngine;
using GameData = Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class EventSideMenuWidget : Widget
	{
		
		public RectTransform listBg;
		public UIButton  stageListItem;

		public RectTransform questListContainer;
		public RectTransform questList;
		public UIScrollView questScrollView;

		public RectTransform stageListContainer;
		public UIScrollView stageScrollView;
		public RectTransform stageList;

		public UIText  eventName;
		public UIButton back;
		public RectTransform scrollList;
	}
}
