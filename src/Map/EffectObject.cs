/*
 * Controls one effect object's lifetime. Awake caches its components and leaves the object
 * inactive until Play, Pause and Resume freeze and restore the particle system and animator, and
 * Refresh clears all state and deactivates the object for reuse. FadeOut arms a countdown that
 * Update turns into falling vertex-color alpha, and Update also turns the object to match the map
 * camera while billboarding is on.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class EffectObject : MonoBehaviour
	{
	    MeshFilter meshFilter;
	    ParticleSystem pSystem;
		Renderer mRenderer;
		bool isFadeOut;
	    float fadeOutDuration;
		float waitDuration;
		bool particleLoop;
		Animator animator;
		/// <summary>
		/// Animator speed saved by Pause. Zero means nothing is stored, so Resume leaves the
		/// animator alone.
		/// </summary>
		float defaultAnimatorSpeed;

		bool isPause;
		bool isBillboard;

	    protected void Awake()
	    {
			meshFilter = GetComponent<MeshFilter>();
	        pSystem = GetComponent<ParticleSystem>();
	
	        if (pSystem != null)
	        {
	            // Saved so that Refresh can restore looping after FadeOut switches it off.
	            particleLoop = pSystem.main.loop;
	        }
			mRenderer = GetComponent<Renderer>();
			animator = GetComponent<Animator> ();
			
			// Starting disabled and inactive keeps Update from running until Play is called.
			this.enabled = false;
	        this.gameObject.SetActive(false);
	    }

		public void Show()
		{
			if (mRenderer != null)
			{
				mRenderer.enabled = true;
			}
		}

		public void Hide()
		{
			if (mRenderer != null)
			{
				mRenderer.enabled = false;
			}
		}

		public void Play()
		{
			this.gameObject.SetActive(true);
	        if (pSystem != null)
	        {
	            pSystem.Play(true);
	        }
	        this.enabled = true;
		}

		public void Stop()
	    {
	        if (pSystem != null)
	        {
	            pSystem.Stop(true);
	        }
	        this.enabled = false;
	        this.gameObject.SetActive(false);
	    }

		public void Pause()
		{
			if (isPause)
			{
				return;
			}
			if (pSystem != null)
			{
				pSystem.Pause(true);
			}
			// A speed that is already 0 is not saved, so Resume never writes a zero speed back.
			if (animator != null && animator.speed != 0)
			{
				defaultAnimatorSpeed = animator.speed;
				animator.speed = 0;
			}
			isPause = true;
		}

		public void Resume()
		{
			if (!isPause)
			{
				return;
			}
			if (pSystem != null)
			{
				pSystem.Play(true);
			}
			if (animator != null && defaultAnimatorSpeed != 0)
			{
				animator.speed = defaultAnimatorSpeed;
				defaultAnimatorSpeed = 0;
			}
			isPause = false;
		}

		public void Refresh()
	    {
			if (pSystem != null)
	        {
	            pSystem.Clear(true);
	            var main = pSystem.main;
	            main.loop = particleLoop;
	        }
	        this.enabled = false;
	        this.gameObject.SetActive(false);
			isPause = false;
			isFadeOut = false;
			waitDuration = 0;
			// Restores the full alpha that a previous FadeOut lowered.
			if (meshFilter != null && fadeOutDuration > 0f)
			{
				updateMeshColor(fadeOutDuration);
				fadeOutDuration = 0;
			}
	    }

		public void FadeOut(float duration)
		{
			if (pSystem != null)
			{
				var main = pSystem.main;
				if (main.loop)
				{
					main.loop = false;
				}
			}
			if (meshFilter != null)
			{
				// fadeOutDuration stays set after the fade ends, and Refresh later uses it to
				// bring alpha back to 1.
				fadeOutDuration = duration;
				waitDuration = duration;
				isFadeOut = true;
			}
		}

		public void Billboard(bool flag)
		{
			isBillboard = flag;
		}

	    void Update()
	    {
	        if (this.isFadeOut && waitDuration > 0f)
	        {
				// Alpha is remain divided by fadeOutDuration. With a 2 second fade, 0.5 seconds in
				// gives 1.5 / 2 = 0.75. An overshoot below zero is clamped to 0, which gives alpha
				// 0 and ends the fade.
				waitDuration -= Time.deltaTime;
				if(waitDuration < 0f)
				{
					isFadeOut = false;
					waitDuration = 0;
				}
				updateMeshColor(waitDuration);
	        }
	        if (isBillboard && this.transform.hasChanged)
	        {
	            var tmp = this.transform.position;
	            // Placing the object at the camera and looking one unit along the camera's forward
	            // copies the camera's rotation. The original position is then put back.
	            this.transform.position = MapCamera.Instance.transform.position;
	            this.transform.LookAt(MapCamera.Instance.transform.position + MapCamera.Instance.transform.forward);
	            this.transform.position = tmp;
	            // Writing the position sets hasChanged again, so it is cleared here to skip this
	            // work until something else moves the transform.
	            this.transform.hasChanged = false;
	        }

	    }

		private void updateMeshColor(float remain)
		{
			Mesh newMesh = new Mesh();

			Mesh mesh = meshFilter.mesh;
			newMesh = mesh;
			
			Color[] newColors = new Color[mesh.colors.Length];
			for (int i = 0; i < mesh.colors.Length; i++)
			{
				newColors[i] = new Color(mesh.colors[i].r, mesh.colors[i].g, mesh.colors[i].b, 1.0f * remain / fadeOutDuration);
			}
			newMesh.colors = newColors;
		}
	}
}
