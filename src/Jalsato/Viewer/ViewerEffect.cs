/*
 * Loops an effect once the viewer is initialized. Update calls Show, which starts a coroutine that
 * waits Delay seconds and then plays Effect on Target's effect player, or on the global player at
 * GridPosition when there is no Target. When that effect id stops playing, Show runs again.
 */
using System.Collections;
using UnityEngine;

using Jalsato.Service.Noraneco.Map;



namespace Jalsato.Viewer
{
	public class ViewerEffect : MonoBehaviour
	{
		public GameObject Effect = null;
		public ViewerObject Target = null;
		public Vector3 GridPosition = Vector3.zero;
		public float Delay = 0;
		public float Radius = 0f;
		public float Scale = 1f;
		
		private int effectId = 0;
		private IEnumerator coroutine = null;
		
		private bool isPlay = false;
		private bool isInitialized = false;
		
		private void Show()
		{
			// Cleared so Update stops polling the old effect id while the next delayed start
			// waits.
			isPlay = false;
			
			if(Effect != null)
			{
				coroutine = Play();
				StartCoroutine(coroutine);
			}
			
			// Set even when Effect is null, so in that case Show runs only once.
			isInitialized = true;
		}
		
		private IEnumerator Play()
		{
			yield return new WaitForSeconds(Delay);
			
			if(Target != null) 
			{
				effectId = Target.model.GetEffectPlayer().PlayEffect(Effect.name, Radius, 1f, false, Scale);
			}
			else 
			{
				effectId = GlobalEffectPlayer.SharedInstance().PlayEffect(Effect.name, GridPosition, Radius, true, 1f, false, Scale);
			}
			
			isPlay = true;
			
			yield return null;
		}
		
		void Update ()
		{
			if(! ViewerInitializer.SharedInstance().Initialized)
			{
				return;
			}
			
			if(! isInitialized)
			{
				Show();
			}
			
			if(isPlay == true)
			{
				if(Target != null)
				{
					if(! Target.model.GetEffectPlayer().IsPlaying(effectId))
					{
						Show();
					}
				}
				else
				{
					if(! GlobalEffectPlayer.SharedInstance().IsPlaying(effectId))
					{
						Show();
					}
				}
			}
		}
		
	}
}
