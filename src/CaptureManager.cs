/*
 * Renders a camera into a temporary render texture to build a sprite, and keeps captured sprites
 * by string key in a singleton. Replacing or clearing entries destroys the old sprites, so sprites
 * handed to AddCapture are managed from then on by this class.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class CaptureManager : Singleton<CaptureManager>
	{

		private Dictionary<string, Sprite> spriteDict = new System.Collections.Generic.Dictionary<string, UnityEngine.Sprite>();

		/// <summary>
		/// The camera's targetTexture and RenderTexture.active are reset to null after rendering.
		/// The texture is destroyed once Util has built the sprite from it, so the caller receives
		/// only the sprite.
		/// </summary>
		public Sprite Capture(Camera camera, int width, int height, int blurCount, int depth = 16)
		{
			Camera targetCamera = camera;

			RenderTexture renderTexture = new RenderTexture(width, height, depth);
			renderTexture.DiscardContents();
			RenderTexture.active	= renderTexture;
			targetCamera.targetTexture	= renderTexture;
			targetCamera.Render ();

			targetCamera.targetTexture	= null;
			RenderTexture.active		= null;

			Sprite capturedSprite = Util.CreateCapturedSprite(renderTexture, blurCount);

			Object.Destroy(renderTexture);

			return capturedSprite;
		}

		/// <summary>
		/// The previous sprite under an existing key is destroyed before the new one takes its
		/// place.
		/// </summary>
		public void AddCapture(string key, Sprite value)
		{
			if(spriteDict.ContainsKey(key))
			{
				Object.Destroy(spriteDict[key]);
				spriteDict[key] = value;
			}
			else
			{
				spriteDict.Add(key, value);
			}
		}

		public Sprite GetCapture(string key)
		{
			if(spriteDict.ContainsKey(key))
			{
				return spriteDict[key];
			}

			return null;
		}

		public void Destroy()
		{
			foreach(KeyValuePair<string, Sprite> pair in spriteDict)
			{
				if(pair.Value != null)
				{
					Object.Destroy(pair.Value);
				}
			}

			spriteDict.Clear();
		}

		/// <summary>
		/// Keeps the home and garage captures. Keys are collected first and removed after the loop
		/// because a dictionary can't change while it is enumerated; entries holding null sprites
		/// stay in.
		/// </summary>
		public void DestroyOtherHome()
		{
			List<string> removeKeys = new List<string>();
			foreach(KeyValuePair<string, Sprite> pair in spriteDict)
			{
				if(pair.Key == "home") continue;
				if(pair.Key == "garage") continue;

				if(pair.Value != null)
				{
					Object.Destroy(pair.Value);
					removeKeys.Add(pair.Key);
				}
			}

			removeKeys.ForEach((string val) =>
			{
				spriteDict.Remove(val);
			});
		}
	}
}
