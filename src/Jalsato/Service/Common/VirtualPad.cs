/*
 * Turns touch or left-mouse input into a virtual pad. Each Update call first samples the tracked
 * finger's scaled position, then runs the current state of a state machine that moves from start
 * to idle and between idle and in-action. Idle fires the press callback when exactly one touch is
 * counted, in-action reports the offset from the press point each frame, and release reports the
 * last seen position.
 */
using System;
using UnityEngine;
using Jalsato.Ville;

namespace Jalsato.Service.Common
{
	public class VirtualPad
	{
		private StateMachine mStateMachine;

		public bool InAction { get; private set; }

		private VirtualPad()
		{
			initState();
		}

		private void initState()
		{
			mStateMachine = new StateMachine("VirtualPad");
			mStateMachine.DisableLog = true;
			// StateStart only switches to StateIdle.
			mStateMachine.Spawn(StateStart);
		}

		private void execState()
		{
			mStateMachine.Exec();
		}

		private void StateIdle()
		{
			InAction = false;
			if (TouchNum.instance.Num != 1)
			{
				return;
			}
			// Press

			SearchDraggingFingerId();
			// Update sampled the position before the finger id was chosen, so it is sampled again
			// here and startPosition belongs to the newly found finger.
			UpdatePosition();

			startPosition = currPosition;
			if (onPressCallback != null)
			{
				onPressCallback(startPosition);
			}

			mStateMachine.SwitchTo(StateInAction);
		}

		private void SearchDraggingFingerId()
		{
			foreach (var touch in Input.touches)
			{
				// Takes the first touch that began this frame; if none began, the previous id is
				// kept.
				if (touch.phase == TouchPhase.Began)
				{
					DraggingFingerId = touch.fingerId;
					break;
				}
			}
		}

		private void StateInAction()
		{
			InAction = true;
			// Release
			if (TouchNum.instance.Num == 0)
			{
				if (onReleaseCallback != null)
				{
					onReleaseCallback(lastPosition);
				}
				mStateMachine.SwitchTo(StateIdle);
			}
			// Action
			else if (onActionCallback != null)
			{
				// With start (100,50) and current (130,40), the action callback gets (30,-10).
				onActionCallback(currPosition - startPosition);
			}
		}

		private void StateStart()
		{
			mStateMachine.SwitchTo(StateIdle);
		}

		private static VirtualPad instance_;

		public static VirtualPad instance
		{
			get
			{
				if (instance_ == null)
				{
					instance_ = new VirtualPad();
				}
				return instance_;
			}
		}

		public static void DestroyInstance()
		{
			// The next access to instance builds a new pad with a fresh state machine and no
			// callbacks.
			instance_ = null;
		}

		private Action<Vector3> onPressCallback;
		private Action<Vector3> onActionCallback;
		private Action<Vector3> onReleaseCallback;

		/// <summary>
		/// Each call replaces all three callbacks, and onRelease defaults to null.
		/// </summary>
		public void SetCallbacks(Action<Vector3> onPress, Action<Vector3> onAction, Action<Vector3> onRelease = null)
		{
			onPressCallback = onPress;
			onActionCallback = onAction;
			onReleaseCallback = onRelease;
		}

		public void ClearCallbacks()
		{
			onPressCallback = null;
			onActionCallback = null;
			onReleaseCallback = null;
		}

		public void Update()
		{
			UpdatePosition();
			execState();
		}

		private Vector2 startPosition;
		private Vector2 currPosition;
		private Vector2 lastPosition;

		/// <summary>
		/// -1 matches no finger until a press picks one.
		/// </summary>
		private int DraggingFingerId = -1;

		private void UpdatePosition()
		{
			// Get Position
			if (Input.touchCount > 0)
			{
				foreach (Touch touch in Input.touches)
				{
					if (touch.fingerId != DraggingFingerId)
					{
						continue;
					}

					currPosition = new Vector2(touch.position.x * TouchNum.VelocityScale,
						touch.position.y * TouchNum.VelocityScale);
					// lastPosition is not zeroed when input stops, unlike currPosition, so the
					// release callback gets the last position seen.
					lastPosition = currPosition;
				}
			}
			else if (Input.GetMouseButton(0))
			{
				currPosition = new Vector2(Input.mousePosition.x * TouchNum.VelocityScale,
					Input.mousePosition.y * TouchNum.VelocityScale);
				lastPosition = currPosition;
			}
			else
			{
				currPosition = Vector2.zero;
			}
		}
	} // class
} // namespace
