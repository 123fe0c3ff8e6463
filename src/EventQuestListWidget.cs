/*
 * Builds a two-tab list of event quests from story part IDs. Each ID is cloned from the questItem
 * template and placed under the energy container when its master type is Energy, otherwise under
 * the limited container. After building, coroutines set up both scroll views and the limited tab
 * is shown. While active, the widget refreshes every item's remaining time about every 30 seconds,
 * and the two Switch methods toggle which tab and scroll view are visible.
 */
using System.Collections.Generic;
using UnityEngine;
using GameData = Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using UnityEngine.UI;
namespace Jalsato.Service.Noraneco
{
	public class EventQuestListWidget : Widget
	{
		public RectTransform tabFrame;
		public UIText onEnergyLabel;
		public UIImage onEnergy;
		public UIText switchEnergyLabel;
		public UIButton switchEnergy;
		public UIText onLimitedLabel;
		public UIImage onLimited;
		public UIText switchLimitedLabel;
		public UIButton switchLimited;
		public RectTransform switchButton;

		public UIButton questListItem;
		public UIScrollView list;
		public UIEventQuestQuestItem questItem;

		// 限定イベント
		public UIScrollView scrollViewLimited;
		// スタミナイベント
		public UIScrollView scrollViewEnergy;

		public RectTransform listContainerLimited;
		public RectTransform listContainerEnergy;

		/// <summary>
		/// Real-time timestamp of the last remaining-time refresh; it starts at zero.
		/// </summary>
		private float lastUpdateTime;

		private List<UIEventQuestQuestItem> questItemList = new List<UIEventQuestQuestItem>();

		#region Initialize

		public void Init(List<int> masterStoryPartIds, System.Action<int> onTapAction)
		{
			// Init can be called again: items from the previous call are destroyed and forgotten
			// before new ones are made. The template is hidden so only clones appear.
			for (int i = 0; i < questItemList.Count; i++)
			{
				GameObject.Destroy(questItemList[i].gameObject);
			}
			questItemList.Clear();
			questItem.gameObject.SetActive(false);
			for (int i = 0; i < masterStoryPartIds.Count; i++)
			{
				GameObject obj = UnityEngine.Object.Instantiate(questItem.gameObject);
				UIEventQuestQuestItem item = obj.GetComponent<UIEventQuestQuestItem>();
				item.Init(masterStoryPartIds[i], onTapAction);
				obj.SetActive(true);
				var masterStoryPart = Jalsato.Service.Noraneco.Master.StoryPart.Get(masterStoryPartIds[i]);
				// IDs with no master record fall into the limited list.
				if (masterStoryPart != null && masterStoryPart.type == (int)Master.StoryPart.StoryPartType.Energy)
				{
					// Passing false keeps the clone's local layout values rather than preserving
					// its world position under the new parent.
					obj.transform.SetParent(listContainerEnergy.transform, false);
				}
				else
				{
					obj.transform.SetParent(listContainerLimited.transform, false);
				}
				questItemList.Add(item);
			}

			StartCoroutine(UIUtility.InitializeVerticalScroll(this.scrollViewLimited, this.listContainerLimited));
			StartCoroutine(UIUtility.InitializeVerticalScroll(this.scrollViewEnergy, this.listContainerEnergy));

			SwitchLimitedQuestMode();
		}

		void Update()
		{
			var currentTime = Time.realtimeSinceStartup;
			// Uses unscaled real time, so timeScale changes do not stall it. For example, after a
			// refresh at 100 s the next one runs once more than 30 s have passed, just after 130
			// s.
			if (currentTime - lastUpdateTime > 30.0f)
			{
				this.lastUpdateTime = currentTime;
				for (int i = 0; i < questItemList.Count; i++)
				{
					questItemList[i].UpdateTimeLeft();
				}
			}
		}
		
		#endregion

		// Inspectorから呼び出し
		public void SwitchLimitedQuestMode()
		{
			this.onEnergy.gameObject.SetActive(false);
			this.switchEnergy.gameObject.SetActive(true);

			this.onLimited.gameObject.SetActive(true);
			this.switchLimited.gameObject.SetActive(false);

			this.scrollViewLimited.gameObject.SetActive(true);
			this.scrollViewEnergy.gameObject.SetActive(false);
		}

		// Inspectorから呼び出し
		public void SwitchEnergyQuestMode()
		{
			this.onEnergy.gameObject.SetActive(true);
			this.switchEnergy.gameObject.SetActive(false);

			this.onLimited.gameObject.SetActive(false);
			this.switchLimited.gameObject.SetActive(true);

			this.scrollViewLimited.gameObject.SetActive(false);
			this.scrollViewEnergy.gameObject.SetActive(true);
		}
	}
}
