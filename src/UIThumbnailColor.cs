using Jalsato.Service.Common;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Tints a thumbnail image through the colors of the active status conditions, one after
	/// another: fade in from white for 0.3 s, hold for 0.3 s, fade back to white for 0.3 s, then
	/// move to the next. The class isn't a component, so its owner must call Init first and then
	/// call Update each frame. Dead and Alive stop the cycle and set the image to grey or white.
	/// </summary>
	public class UIThumbnailColor
	{
		public enum State
		{
			None,
			FadeIn,
			Show,
			FadeOut,
			Next
		}

		private const float SHOW_INTERVAL = 0.3f;

		private const float FADE_INTERVAL = 0.3f;

		public int id;

		private UIImage icon;

		private UIThumbnailColor.State state;

		/// <summary>
		/// Tint color for each condition key, read for the entry of abnormalList at current.
		/// </summary>
		private Dictionary<ulong, Color> showColorList;

		private List<ulong> abnormalList;

		private ulong playEffectCondition;

		private int num;

		private int current;

		private float time;

		public void Init(UIImage image)
		{
			this.showColorList = new Dictionary<ulong, Color>();
			this.abnormalList = new List<ulong>();
			this.playEffectCondition = 0uL;
			this.num = 0;
			this.current = 0;
			this.time = 0f;
			this.state = UIThumbnailColor.State.None;
			this.icon = image;
		}

		private void Kick()
		{
			// If the list has entries and the cycle is idle, it restarts from the first entry. If
			// a cycle is already running, it is left alone. If the list is empty, the image goes
			// back to white.
			this.num = this.abnormalList.Count;
			if (this.num > 0)
			{
				if (this.state == UIThumbnailColor.State.None)
				{
					this.state = UIThumbnailColor.State.FadeIn;
					this.current = 0;
					this.time = 0f;
				}
			}
			else
			{
				this.current = 0;
				this.state = UIThumbnailColor.State.None;
				this.icon.color = Color.white;
			}
		}

		public void UpdateStatusAbnormal(HashSet<int> buffHash)
		{
			ulong num = 0uL;
			ulong playEffectCondition = this.playEffectCondition;
			this.CheckEffectEnd(num);
			this.CheckEffectStart(num);
			// The list is rebuilt and the cycle restarted only when the condition value differs
			// from the last one applied.
			if (num == playEffectCondition)
			{
				return;
			}
			this.BuildList();
			this.playEffectCondition = num;
			this.Kick();
		}

		private void CheckEffectEnd(ulong condition)
		{
		}

		private void CheckEffectStart(ulong condition)
		{
		}

		private void BuildList()
		{
			this.abnormalList.Clear();
		}

		private void UpdateFadeIn()
		{
			if (this.time >= 0.3f)
			{
				this.icon.color = this.showColorList[this.abnormalList[this.current]];
				this.time = 0f;
				this.state = UIThumbnailColor.State.Show;
			}
			else
			{
				// Linear blend from white to the tint. At time 0.15 the weight is 0.5, giving half
				// white and half color.
				float num = this.time / 0.3f;
				this.icon.color = (1f - num) * Color.white + num * this.showColorList[this.abnormalList[this.current]];
				this.time += Time.deltaTime;
			}
		}

		private void UpdateShow()
		{
			// With no entries, the timer stays at zero and the hold never ends.
			if (this.num <= 0)
			{
				this.time = 0f;
				return;
			}
			if (this.time >= 0.3f)
			{
				this.time = 0f;
				this.state = UIThumbnailColor.State.FadeOut;
			}
			else
			{
				this.time += Time.deltaTime;
			}
		}

		private void UpdateFadeOut()
		{
			if (this.time >= 0.3f)
			{
				this.time = 0f;
				this.icon.color = Color.white;
				this.state = UIThumbnailColor.State.Next;
			}
			else
			{
				float num = this.time / 0.3f;
				this.icon.color = (1f - num) * this.showColorList[this.abnormalList[this.current]] + num * Color.white;
				this.time += Time.deltaTime;
			}
		}

		private void UpdateNext()
		{
			this.current++;
			// Wraps to the first entry. For example, index 2 of 3 becomes 3 % 3 = 0.
			this.current %= this.num;
			this.time = 0f;
			this.state = UIThumbnailColor.State.FadeIn;
		}

		public void Update()
		{
			switch (this.state)
			{
			case UIThumbnailColor.State.None:
				break;
			case UIThumbnailColor.State.FadeIn:
				this.UpdateFadeIn();
				break;
			case UIThumbnailColor.State.Show:
				this.UpdateShow();
				break;
			case UIThumbnailColor.State.FadeOut:
				this.UpdateFadeOut();
				break;
			case UIThumbnailColor.State.Next:
				this.UpdateNext();
				break;
			}
		}

		/// <summary>
		/// Stops the cycle and tints the icon mid grey. Alive does the same but restores white.
		/// </summary>
		public void Dead()
		{
			this.abnormalList.Clear();
			this.playEffectCondition = 0uL;
			this.current = 0;
			this.state = UIThumbnailColor.State.None;
			this.icon.color = new Color(0.5f, 0.5f, 0.5f);
		}

		public void Alive()
		{
			this.abnormalList.Clear();
			this.playEffectCondition = 0uL;
			this.current = 0;
			this.state = UIThumbnailColor.State.None;
			this.icon.color = Color.white;
		}
	}
}
