/*
 * Turns quick swipes on this UI element into a list of directions, and clears that list when a
 * press is held longer than one second. Only one pointer is tracked at a time: the first press is
 * stored and other presses are ignored until it lifts. Each release decides the direction from the
 * press and release positions.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;


namespace Jalsato.Service.Noraneco
{
	public class HiddenCommand : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
	{
		public enum CommandDirection
		{
			Up,
			Down,
			Right,
			Left,
		}

		/// <summary>
		/// Durations are in seconds of Time.realtimeSinceStartup, so timeScale does not affect
		/// them.
		/// </summary>
		private const float LONG_PRESS_THRESHOLD_DURATION = 1f; 
		private const float SWIPE_THRESHOLD_DURATION = 0.28f; 
		/// <summary>
		/// Largest sideways drift, in pixels, still allowed for a straight swipe.
		/// </summary>
		private const float DIRECTION_THRESHOLD_WIDTH = 130f;

		private PointerEventData currentEventData;
		private Dictionary<int, float> pointerDownTimes = new Dictionary<int, float>();
		private List<CommandDirection> commands = new List<CommandDirection>();
		/// <summary>
		/// Direction sequence of eight steps, compared against the recorded commands.
		/// </summary>
		private static CommandDirection[] battleButtonCommands = new CommandDirection[]{
			CommandDirection.Up,
			CommandDirection.Up,
			CommandDirection.Down,
			CommandDirection.Down,
			CommandDirection.Left,
			CommandDirection.Right,
			CommandDirection.Left,
			CommandDirection.Right,
		};


		public void Update()
		{
			float downTime;
			if (currentEventData != null && this.pointerDownTimes.TryGetValue(currentEventData.pointerId, out downTime))
			{
				// Runs every frame while the hold lasts, so the commands stay cleared until
				// release.
				if (Time.realtimeSinceStartup - downTime > LONG_PRESS_THRESHOLD_DURATION) // 長押し
				{
					// ロングタップでデバッグコマンドをクリアする。
					if (commands.Count == battleButtonCommands.Length)
					{
						for (int i = 0; i != battleButtonCommands.Length; ++i)
						{
							if (commands[i] != battleButtonCommands[i])
							{
								break;
							}
						}
					}
					commands.Clear();
				}
			}
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			// A second pointer pressed while one is tracked is ignored.
			if (this.currentEventData == null)
			{
				this.currentEventData = eventData;
				this.pointerDownTimes[this.currentEventData.pointerId] = Time.realtimeSinceStartup;
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			if (this.currentEventData == eventData)
			{
				float downTime;
				if (this.pointerDownTimes.TryGetValue(this.currentEventData.pointerId, out downTime))
				{
					// Releases slower than 0.28 s add no direction, but they still end tracking
					// below.
					if (Time.realtimeSinceStartup - downTime <= SWIPE_THRESHOLD_DURATION) // スワイプ動作
					{
						float absCoordinateXDiff = Mathf.Abs(this.currentEventData.position.x - this.currentEventData.pressPosition.x);
						float absCoordinateYDiff = Mathf.Abs(this.currentEventData.position.y - this.currentEventData.pressPosition.y);

						// E.g. press (100,100) and release (150,300): dx 50, dy 200 gives Up. A
						// drift of 130 or more, or dx equal to dy, adds nothing.
						if (this.currentEventData.position.y > this.currentEventData.pressPosition.y && absCoordinateXDiff < HiddenCommand.DIRECTION_THRESHOLD_WIDTH && absCoordinateXDiff < absCoordinateYDiff)
						{
							commands.Add(CommandDirection.Up);
						}
						else if (this.currentEventData.position.y < this.currentEventData.pressPosition.y && absCoordinateXDiff < HiddenCommand.DIRECTION_THRESHOLD_WIDTH && absCoordinateXDiff < absCoordinateYDiff)
						{
							commands.Add(CommandDirection.Down);
						}
						else if (this.currentEventData.position.x < this.currentEventData.pressPosition.x && absCoordinateYDiff < HiddenCommand.DIRECTION_THRESHOLD_WIDTH && absCoordinateXDiff > absCoordinateYDiff)
						{
							commands.Add(CommandDirection.Left);
						}
						else if (this.currentEventData.position.x > this.currentEventData.pressPosition.x && absCoordinateYDiff < HiddenCommand.DIRECTION_THRESHOLD_WIDTH && absCoordinateXDiff > absCoordinateYDiff)
						{
							commands.Add(CommandDirection.Right);
						}
					}
				}
				// Tracking ends on every release of the stored pointer, whether or not a direction
				// was added.
				this.currentEventData = null;
			}
		}
	}
}
