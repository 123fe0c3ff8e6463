/*
 * Manages the particle systems and renderers under an effect as a group. Awake caches them along
 * with each system's loop flag, and Show/Hide and Pause/Resume apply to all of them at once.
 * FadeOut turns looping off so the systems end after their current cycle, Refresh restores the
 * saved flags and normal speed, and Destroy releases their materials.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class EffectParticle : MonoBehaviour
	{
		ParticleSystem[] particles;
		Renderer[] renderers;
		/// <summary>
		/// Indexed like particles, so Refresh can put back each system's own loop setting.
		/// </summary>
		bool[] loopFlags;
		
		bool isPause;
		bool playingFadeOut;

		bool isDestroied;
		
		protected void Awake()
	    {
			this.renderers = this.GetComponentsInChildren<Renderer>();
			this.particles = this.GetComponentsInChildren<ParticleSystem>();
			if (particles != null)
			{
				int loopLen = particles.Length;
				this.loopFlags = new bool[particles.Length];
				for (int i = 0; i < loopLen; i++)
				{
					this.loopFlags[i] = particles[i].main.loop;
				}
			}
			this.playingFadeOut = false;
			this.isPause = false;
	    }

		public void Destroy()
		{
			// The flag lets an explicit call and the later OnDestroy both run this without
			// destroying materials twice.
			if(isDestroied){
				return;
			}
			
			isDestroied = true;
			
			if(renderers != null){
				
				for (int i = renderers.Length - 1; i >= 0; i--){
					if(renderers [i] != null){
						GameObject.Destroy( renderers [i].material);
					}
				}
				
				renderers = null;
			}
			
			
			if(particles != null){
				for (int i = particles.Length - 1; i >= 0; i--){
					
					if(particles [i] != null && particles [i].GetComponent<ParticleSystemRenderer> () != null){
						GameObject.Destroy( particles [i].GetComponent<ParticleSystemRenderer> ().material);
					}

				}
				
				renderers = null;
			}
			
			
		}

		public void OnDestroy()
		{
			Destroy();
		}
		
		public void Show()
		{
			if (renderers != null)
			{
				int len = renderers.Length;
				for (int i = 0; i < len; i++)
				{
					renderers[i].enabled = true;
				}
			}
			if (particles != null)
			{
				int len = particles.Length;
				for (int i = 0; i < len; i++)
				{
					// withChildren is false because child systems are already in the array and get
					// their own call.
					particles[i].Play(false);
				}
			}
		}
		
		public void Hide()
		{
			if (renderers != null)
			{
				int len = renderers.Length;
				for (int i = 0; i < len; i++)
				{
					renderers[i].enabled = false;
				}
			}
			if (particles != null)
			{
				int len = particles.Length;
				for (int i = 0; i < len; i++)
				{
					particles[i].Stop(false);
				}
			}
		}

		public void Play()
		{
		}

		public void Stop()
	    {
	    }

		public void Pause()
		{
			if (isPause)
			{
				return;
			}
			if (particles != null)
			{
				int len = particles.Length;
				for (int i = 0; i < len; i++)
				{
					particles[i].Pause(false);
				}
			}
			isPause = true;
		}
		
		public void Resume()
		{
			if (!isPause)
			{
				return;
			}
			if (particles != null)
			{
				int len = particles.Length;
				for (int i = 0; i < len; i++)
				{
					particles[i].Play(false);
				}
			}
			isPause = false;
		}

		public void ChangeSpeed(float speed)
		{
			if (particles != null)
			{
				int len = particles.Length;
				for (int i = 0; i < len; i++)
				{
					var main = particles[i].main;
					main.simulationSpeed = speed;
				}
			}
		}
		public void ResetSpeed()
		{
			ChangeSpeed(1f);
		}

		public void FadeOut()
		{
			if (particles != null)
			{
				int len = particles.Length;
				for (int i = 0; i < len; i++)
				{
					var main = particles[i].main;
					// With loop off, each system finishes its current cycle and then stops.
					main.loop = false;
				}
				playingFadeOut = true;
			}
		}

		public void Refresh()
		{
			if (playingFadeOut)
			{
				if (particles != null)
				{
					int len = particles.Length;
					for (int i = 0; i < len; i++)
					{
						var main = particles[i].main;
						// Relies on particles being the same array that Awake read the flags from.
						main.loop = loopFlags[i];
					}
				}
				playingFadeOut = false;
			}
			// Speed is reset and the pause flag is cleared even when no fade-out was played.
			ResetSpeed();
			isPause = false;
		}
	}
}
