/*
 * Runs the gacha reveal for either characters or weapons from a GachaResult, one entry at a time.
 * InitForCharacter or InitForWeapon resets state, loads entry 0 and plays "start" with a transfer
 * sound. The stage methods OnStartEnd, OnProgressEnd and OnAppearEnd then move currentState and
 * the animators to states named with the clamped rarity. After each appearance, OnAppearEnd either
 * has OnLoop load the next entry and repeat the appearance, or plays the end states and starts a
 * turntable rotation. currentLoopNum is the shared index into characterList or weaponList for
 * every loader and sound method.
 */
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {

	/// <summary>
	/// ガチャ演出
	/// </summary
	public class GachaExec : MonoBehaviour
	{
		public Animator bgAnimator;
		public Animator mainAnimator;
		public Animator ballAnimator;
		public Animator canvasAnimator;
		public Camera gachaCamera;
		public GameObject anotherCamera;
		public Camera gacha3DCamera;
		public int id;
		
		/// <summary>
		/// Counts entries after the first: with 11, entries 0 to 11 are shown, so the result list
		/// needs loopNum + 1 entries.
		/// </summary>
		public int loopNum = 11;

		public SpriteRenderer charaSprite;
		public GameObject charaModel;

		public GameObject circle02;

		public Dictionary<string, Sprite> spriteList;
		public List<GameObject> modelList;
		
		public Vector2 rarityRange;

		/// <summary>
		/// ガチャの武器を回転させるゲームオブジェクト
		/// </summary>
		public GameObject weaponRotate;

		/// <summary>
		/// ガチャの武器ルートのAnimator
		/// </summary>
		public Animator weaponAnimator;

		private List<MeshRenderer> weapons;
		/// <summary>
		/// Index of the entry on screen; Init resets it, and OnLoop and SkipToEnd move it.
		/// </summary>
		private int currentLoopNum = 0;
		/// <summary>
		/// Rarity of the current entry clamped to 3 to 5, appended to animator state names.
		/// </summary>
		private int rarity;
		private GameObject model;
		private SkinnedMeshRenderer modelMeshRenderer;
		private Animator modelAnimator;

		public UIImage newImage;
		/// <summary>
		/// When true, OnProgressEnd plays the new-badge animation for this entry.
		/// </summary>
		private bool isNew;

		private int personality;

		private GachaMode currentGachaMode;

		public GachaResult gachaResultList;
		public GachaUIElement gachaUI;

		private Transform weaponModelPool;

		public GachaExecState currentState;

		CanvasGroup buttonImage;

		public GameObject leftArm;
		public GameObject rightArm;

		/// <summary>
		/// Handle kept so StopTransferSE can stop this sound instance.
		/// </summary>
		int transferSoundId;

		/// <summary>
		/// Kept so StopAppearSE can stop the last appearance sound by name.
		/// </summary>
		string appearSE = null;

		void PlayTransferSE(int rarity)
		{
			// Any value other than 5 or 4, including out-of-range ones, gets the rarity 3 sound;
			// this uses the raw master rarity, not the clamped field.
			if(rarity == 5)
			{
				transferSoundId = NoranecoSoundEngine.GetInstance().Play("se_home_gacha_rare5_transfer");
			}
			else if(rarity == 4)
			{
				transferSoundId = NoranecoSoundEngine.GetInstance().Play("se_home_gacha_rare4_transfer");
			}
			else
			{
				transferSoundId = NoranecoSoundEngine.GetInstance().Play("se_home_gacha_rare3_transfer");
			}
		}

		void StopTransferSE()
		{
			NoranecoSoundEngine.GetInstance().Stop(transferSoundId);
		}

		public void InitForCharacter(GachaResult gachaResult, Dictionary<string, Sprite> sprites)
		{
			Init();
			currentGachaMode = GachaMode.Character;
			this.spriteList = sprites;
			gachaResultList = gachaResult;
			SetCharacterSprite();
            StartAnimation();
			// Chosen from entry 0 only; PlayAppearSE or SkipToEnd stops it.
			PlayTransferSE(gachaResult.characterList[0].masterObject.rarity);
		}
		public void InitForWeapon(GachaResult gachaResult)
		{	
			Init();
			currentGachaMode = GachaMode.Weapon;
			gachaResultList = gachaResult;
			SetWeaponModel();
            StartAnimation();
			PlayTransferSE(gachaResult.weaponList[0].masterWeapon.rarity);
		}

		void Init()
		{
			// The UI camera is found by name and disabled for the reveal; OnExit reactivates the
			// same object.
			anotherCamera = GameObject.Find("CameraUI");
			if (anotherCamera != null)
			{
				anotherCamera.gameObject.SetActive(false);
			}
			currentState = GachaExecState.OnStart;
			gachaUI.skipButton.interactable = true;
			currentLoopNum = 0;
			newImage.color = new Color(1, 1, 1, 0);
		}

        public void StartAnimation()
        {
            bgAnimator.Play("start", 0, 0);
            mainAnimator.Play("start", 0, 0);
            ballAnimator.Play("start", 0, 0);
            canvasAnimator.Play("start", 0, 0);
        }

        public void StopAnimation()
        {
            bgAnimator.Stop();
            mainAnimator.Stop();
            ballAnimator.Stop();
            canvasAnimator.Stop();
        }

		public void OnEntry()
		{

		}
	
		public void OnExit()
		{
			if (this.anotherCamera != null)
			{
				this.anotherCamera.gameObject.SetActive(true);
			}
		}


		public void OnStartEnd()
		{
            currentState = GachaExecState.OnPerformance;
            bgAnimator.Play("performance", 0, 0);
			// For example, rarity 5 plays "performance_rarity5" on the main and ball animators.
			mainAnimator.Play("performance_rarity" + rarity.ToString(), 0, 0);
            ballAnimator.Play("performance_rarity" + rarity.ToString(), 0, 0);
            canvasAnimator.Play("performance", 0, 0);
		}

		public void PlayGachaVoice(int masterObjectId)
		{
			// Nothing plays when no asset matches the id.
			var repMasterAsset = Master.Asset.Get(masterObjectId);
			if (repMasterAsset != null)
			{
				NoranecoSoundEngine.GetInstance().Play("voice_home_" + repMasterAsset.assetName + "_gacha");
			}
		}

		public void OnProgressEnd()
		{
			currentState = GachaExecState.OnAppearance;
			bgAnimator.Play("appear", 0, 0);
			mainAnimator.Play("appear_rarity" + rarity.ToString(), 0, 0);
			ballAnimator.Play("appear_rarity" + rarity.ToString(), 0, 0);
			canvasAnimator.Play("appear_rarity" + rarity.ToString(), 0, 0);
			if (this.currentGachaMode == GachaMode.Character)
			{
				// Invoke calls the method by its name after 0.04 s, so renaming
				// ShowGachaMotionModel silently breaks this; the model stays hidden until then.
				Invoke("ShowGachaMotionModel", 0.04f);
			}
            if (weaponAnimator != null)
            {
                weaponAnimator.Play("appear_rotation", 0, 0);
            }
			if (isNew)
			{
				OnNewImageAppear();
			}
		}

		public void OnAppearEnd()
		{
			// While entries remain, OnLoop loads the next one and the appearance repeats; the end
			// states and rotation follow the final entry.
			if (OnLoop())
			{
				OnProgressEnd();
			}
			else
			{
				bgAnimator.Play("end", 0, 0);
				mainAnimator.Play("end_rarity" + rarity.ToString(), 0, 0);
				canvasAnimator.Play("end_rarity" + rarity.ToString(), 0, 0);
				if (currentGachaMode == GachaMode.Weapon)
				{
					OnWeaponRotate();
				}
				else
				{
					OnCharaRotate();
				}
			}
		}

		public void OnCharaRotate()
		{
			// Pedestal and model each turn a full circle every 24 s, repeating forever (-1);
			// easeInOutSine slows each turn at its start and end.
			LeanTween.rotateAround(circle02, new Vector3(0,1,0), 360f, 24f).setEase(LeanTweenType.easeInOutSine).setRepeat(-1);
			LeanTween.rotateAround(model, new Vector3(0,1,0), 360f, 24f).setEase(LeanTweenType.easeInOutSine).setRepeat(-1);
		}

		public void OnWeaponRotate()
		{
			LeanTween.rotateAround(circle02, new Vector3(0,1,0), 360f, 6f).setEase(LeanTweenType.linear).setRepeat(-1);
		}
		
		/// <summary>
		/// 排出演出
		/// </summary>


		void PlayAppearSE(int rarity)
		{
			// The transfer sound is stopped before the appearance sound starts.
			StopTransferSE();
			if(rarity == 5)
			{
				appearSE = "se_home_gacha_rare5_appear";
			}
			else if(rarity == 4)
			{
				appearSE = "se_home_gacha_rare4_appear";
			}
			else
			{
				appearSE = "se_home_gacha_rare3_appear";
			}
			NoranecoSoundEngine.GetInstance().Play(appearSE);
		}
		

        public void StopAppearSE()
        {
            NoranecoSoundEngine.GetInstance().Stop(appearSE, false);
        }



		public void OnCharacterAppear()
		{		
			int rarity = gachaResultList.characterList[currentLoopNum].masterObject.rarity;
			PlayAppearSE(rarity);
		}
		/// <summary>
		/// 武器演出
		/// </summary>
		public void OnWeaponAppear()
		{
			MeshRenderer rightArmRenderer = rightArm.gameObject.GetComponentInChildren<MeshRenderer>();
            SetWeaponAddColor(Color.white, rightArmRenderer);
            LeanTween.value(rightArmRenderer.gameObject, Color.white, Color.black, 0.9f)
                .setEase(LeanTweenType.easeInOutSine)
                .setOnUpdate(
                    (Color val) =>
                    {
                        SetWeaponAddColor(val, rightArmRenderer);
                    });

			// The left arm may be empty, since SetWeaponModel adds a sub weapon only when one
			// exists, so its tween starts only when a renderer with _AddColor is found.
			MeshRenderer leftArmRenderer = leftArm.gameObject.GetComponentInChildren<MeshRenderer>();
			SetWeaponAddColor(Color.white, leftArmRenderer);
			if (leftArmRenderer != null &&
				leftArmRenderer.material != null &&
				leftArmRenderer.material.HasProperty("_AddColor"))
			{
				LeanTween.value(leftArmRenderer.gameObject, Color.white, Color.black, 0.9f)
					.setEase(LeanTweenType.easeInOutSine)
					.setOnUpdate(
					(Color val) =>
					{
						SetWeaponAddColor(val, leftArmRenderer);
					});
			}
 			int rarity = gachaResultList.weaponList[currentLoopNum].masterWeapon.rarity;
 			PlayAppearSE(rarity);
		}

		/// <summary>
		/// 武器のAddColorをセットする
		/// </summary>
		/// <param name="addColor">セットする色</param>
		/// <param name="weaponRenderer">セットする武器のRenderer</param>
		private void SetWeaponAddColor(Color addColor, MeshRenderer weaponRenderer)
		{
			if (weaponRenderer != null &&
				weaponRenderer.material != null &&
				weaponRenderer.material.HasProperty("_AddColor"))
			{
				weaponRenderer.material.SetColor("_AddColor", addColor);
			}
		}

		public void SkipToEnd()
		{
			StopTransferSE();
			// One short of loopNum makes OnLoop load the final entry: with loopNum 11 the index
			// goes from 10 to 11, and OnProgressEnd then shows that last entry's appearance.
			currentLoopNum = loopNum - 1;
			OnAppearEnd();
		}

		public bool isLastLoop()
		{
			// True once the final entry, index loopNum, is loaded; OnLoop then stops advancing.
			return currentLoopNum >= loopNum;
		}

		public bool ShouldFinish()
		{
			// Uses equality, so it is true only when the index lands exactly on loopNum.
			return (loopNum == currentLoopNum);
		}

		public bool OnLoop(bool skip = false)
		{
			if (!isLastLoop())
			{
				mainAnimator.Play("start", 0, 0.727272f);
				currentLoopNum++;
				if (this.currentGachaMode == GachaMode.Character)
				{
					SetCharacterSprite();
				}
				else
				{
					SetWeaponModel();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// 武器の表示用データをセットする
		/// </summary>
		private void SetWeaponModel()
		{
			GameData.Gacha.Result data = gachaResultList.weaponList[currentLoopNum];
			GameObject main, sub;
			// main goes to the right arm; sub goes to the left arm only when it is not null.
			WeaponModel.LoadWeaponAssets(data.masterWeapon.assetName, out main, out sub);

			if (rightArm.transform.childCount > 0)
			{
				rightArm.transform.Clear();
			}
			var o = GameObject.Instantiate(main);
			o.transform.SetParent(rightArm.transform);
			o.transform.ResetLocalTransform();

			if (leftArm.transform.childCount > 0)
			{
				leftArm.transform.Clear();
			}

			if (sub != null)
			{
				var t = GameObject.Instantiate(sub);
				t.transform.SetParent(leftArm.transform);
				t.transform.ResetLocalTransform();
			}

		    // Two levels above the instance is the right arm's parent, which is resized per
		    // category below.
		    var armTransform = o.transform.parent.parent;

            leftArm.transform.localPosition = UIWeapon.GetDefaultWeaponPosition((Master.Weapon.Category)data.masterWeapon.category, true);
            rightArm.transform.localPosition = UIWeapon.GetDefaultWeaponPosition((Master.Weapon.Category)data.masterWeapon.category, false);
            leftArm.transform.localRotation = UIWeapon.GetDefaultWeaponRotation((Master.Weapon.Category)data.masterWeapon.category);
            rightArm.transform.localRotation = UIWeapon.GetDefaultWeaponRotation((Master.Weapon.Category)data.masterWeapon.category);

		    // Categories not listed keep the arm root's scale and position from the previous
		    // entry, e.g. a LargeSword's 0.57.
		    switch ((Master.Weapon.Category)data.masterWeapon.category)
		    {
		        case Master.Weapon.Category.LargeSword:
		            armTransform.localScale = Vector3.one * 0.57f;
		            armTransform.localPosition = new Vector3(0, 0.1f, 0);
		            break;
		        case Master.Weapon.Category.DoubleSword:
		            armTransform.localScale = Vector3.one * 0.85714f;
		            armTransform.localPosition = new Vector3(0, 0.2f, 0);
		            break;
		        case Master.Weapon.Category.Hammer:
		            armTransform.localScale = Vector3.one * 0.5f;
		            armTransform.localPosition = new Vector3(0, 0.1f, 0);
		            break;
		        case Master.Weapon.Category.Knuckle:
		            armTransform.transform.localScale = Vector3.one;
		            armTransform.transform.localPosition = new Vector3(0, 0.1f, 0);
		            break;
		    }

		    SetShowRarity(data.masterWeapon.rarity);
            SetShowNew(data.isNew);
		}

		/// <summary>
		/// キャラクターの表示用データをセットする
		/// </summary>
		private void SetCharacterSprite()
		{
			var data = gachaResultList.characterList[currentLoopNum];
			var repMasterAsset = Master.Asset.Get(data.masterObject.masterAssetId);

			// The dictionary indexer throws if no sprite was supplied under this asset name.
			var newSprite = spriteList[repMasterAsset.assetName];
			charaSprite.sprite = newSprite;
			// The previous model is destroyed first, so only one exists at a time.
			if (model != null)
			{
				Destroy(model);
			}

			GameObject modelObj;
			CharacterModelParameter parameter = null;
			CharacterModel.LoadCharacterAsset(Master.Asset.Get(data.masterObject.masterAssetId).assetName, out modelObj, ref parameter);

			model = (GameObject.Instantiate(modelObj)) as GameObject;
			model.transform.position = Vector3.zero;
			model.transform.rotation = Quaternion.identity;
			model.transform.SetParent(charaModel.transform.parent);
			model.transform.localScale = Vector3.one;
			model.transform.localPosition = Vector3.zero;
			model.transform.localEulerAngles = new Vector3(0,180f,0);

			var cm = model.AddComponent<CharacterModel>();
			cm.Init();
			// Dynamic bones are created only when the asset load filled in a parameter.
			if (parameter != null)
			{
				cm.CreateDynamicBones(parameter, true);
			}

			modelMeshRenderer = model.GetComponentInChildren<SkinnedMeshRenderer>();
			
			if (modelMeshRenderer != null)
			{
				// Hidden until ShowGachaMotionModel enables it during the appearance.
				modelMeshRenderer.enabled = false;
			}

			modelAnimator = model.GetComponent<Animator>();
			
			SetShowPersonality((int)repMasterAsset.personality);
			SetShowRarity(data.masterObject.rarity);
			SetShowNew(data.isNew);
		}

		private void SetShowPersonality(int value)
		{
			personality = value;
		}

		private void SetShowRarity(int inputRarity)
		{
			if (inputRarity < 3)          //if rarity is 0, 1, 2, warp element into 3
			{
				Debug.LogWarning("Invalid rarity: " + inputRarity);
				rarity = 3;
			}
			else if (inputRarity > 5)     //if rarity is greater than 5, warp element into 5
			{
				Debug.LogWarning("Invalid rarity: " + inputRarity);
				rarity = 5;
			}
			else rarity = inputRarity;

		}

		private void SetShowNew(bool isNew)
		{
			newImage.color = new Color(1,1,1,0);
			this.isNew = isNew;
		}

		private void OnNewImageAppear()
		{
			// The badge starts at three times its size and shrinks to normal in about 0.23 s,
			// after a 0.4 s delay.
			newImage.rectTransform.localScale = Vector3.one * 3;
			LeanTween.scale(newImage.rectTransform, Vector3.one, 0.233331f)
				.setDelay(0.39996f)
				.setEase(LeanTweenType.easeOutExpo);

			// After the same delay the badge is set to 10% opaque white, then tweens to grey and
			// back once through ping-pong.
			LeanTween.color(newImage.rectTransform, Color.gray, 0.466662f)
				.setDelay(0.39996f)
				.setOnStart(()=>{newImage.color = new Color(1,1,1,0.1f);})
				.setLoopPingPong()
				.setRepeat(1)
				.setEase(LeanTweenType.easeOutExpo);
		}
		
		/// <summary>
		/// キャラクターの排出演出
		/// </summary>
		public void OnCharaAppear()
		{
			// The voice plays only for the last character, e.g. index 9 of ten results.
			if (currentLoopNum == (gachaResultList.characterList.Count - 1) )
			{
				PlayGachaVoice(gachaResultList.characterList[currentLoopNum].masterObject.id);
			}

			if (modelMeshRenderer != null &&
				modelMeshRenderer.material != null &&
				modelMeshRenderer.material.HasProperty("_AddColor"))
			{
				SetCharaAddColor(Color.white, modelMeshRenderer);
				LeanTween.value(modelMeshRenderer.gameObject, Color.white, Color.black, 0.9f)
					.setEase(LeanTweenType.easeInOutSine)
					.setOnUpdate(
					(Color val) =>
					{
						SetCharaAddColor(val, modelMeshRenderer);
					});
			}
			int rarity = gachaResultList.characterList[currentLoopNum].masterObject.rarity;
			PlayAppearSE(rarity);
		}

		/// <summary>
		/// キャラクターのAddColorをセットする
		/// </summary>
		/// <param name="addColor">キャラクターにセットする色</param>
		/// <param name="meshRenderer">キャラクターのRenderer</param>
		private void SetCharaAddColor(Color addColor, SkinnedMeshRenderer meshRenderer)
		{
			if (meshRenderer != null &&
				meshRenderer.material != null && 
				meshRenderer.material.HasProperty("_AddColor"))
			{
				meshRenderer.material.SetColor("_AddColor", addColor);
			}
		}
		
		/// <summary>
		/// アニメーションを手動で再生する
		/// </summary>
		private void SetModelStandbyCenter()
		{
			modelAnimator.SetTrigger("StandbyCenter");
		}

		/// <summary>
		/// ガチャ用の3Dモデルを表示する
		/// </summary>
		private void ShowGachaMotionModel()
		{
			// The model takes the placeholder's scale and world position; its angles are 180° on Y
			// minus the placeholder's local angles.
			model.transform.localScale = charaModel.transform.localScale;
			model.transform.position = charaModel.transform.position;
			model.transform.localEulerAngles = new Vector3(0, 180f, 0) - charaModel.transform.localEulerAngles;

			if (modelMeshRenderer != null)
			{
				modelMeshRenderer.enabled = true;
			}
			if (modelAnimator != null)
			{
				// Personality is set on the animator before the Gacha trigger, so the controller
				// can read it when the transition starts.
				modelAnimator.SetFloat("Personality", personality);
				modelAnimator.SetTrigger("Gacha");
			}
		}
	}
}
