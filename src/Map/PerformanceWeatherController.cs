/*
 * Gives a mesh its own copy of its material tinted with MultiplyColor, scrolls that copy's main
 * texture vertically each frame, and optionally turns the mesh to face the camera.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public class PerformanceWeatherController : MonoBehaviour
	{
		public MeshRenderer meshRenderer = null;

		public Color MultiplyColor = Color.white;
		public float VScrollSpeed = 0.01f;
		public bool isBillbord = true;
		private Material sharedMaterial;
		float vOffset;
		bool isInitialized;
		
		private void Awake()
		{
			isInitialized = false;
			if( meshRenderer == null || meshRenderer.sharedMaterial == null ) {
				return;
			}
			
			// Copying keeps the tint and scroll off other renderers that share the original
			// material.
			sharedMaterial = new Material(meshRenderer.sharedMaterial);
			sharedMaterial.SetColor("_Color", MultiplyColor);
			meshRenderer.sharedMaterial = sharedMaterial;
			isInitialized = true;
		}
		
		private void Update() {
			if( isInitialized == false ) {
				return;
			}
			
			// Advances per frame, not per second, and wraps into 0..1.
			vOffset += VScrollSpeed;
			vOffset %= 1.0f;
			sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0, vOffset));
			
			if( isBillbord )
			{
				// Pointing forward along the camera's view makes the mesh face the camera.
				transform.LookAt(transform.position - Camera.main.transform.forward);
			}
		}

		private void OnDestroy()
		{
			if( sharedMaterial != null ) {
				Destroy(sharedMaterial);
			}
		}
	}
}
