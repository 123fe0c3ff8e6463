/*
 * Adds swipe detection on top of a scroll view, while still forwarding every drag event to the
 * base class. Drag movement adds up in moved, and once it passes the swipe distance one direction
 * is reported per drag. When no drag is in progress, Update decays moved toward zero and passes it
 * to the drag listener every frame.
 */
using Jalsato.Service.Common;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalsato.Service.Noraneco
{
	public class UISwipe : UIScrollView
	{
		public enum SwipeDirection
		{
			Left,
			Right,
			Up,
			Down
		}

		private const float MIN_SWAIPE_DISTANCE = 150f;

		private const float MOVE_RESTORE_RATE = 0.5f;

		private const float MOVE_RESTORE_MARGIN = 1f;

		private const float MOVE_INPUT_MARGIN = 15f;

		private Action<UISwipe.SwipeDirection> onSwipe;

		private Action<Vector2> onDragAction;

		public bool isActive = true;

		public Vector2 startPosition;

		public Vector2 moved;

		public bool isSwiped;

		public bool isDrag;

		/// <summary>
		/// True during a drag, or while leftover movement is longer than the 15-unit input margin.
		/// </summary>
		public bool isSwiping
		{
			get
			{
				return this.isDrag || this.moved.magnitude > 15f;
			}
		}

		/// <summary>
		/// Turning the swipe back on from inactive clears any stale drag state first.
		/// </summary>
		public void SetEnable(bool flag)
		{
			if (!this.isActive && flag)
			{
				this.Cancel();
			}
			this.isActive = flag;
		}

		public void Cancel()
		{
			this.startPosition = Vector2.zero;
			this.moved = Vector2.zero;
			this.isSwiped = false;
			this.isDrag = false;
		}

		public void Activate(bool flag)
		{
			this.SetEnable(flag);
		}

		public void ResetAction()
		{
			this.Cancel();
		}

		public void SetOnSwipeAction(Action<UISwipe.SwipeDirection> action)
		{
			this.onSwipe = action;
		}

		public void SetOnDragAction(Action<Vector2> action)
		{
			this.onDragAction = action;
		}

		private void Update()
		{
			if (!this.isDrag)
			{
				if (this.moved.magnitude > 1f)
				{
					// Outside a drag, moved halves every frame and snaps to zero once its length
					// is 1 or less.
					this.moved = this.moved * 0.5f * Mathf.Pow(1f, Time.deltaTime);
				}
				else
				{
					this.moved = Vector2.zero;
				}
			}
			if (this.onDragAction != null)
			{
				this.onDragAction(this.moved);
			}
		}

		public override void OnBeginDrag(PointerEventData eventData)
		{
			if (this.isActive)
			{
				this.isDrag = true;
				this.isSwiped = false;
				// Uses the raw mouse position instead of the event data, and each drag step
				// measures from the last position read.
				this.startPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			}
			base.OnBeginDrag(eventData);
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (this.isActive && !this.isSwiped && this.isDrag)
			{
				Vector2 b = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
				this.moved += b - this.startPosition;
				this.startPosition = b;
				// Example: moved (160, 40) has length about 165, which is over 150; since |x| is
				// greater than |y| and x is positive, Right is reported. isSwiped then blocks
				// further swipes until the drag ends.
				if (this.onSwipe != null && this.moved.magnitude > 150f)
				{
					if (Mathf.Abs(this.moved.x) > Mathf.Abs(this.moved.y))
					{
						this.onSwipe((this.moved.x <= 0f) ? UISwipe.SwipeDirection.Left : UISwipe.SwipeDirection.Right);
					}
					else
					{
						this.onSwipe((this.moved.y <= 0f) ? UISwipe.SwipeDirection.Down : UISwipe.SwipeDirection.Up);
					}
					this.isSwiped = true;
					this.moved = Vector2.zero;
				}
			}
			base.OnDrag(eventData);
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			this.isDrag = false;
			this.isSwiped = false;
			base.OnEndDrag(eventData);
		}
	}
}
