/*
 * Plays a character evolution sequence by moving four animators through the states start,
 * performance, appear and end. Meanwhile LeanTween animates an added colour on the character's
 * materials and flies background sprites along splines. Init must run first: it stores the model
 * and the finish callback, and collects the materials that OnCharaShow, OnCharaPerformance and
 * Skip recolour through the _AddColor shader property. OnEntryAnimation raises canSkip and
 * OnProgressEnd drops it, so Skip only acts between those two stages.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco {

	/// <summary>
	/// 進化ムービー再生用仮スクリプト
	/// </summary
	public class CharaEvolutionMock : MonoBehaviour
	{
		public Animator bgAnimator;
		public Animator mainAnimator;
		public Animator ballAnimator;
		public Animator canvasAnimator;
		
		/// <summary>
		/// 等の間に表示する背景用アイテム
		/// 数はここで全て管理
		/// </summary>
		public List<GameObject> itemList;
 		/// <summary>
 		/// Number of itemList entries that OnItemAnimation animates, from index 0 up; the list must
 		/// hold at least this many items or indexing throws.
 		/// </summary>
 		public int itemNum = 12;
		public int rarity;
		
		public UICharacter charaModel;
		List<Material> materialList;

		/// <summary>
		/// Stored by Init and run by OnFinishAnimation, which skips it when null.
		/// </summary>
		Action onFinish; 

		public bool canSkip
		{
			get;
			private set;
		}

		/// <summary>
		/// Cancels tweens registered on this object and on each remaining item, so their update
		/// callbacks stop touching renderers and materials after destruction.
		/// </summary>
		private void OnDestroy()
		{
			LeanTween.cancel(gameObject);
			if (itemList != null)
			{
				for (int i = 0; i < itemList.Count; i++)
				{
					if (itemList[i] != null)
					{
						LeanTween.cancel(itemList[i]);
					}
				}
			}
		}

		public void OnEnabled()
		{
			// Re-runs Init with the model and callback already stored, which rebuilds
			// materialList; charaModel must be assigned first.
			Init(charaModel, onFinish);
		}


		public void OnEntryAnimation()
		{
			mainAnimator.Play("start", 0, 0);
			canSkip = true;
		}


		public void OnFinishAnimation()
		{
			if (onFinish != null)
			{
				onFinish();
			}
		}

		/// <summary>
		/// モックの初期化
		/// </summary>
		public void Init(UICharacter charaModel, Action onFinish)
		{
			this.charaModel = charaModel;
			this.onFinish = onFinish;

			// Reading renderer.material gives each renderer its own material instance, so later
			// _AddColor changes affect only this model.
			materialList = new List<Material>();
			MeshRenderer[] meshRenderers = charaModel.GetComponentsInChildren<MeshRenderer>();
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				materialList.Add(meshRenderers[i].material);
			}
			// The model needs a SkinnedMeshRenderer in its hierarchy; otherwise reading .material
			// on the null result throws.
			materialList.Add(charaModel.GetComponentInChildren<SkinnedMeshRenderer>().material);

			for (int i = 0; i < itemList.Count; i++)
			{
				GameObject item = itemList[i];
				SpriteRenderer itemRenderer = item.GetComponent<SpriteRenderer>();
				Color col = itemRenderer.color;
				itemRenderer.color = col;
			}
		}

		private void modelStandbyCenter()
		{
			charaModel.PlayStandby(true);
		}
		
		public void OnPerfomance()
		{
			charaModel.PlayHomeEmotion();
			StartCoroutine(OnIdle());
		}

		public IEnumerator OnIdle()
		{
			yield return new WaitForSeconds(0.5f);
		}

		public void OnStartEnd()
		{
            bgAnimator.Play("performance", 0, 0);
            mainAnimator.Play("performance", 0, 0);
            ballAnimator.Play("performance", 0, 0);
            canvasAnimator.Play("performance", 0, 0);
		}

		public void OnProgressEnd()
		{
			canSkip = false;
			bgAnimator.Play("appear", 0, 0);
			mainAnimator.Play("appear", 0, 0);
			ballAnimator.Play("appear", 0, 0);
			// Only the canvas state depends on rarity, e.g. rarity 4 plays "appear_rarity4".
			canvasAnimator.Play("appear_rarity" + rarity.ToString(), 0, 0);
			OnCharaShow();
			NoranecoSoundEngine.GetInstance().Play(string.Format("voice_home_{0}_rev", characterAssetName), false, 0.5f);
		}

		public void OnAppearEnd()
		{
			bgAnimator.Play("end", 0, 0);
			mainAnimator.Play("end", 0, 0);
			canvasAnimator.Play("end_rarity" + rarity.ToString(), 0, 0);
		}
		
		public string characterAssetName;

		/// <summary>
		/// キャラクターが徐々に浮かび上がる演出
		/// </summary>
		public void OnCharaShow()
		{
			// Each material jumps to white, then a 0.5 s easeInOutSine tween carries _AddColor to
			// black; the tweens are registered on this object, so cancelling gameObject in Skip or
			// OnDestroy stops them.
			for (int i = 0; i < materialList.Count; i++)
			{
				Material material = materialList[i];
				setCharaAddColor(Color.white, material);
				LeanTween.value(gameObject, Color.white, Color.black, .5f)
					.setEase(LeanTweenType.easeInOutSine)
					.setOnUpdate(
						(Color val) => {
							setCharaAddColor(val, material);
							}
					);
			}
		}

		public void OnCharaPerformance()
		{
			// Reverse of OnCharaShow: _AddColor rises from black to white over 2 s with
			// easeInExpo, staying near black most of the time and brightening sharply at the end.
			for (int i = 0; i < materialList.Count; i++)
			{
				Material material = materialList[i];
				LeanTween.value(gameObject, Color.black, Color.white, 2f)
					.setEase(LeanTweenType.easeInExpo)
					.setOnUpdate(
						(Color val) => {
						 	setCharaAddColor(val, material);
						 }
					);
			}
		}
		private void setCharaAddColor(Color addColor, Material material)
		{
			material.SetColor("_AddColor", addColor);
		}

		public void OnItemAnimation()
		{
			// Starts are staggered evenly over 2.5 s while durations shrink by the same step, so
			// every item ends at 3.5 s: with itemNum 12 the step is about 0.208, item 0 starts at
			// 0 s and runs 3.5 s, item 11 starts at 2.29 s and runs 1.21 s.
			for (int i = 0; i < itemNum; i++)
			{
				GameObject item = itemList[i];
				SpriteRenderer[] itemRenderer = item.GetComponentsInChildren<SpriteRenderer>();

				float delay;
				float duration;
				
				delay = (float)i * (2.5f/(float)itemNum);
				duration = 1f + ((float)itemNum - (float)i) * (2.5f/(float)itemNum);
				
				// side scales the path by 0.8 to 1.2 and is negated for even indices, so
				// neighbouring items mirror each other; num shifts the path vertically and random
				// adds depth jitter.
				float side = UnityEngine.Random.Range(0.8f, 1.2f);
				float num = UnityEngine.Random.Range(-1f, 1f);
				float random = UnityEngine.Random.Range(0f, 0.5f);
				if (i % 2 == 0)
				{
					side *= -1;
				}
				
				// Fade-in over 0.3 s at the item's delay. Each update rewrites only its own
				// channel of the current colour, so this alpha tween and the brightness tween
				// below don't overwrite each other.
				LeanTween.value(item, 0, 1, 0.3f)
					.setDelay(delay)
					.setEase(LeanTweenType.easeInOutExpo)
					.setOnUpdate(
						(float value) => {
							for (int j = 0; j < itemRenderer.Length; j++)
							{
								Color col = itemRenderer[j].color;
								col.a = value;
								itemRenderer[j].color = col;
							}
						}
					);

				// RGB goes from 0.5 to 1, running from the end of the fade-in to 0.7 s before the
				// item ends; duration is above 1 s for every index, so this length stays positive.
				LeanTween.value(item, 0.5f, 1, (duration - 0.3f - 0.7f))
					.setDelay(delay + 0.3f)
					.setEase(LeanTweenType.easeInExpo)
					.setOnUpdate(
						(float value) => {
							for (int j = 0; j < itemRenderer.Length; j++)
							{
								Color col = itemRenderer[j].color;
								col.r = value;
								col.g = value;
								col.b = value;
								itemRenderer[j].color = col;
							}
						}
					);

				// A 0.2 s fade-out starting 0.5 s before the item's end, so every item is
				// transparent by 3.2 s.
				LeanTween.value(item, 1, 0f, 0.2f)
					.setDelay(delay + duration - 0.5f)
					.setEase(LeanTweenType.easeOutExpo)
					.setOnUpdate(
						(float value) => {
							for (int j = 0; j < itemRenderer.Length; j++)
							{
								Color col = itemRenderer[j].color;
								col.a = value;
								itemRenderer[j].color = col;
							}
						}
					);

				// LeanTween splines treat the first and last points as control points, so the item
				// travels from the second point to the eighth; the repeated final point makes it
				// end there.
				LeanTween.moveSplineLocal(item, 
					new Vector3[]
					{
						new Vector3( -2f * side, (3.0f + num) * side, -2.0f - random),
						new Vector3( -2f * side, (3.0f + num) * side, 0f),
						new Vector3( 4f * side,  (1.0f + num) * side, 1.25f + random),
						new Vector3( 0f, num * side, 0f),
						new Vector3( -1f * side, num * side, -1.0f - random),
						new Vector3( 1f * side, num * side, -2.5f),
						new Vector3( -1.6f * side, -(num/2.0f) * side, 1f),
						new Vector3( 0, num/4.0f * side, -0.1f),
						new Vector3( 0, num/4.0f * side, -0.1f)
					}
					, duration)
				  	.setDelay(delay)
					.setEase(LeanTweenType.easeInOutCirc);
			}
		}

		public void Skip()
		{
			// A second call does nothing, because OnProgressEnd clears canSkip.
			if (canSkip)
			{
				// This stops the material colour tweens; item tweens are registered on each item
				// and are cancelled in the loop below before the items are hidden.
				LeanTween.cancel(gameObject);
				OnProgressEnd();
				for (int i = 0; i < materialList.Count; i++)
				{
					setCharaAddColor(Color.black, materialList[i]);
				}
				for (int i = 0; i < itemList.Count; i++)
				{
					if (itemList[i] != null)
					{
						LeanTween.cancel(itemList[i]);
						itemList[i].SetActive(false);
					}
				}
			}
		}
	}
}
