/*
 * Renders an effect camera into a 512×512 ARGB32 render texture with a 24-bit depth buffer and
 * shows that texture in a RawImage. Init creates and links the texture; OnDestroy unhooks the
 * camera and image before destroying it.
 */
namespace Jalsato.Service.Noraneco {
	using UnityEngine;
	using Jalsato.Service.Common;

	public class HomeEffectController : NoranecoViewController {
		public Camera effectCamera;
		public UnityEngine.UI.RawImage rawImage;

		private RenderTexture renderTexture;

		public HomeEffectController() {
		}

		public void Init() {
			renderTexture = new RenderTexture(512, 512, 24, RenderTextureFormat.ARGB32);
			renderTexture.name = "effectSunshine";

			effectCamera.targetTexture = renderTexture;
			rawImage.texture = renderTexture;
		}

		void OnDestroy() {
			if(effectCamera != null) {
				effectCamera.targetTexture = null;
			}
			if(rawImage != null) {
				rawImage.texture = null;
			}
			if(renderTexture != null) {
				Destroy(renderTexture);
				renderTexture = null;
			}
		}
	}
}
