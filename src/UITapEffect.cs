using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Plays a two-burst tap particle effect, timed by a small state machine advanced in Update.
	/// Play emits the first burst at once. The second burst follows after 0.133 s, and the effect
	/// ends 0.633 s after that, when IsPlaying turns false.
	/// </summary>
	public class UITapEffect : MonoBehaviour
	{
		private enum State
		{
			None,
			Start,
			WaitSecondLaunch,
			SecondLaunch,
			WaitFinish,
			End
		}

		private const float WAIT_SECOND_LAUNCH = 0.133f;

		private const float WAIT_FINISH = 0.633f;

		[SerializeField]
		private List<ParticleSystem> tapEffects;

		[SerializeField]
		private ParticleSystem tapCircle;

		[SerializeField]
		private ParticleSystem tapLight;

		private bool isPlaying;

		private UITapEffect.State state;

		private float time;

		private float interval;

		private void Awake()
		{
			this.state = UITapEffect.State.None;
		}

		public void Play()
		{
			this.isPlaying = true;
			this.state = UITapEffect.State.Start;
			this.StartEffect();
		}

		private void StartEffect()
		{
			// First burst: one circle, one light and three particles from each extra effect
			// system.
			this.tapCircle.Emit(1);
			this.tapLight.Emit(1);
			for (int i = 0; i < this.tapEffects.Count; i++)
			{
				this.tapEffects[i].Emit(3);
			}
			this.state = UITapEffect.State.WaitSecondLaunch;
			this.interval = 0.133f;
			this.time = 0f;
		}

		private void WaitSecondlaunch()
		{
			// The time is checked before it is advanced, so the state changes on the first frame
			// after the interval has passed.
			if (this.time >= this.interval)
			{
				this.state = UITapEffect.State.SecondLaunch;
			}
			this.time += Time.deltaTime;
		}

		/// <summary>
		/// Second burst: two more particles from each extra effect system, then the finish timer is
		/// reset.
		/// </summary>
		private void DoSecondLaunch()
		{
			for (int i = 0; i < this.tapEffects.Count; i++)
			{
				this.tapEffects[i].Emit(2);
			}
			this.state = UITapEffect.State.WaitFinish;
			this.time = 0f;
			this.interval = 0.633f;
		}

		private void WaitFinish()
		{
			if (this.time >= this.interval)
			{
				this.state = UITapEffect.State.End;
			}
			this.time += Time.deltaTime;
		}

		/// <summary>
		/// Reached one frame after End, returning to idle so the effect can be played again.
		/// </summary>
		private void EndEffect()
		{
			this.state = UITapEffect.State.None;
			this.isPlaying = false;
		}

		public bool IsPlaying()
		{
			return this.isPlaying;
		}

		private void Update()
		{
			switch (this.state)
			{
			case UITapEffect.State.None:
				break;
			case UITapEffect.State.Start:
				this.StartEffect();
				break;
			case UITapEffect.State.WaitSecondLaunch:
				this.WaitSecondlaunch();
				break;
			case UITapEffect.State.SecondLaunch:
				this.DoSecondLaunch();
				break;
			case UITapEffect.State.WaitFinish:
				this.WaitFinish();
				break;
			case UITapEffect.State.End:
				this.EndEffect();
				break;
			}
		}
	}
}
