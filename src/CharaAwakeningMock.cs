/*
 * Plays a character awakening effect. Init gathers the character's materials and hides the base
 * color of the mesh renderers. OnStartEnd, called directly or through Skip, flashes those
 * materials from white to black and restarts the "appear" state on both animators. OnAppearEnd
 * then switches both animators to "end". canSkip lets Skip run the start step at most once, and
 * only after Init.
 */
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class CharaAwakeningMock : MonoBehaviour {
		public Animator mainAnimator;
		public Animator canvasAnimator;
		public string characterAssetName;
		/// <summary>
		/// Set by Init. PlayVoice does nothing while it is null.
		/// </summary>
		ICharacter character;

		public UICharacter chara3D;
		public SpriteRenderer itemSpriteRenderer;
		public Sprite itemSprite;

		/// <summary>
		/// Holds the materials of every MeshRenderer under chara3D plus one SkinnedMeshRenderer;
		/// charaShine animates all of them.
		/// </summary>
		List<Material> materialList;

		bool canSkip;
		public void Init (ICharacter chara) {

			character = chara;
			setItemSprite(itemSprite);

			chara3D.PlayIdle(false);

			GameObject charaObject = chara3D.gameObject;

			materialList = new List<Material> ();
			MeshRenderer[] meshRenderers = charaObject.GetComponentsInChildren<MeshRenderer>();
			for(int i = 0; i < meshRenderers.Length; i++) {
				materialList.Add(meshRenderers[i].material);
				// Only the MeshRenderer materials get their base alpha set to zero; the
				// SkinnedMeshRenderer material added below keeps its base color.
				setMaterialBaseColor (meshRenderers[i].material);
			}

			// Needs a SkinnedMeshRenderer under chara3D; without one, GetComponentInChildren
			// returns null and reading material throws.
			materialList.Add(charaObject.GetComponentInChildren<SkinnedMeshRenderer>().material);

			canSkip = true;
		}

		public void OnStartEnd() {
			canSkip = false;
			chara3D.PlayHomeEmotion ();
			charaShine();
			mainAnimator.Play("appear", 0, 0f);
			canvasAnimator.Play("appear", 0, 0f);
		}
		public IEnumerator OnIdle() {
			yield return new WaitForSeconds (0.5f);
		}
		public void OnAppearEnd() {
			mainAnimator.Play ("end", 0, 0f);
			canvasAnimator.Play ("end", 0, 0f);
		}

		void charaShine () {
			for (int i = 0; i < materialList.Count; i++) {
				Material material = materialList [i];
				// Each material starts at white, and a 0.5 second sine-eased tween moves _AddColor
				// to black. material is declared inside the loop, so each update callback changes
				// its own material.
				setMaterialAddColor (Color.white, material);
				LeanTween.value (gameObject, Color.white, Color.black, 0.5f).setEase(LeanTweenType.easeInOutSine).setOnUpdate( (Color val) => {
					setMaterialAddColor(val, material);
				});
			}
		}

		void setMaterialAddColor(Color addColor, Material material) {
			material.SetColor ("_AddColor", addColor);
		}
		void setMaterialBaseColor(Material material) {
			Color changeColor = material.GetColor ("_BaseColor");
			changeColor.a = 0;
			material.SetColor ("_BaseColor", changeColor);
		}

		void setItemSprite(Sprite sprite) {
			itemSpriteRenderer.sprite = sprite;
		}

		public void Skip() {
			if(canSkip) {
				OnStartEnd();
				canSkip = false;
			}
		}

		public void PlayVoice() {
			if (character == null) return;

			var masterAsset = Asset.Get (character.masterObject.masterAssetId);
			var yugoAgiraAssetName = SoundUtility.ConvertYugoAndAkiraAssetName (masterAsset.assetName);

			NoranecoSoundEngine.GetInstance ().Play (string.Format ("voice_home_{0}_sp_lv_up", yugoAgiraAssetName), false, 0.5f);
		}
	}
}
