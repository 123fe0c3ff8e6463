/*
 * Base event that holds a scene bit mask and a cancel type, plus the loaded and finished flags the
 * manager reads. Execute fires onStart. SetFinish marks the event finished, asks the manager to
 * drop it as current, and runs onFinish once.
 */
using System.Collections;

namespace Jalsato.Service.Noraneco
{
	public class UIEvent
	{
		private bool isFinish;
		private bool loaded;
		private System.Action onStart;
		private System.Action onFinish;

		public enum EventType
		{
			Cancellable,
			NonCancellable,
		}

		public EventType eventType
		{
			get;
			set;
        }

		/// <summary>
		/// Matched against the scene type with a bitwise AND.
		/// </summary>
		public int sceneBitFlag
		{
			get;
			set;
		}

		protected UIEvent(int sceneBitFlag, EventType type = EventType.Cancellable)
		{
			this.eventType = type;
			this.sceneBitFlag = sceneBitFlag;
			isFinish = false;
			loaded = false;
		}

		public virtual IEnumerator Preload()
		{
			yield break;
		}

		public virtual void Execute()
		{
			if (onStart != null)
				onStart();
		}

		public virtual void SetFinish()
		{
			isFinish = true;
			// ClearCurrentEvent drops the event only if it is finished, so isFinish must be set
			// first.
			SingletonMonoBehaviour<UIEventManager>.Instance.ClearCurrentEvent();
			if (onFinish != null)
			{
				onFinish();
				// Cleared so a second SetFinish does not run the callback again.
				onFinish = null;
			}
		}

		public void SetOnStart(System.Action action)
		{
			this.onStart = action;
		}

		public void SetOnFinish(System.Action action)
		{
			this.onFinish = action;
		}

		public bool IsFinish()
		{
			return isFinish;
		}

		public void SetLoaded()
		{
			this.loaded = true;
		}

		public bool IsLoaded()
		{
			return this.loaded;
		}
	}
}
