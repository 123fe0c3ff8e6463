/*
 * Counts down to a lineup expiry time in server time. It redraws the remaining-time text at once
 * on Init and then about every half second from Update.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GuildTimeLeftWidget : Widget
    {
		public UIImage timeLeftBg;
		public UIText timeLeftValue;
		public UIText timeLeftLabel;

		int lineupExpireAt;

		int nextUpdate;
		float interval;

		public GuildTimeLeftWidget ()
		{}
		
		public void Init (int lineupExpireAt)
		{
			this.lineupExpireAt = lineupExpireAt;
			
			Set (ServerTime.now);
		}
		
		void Set (int now)
		{
			// Past expiry the display stays at zero instead of going negative.
			int leftTime = lineupExpireAt - now;
			if (leftTime <= 0) {
				leftTime = 0;
			}
			this.timeLeftValue.text = UIUtility.GetTimeSimpleFullString (leftTime);
		}

		void Update ()
		{
			this.interval += Time.deltaTime;
			
			
			if (0.5f < interval) {
				int now = ServerTime.now;
				Set (now);
				// Reset to zero instead of subtracted, so any time beyond 0.5 s is dropped.
				this.interval = 0f;
			}
		}
    }
}
