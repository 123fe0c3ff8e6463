/*
 * Shows a sprite inside an animated frame: setImage sizes every layer to the sprite's pixel size.
 * startAnimation then scrolls the line texture, sweeps the scanline and jitters the noise texture.
 * The two tweens repeat without end until StopAnimation cancels them. The noise coroutine also
 * stops on its own once the noise object is deactivated.
 */
using System.Collections;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
	public class TalkReferenceWindowWidget : Widget
	{
		public RectTransform wrapper;
		public RectTransform wrapperSideLeft;
		public RectTransform wrapperSideRight;
		public UIImage image;
		public RawImage noise;
		public RawImage line;
		public UIImage eff;
		public RectTransform mask;
		public UIImage scanline;
		public UIImage sideLeft;
		public UIImage sideRight;
		public Sprite sprite;
		Vector2 spriteSize;
		Coroutine noiseCoroutine;

		/// <summary>
		/// setImage must run before startAnimation because the scanline tween's range comes from
		/// spriteSize; with no sprite, spriteSize keeps its earlier value.
		/// </summary>
		public void OnEntryAnimation()
		{
			setImage();

			GetComponent<Animator>().Play("ShowStart");

			startAnimation();
		}

		public void OnExitAnimation()
		{
			GetComponent<Animator>().Play("HideStart");
		}

		public void StopAnimation()
		{
			LeanTween.cancel(gameObject);
			if(noiseCoroutine != null)
			{
				StopCoroutine(noiseCoroutine);
				noiseCoroutine = null;
			}
		}

		void setImage()
		{
			if(sprite == null)
			{
				return;
			}

			image.sprite = sprite;
			spriteSize = sprite.rect.size;

			image.rectTransform.sizeDelta = spriteSize;

			noise.rectTransform.sizeDelta = spriteSize;
			// The noise texture tiles once per 128 pixels: a 256×128 sprite gives a UV size of
			// 2×1.
			noise.uvRect = new Rect(Vector2.zero, new Vector2(spriteSize.x / 128f, spriteSize.y / 128f));

			line.rectTransform.sizeDelta = spriteSize;
			// Same tiling with a 32-pixel period, so a 256-wide sprite repeats the line texture 8
			// times.
			line.uvRect = new Rect(Vector2.zero, new Vector2(spriteSize.x / 32f, spriteSize.y / 32f));

			eff.rectTransform.sizeDelta = new Vector2(spriteSize.x + 40f, spriteSize.y + 40f);

			mask.sizeDelta = spriteSize;

			scanline.rectTransform.sizeDelta = new Vector2(spriteSize.x, scanline.rectTransform.sizeDelta.y);
			scanline.rectTransform.localPosition = new Vector3(0f, spriteSize.y + scanline.rectTransform.sizeDelta.y, 0f);

			wrapperSideLeft.localPosition = new Vector3(-(spriteSize.x / 2f + 8f), 0f, 0f);
			sideLeft.rectTransform.sizeDelta = new Vector2(sideLeft.rectTransform.sizeDelta.x, spriteSize.y + 108);
			// Side pieces are offset by half the width beyond 512, so a 512-wide sprite leaves
			// them at 0 and a 640-wide one moves the left piece to -64.
			sideLeft.rectTransform.localPosition = new Vector3(-(spriteSize.x - 512) / 2f, 0f, 0f);

			wrapperSideRight.localPosition = new Vector3(spriteSize.x / 2f + 8f, 0f, 0f);
			sideRight.rectTransform.sizeDelta = new Vector2(sideRight.rectTransform.sizeDelta.x, spriteSize.y + 108);
			sideRight.rectTransform.localPosition = new Vector3((spriteSize.x - 512) / 2f, 0f, 0f);
		}

		void startAnimation()
		{
			// 横線を移動
			LeanTween.value(gameObject, (float val) =>
			{
				line.uvRect = new Rect(new Vector2(0, val), line.uvRect.size);
			}, 0f, 1f, 1f).setRepeat(-1);

			// スキャンラインを移動
			LeanTween.value(gameObject, (float val) =>
			{
				// Sweeps from just above the image to just below it over 3 seconds, then jumps
				// back and repeats.
				scanline.rectTransform.localPosition = new Vector3(0f, val, 0f);
			}, spriteSize.y + scanline.rectTransform.sizeDelta.y, -(spriteSize.y + scanline.rectTransform.sizeDelta.y), 3f).setRepeat(-1);

			// noiseを変化
			noiseCoroutine = StartCoroutine(noiseAnimation());
		}

		IEnumerator noiseAnimation()
		{
			while(noise.gameObject.activeSelf)
			{
				noise.uvRect = new Rect(new Vector2(Random.Range(0f, 1f), Random.Range(0f, 1f)), noise.uvRect.size);
				yield return new WaitForSeconds(1f / 30f);
			}
		}
	}
}
