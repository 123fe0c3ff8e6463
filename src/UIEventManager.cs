/*
 * Singleton queue that runs UI events one at a time for the current scene. Add assigns a priority
 * and keeps the queue sorted ascending. Preload loads each unloaded event that matches the scene.
 * Update starts the first matching event whenever no event is running. An event matches when its
 * bit mask shares a bit with the scene type. Cancel drops matching queued events by cancel type
 * and finishes the current one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class UIEventManager : SingletonMonoBehaviour<UIEventManager>
	{
		public class UIEventInfo
		{
			public UIEvent uiEvent;
			public int priority;

			public UIEventInfo(UIEvent uiEvent, int priority)
			{
				this.uiEvent = uiEvent;
				this.priority = priority;
			}
		}

		public enum CancelType
		{
			Cancellable,
			All
		}

		private List<UIEventInfo> eventList = new List<UIEventInfo>();
		private UIEvent currentEvent;
		private int id = 1;
		public bool shouldExecute
		{
			get;
			set;
		}

		private int GetId()
		{
			// Auto ids restart at 1 once the queue is empty. For example, two default Adds get 1
			// and 2; after both run, the next Add gets 1 again.
			if (eventList.Count <= 0)
				id = 1;
			int _id = id;
			id++;
			return _id;
		}

		public void Add(UIEvent uiEvent, int priority = -1)
		{
			if (priority == -1)
				priority = GetId();
			eventList.Add(new UIEventInfo(uiEvent, priority));
			// Lowest priority first, so an explicit 0 runs before auto id 1. List.Sort is not
			// stable, so equal priorities keep no set order.
			eventList.Sort((UIEventInfo a, UIEventInfo b) =>
			{
				return a.priority - b.priority;
			});
		}

		public bool ExistEvent()
		{
			if (GameSceneManager.instance == null)
				return false;
			
			var currentScene = GameSceneManager.instance.currentScene;

			if (currentScene == null)
				return false;

			var sceneType = currentScene.sceneType;
			int cnt = 0;
			foreach(var info in eventList)
			{
				if (CheckSceneBitFlag(sceneType, info.uiEvent))
					cnt++;
			}
			return  cnt > 0;
		}

		public void Cancel(SceneType sceneType, CancelType cancelType = CancelType.Cancellable)
		{
			// Removes from a copy while iterating the original list, which is never changed during
			// the loop.
			var newList = new List<UIEventInfo>(eventList);
			foreach (var info in eventList)
			{
				if (CheckSceneBitFlag(sceneType, info.uiEvent) && ShouldCancel(cancelType, info.uiEvent.eventType))
				{
					newList.Remove(info);
				}
			}
			eventList = newList;
			CancelCurrentEvent(sceneType, cancelType);
		}

		public void ClearCurrentEvent()
		{
			if (currentEvent != null && currentEvent.IsFinish())
				currentEvent = null;
		}

		public void CancelCurrentEvent(SceneType sceneType, CancelType cancelType = CancelType.Cancellable)
		{
			if (currentEvent != null && CheckSceneBitFlag(sceneType, currentEvent) && ShouldCancel(cancelType, currentEvent.eventType))
			{
				currentEvent.SetFinish();
				currentEvent = null;
			}
		}

		public IEnumerator Preload()
		{
			var scene = GameSceneManager.instance.currentScene;
			if (scene == null)
				yield break;
			
			if (!ExistEvent())
				yield break;

			var sceneType = scene.sceneType;
			// Iterates a copy because the queue can change during the yields.
			foreach (var info in new List<UIEventInfo>(eventList))
			{
				if (info.uiEvent.IsLoaded())
				{
					continue;
				}
				if (CheckSceneBitFlag(sceneType, info.uiEvent))
				{
					// Events are preloaded one at a time in queue order and marked loaded so they
					// are not loaded again.
					yield return info.uiEvent.Preload();
					info.uiEvent.SetLoaded();
				}
			}
		}

		private void Update()
		{
			if (!shouldExecute || !ExistEvent())
			{
				if (currentEvent != null && currentEvent.IsFinish())
				{
					currentEvent = null;
				}
				return;
			}
			
			// Only one event runs at a time. A new one starts only after the current one finishes.
			if (currentEvent != null && !currentEvent.IsFinish())
				return;

			var e = GetEvent();
			if (e != null)
			{
				e.Execute();
			}
			currentEvent = e;
		}

		private bool CheckSceneBitFlag(SceneType sceneType, UIEvent uiEvent)
		{
			// For example, scene type 4 with mask 6 gives 4 & 6 = 4, a match; mask 3 gives 0, no
			// match.
			return ((int)sceneType & uiEvent.sceneBitFlag) != 0;
		}

		private UIEvent GetEvent()
		{
			var currentScene = GameSceneManager.instance.currentScene;

			if (currentScene == null)
				return null;

			var sceneType = currentScene.sceneType;

			UIEventInfo target = null;
			foreach (var info in eventList)
			{
				if (CheckSceneBitFlag(sceneType, info.uiEvent))
				{
					target = info;
					break;
				}
			}
			if (target != null && target.uiEvent != null)
			{
				// Taken out of the queue, so each event executes once.
				eventList.Remove(target);
			}

			return target.uiEvent;
		}

		private bool ShouldCancel(CancelType cancelType, UIEvent.EventType eventType)
		{
			// All cancels both kinds. Cancellable spares NonCancellable events.
			if (cancelType == CancelType.All)
				return true;
			if (cancelType == CancelType.Cancellable)
				return eventType == UIEvent.EventType.Cancellable;
			return false;
		}

		public void Destroy()
		{
			if (eventList != null)
			{
				eventList.Clear();
				eventList = null;
			}
			this.shouldExecute = false;
		}

		public void DestroyInstance()
		{
			instance = null;
		}
	}
}
