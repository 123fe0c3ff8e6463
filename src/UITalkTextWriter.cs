using Jalsato.Service.Common;
using System.Text;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Reveals text in a UIText one character at a time, like a typewriter, at speed characters per
	/// second. Play resets the state, and Update appends whatever portion has become due.
	/// </summary>
	public class UITalkTextWriter : MonoBehaviour
	{
		private const float DEFAULT_SPEED = 20f;

		private const int STRING_BUILDER_CAPACITY = 128;

		public UIText target;

		public float speed = 20f;

		private StringBuilder sb = new StringBuilder(128);

		private string writeText;

		private bool playing;

		private float time;

		private int position;

		private void Update()
		{
			if (!this.playing)
			{
				return;
			}
			this.time += this.speed * Time.deltaTime;
			// time counts characters due. For example, at speed 20, after 0.5 s time is 10, so
			// characters from position up to 10 are appended.
			if ((float)this.sb.Length < this.time)
			{
				float num = Mathf.Min(this.time, (float)this.writeText.Length);
				int num2 = (int)Mathf.Min(num, this.time);
				this.sb.Append(this.writeText.Substring(this.position, num2 - this.position));
				this.position = num2;
				// Playback stops only once time has gone past the full length, so the whole text
				// has already been appended by then.
				if (this.time > (float)this.writeText.Length)
				{
					this.playing = false;
				}
			}
			this.target.text = this.sb.ToString();
		}

		public void Play(string text)
		{
			this.writeText = text;
			this.playing = true;
			this.time = 0f;
			this.target.text = string.Empty;
			this.sb.Length = 0;
			this.sb.Capacity = 128;
			this.position = 0;
		}
	}
}
