/*
 * Shows a character model with its weapons in the UI, built from assets that load asynchronously
 * and reused through the UICharacterCache pool. Create or CreateForHome takes a pooled object or a
 * new one and calls Init, which resets the load flags and starts the loads; the load callbacks
 * only store the result and set a flag. Each frame Update calls Setting until finishSettingAll is
 * set, first building the character model, then equipping the weapon, then firing onFinishLoad.
 * Play requests made while no model exists are queued and run after setup; motions started with
 * autoReset fall back to standby after three seconds.
 */
using System;
using System.Collections.Generic;

using Ionic.Zlib;

using UnityEngine;
using Jalsato.Service.Noraneco.Sound;

namespace Jalsato.Service.Noraneco
{
	public class UICharacter : MonoBehaviour
	{
		private const int DUMMY_DIR = 0;
		private const int ATTACK_INDEX_MAX = 6;

		/// <summary>
		/// Index passed to the next attack motion; InitMotion sets it to 1 and each attack advances
		/// it modulo ATTACK_INDEX_MAX, so the sequence runs 1, 2, 3, 4, 5, 0, 1.
		/// </summary>
		private int attackIndex;
		/// <summary>
		/// Time.time at which the last auto-reset motion started; 0 means no return to standby is
		/// pending.
		/// </summary>
		private float time;
		private UnityEngine.Object characterAsset;
		/// <summary>
		/// Motion requests made while character is null, each a handler and its autoReset argument,
		/// run in order by Update after setup ends.
		/// </summary>
		private Queue<Tuple<Action<bool>, bool>> actionQueue = new Queue<Tuple<Action<bool>, bool>>();
		private string referenceModelName;
		private UnityEngine.Object characterParam;
		private UnityEngine.Object rightWeaponAsset;
		private UnityEngine.Object leftWeaponAsset;
		/// <summary>
		/// Set by the load callbacks; Setting acts on an asset once its flag is true, even when the
		/// stored object is null.
		/// </summary>
		private bool loadedCharacterAsset;
		private bool loadedCharacterParam;
		private bool loadedRightWeaponAsset;
		private bool loadedLeftWeaponAsset;
		/// <summary>
		/// Setup stages: the character model must finish before the weapon step runs, and
		/// finishSettingAll stops Setting and lets Update run queued motions.
		/// </summary>
		private bool finishSettingCharacterModel;
		private bool finishSettingWeaponModel;
		private bool finishSettingAll;
		private string loadingModelName;
		private string loadingWeaponName;
		private int loadingWeaponId;

		private int characterPersonality;
		private Action onFinishLoad;

		HomeInfo.StandLocation standingLocation;

		public Map.CharacterModel character { get; private set; }

		public static UICharacter Create(string modelName, string referenceName, int weaponId, Action onFinishLoad=null)
		{
			// A pooled instance whose name prefixes modelName is reused and taken out of the pool;
			// otherwise a new object named after the model is made, and that name is what the
			// cache later matches on.
			UICharacter uiCharacter = SingletonMonoBehaviour<UICharacterCache>.Instance.Get(modelName);

			if (uiCharacter == null)
			{
				GameObject uiCharacterObject = new GameObject(modelName);
				uiCharacter = uiCharacterObject.AddComponent<UICharacter>();
			}

			uiCharacter.Init(modelName, referenceName, weaponId, onFinishLoad);
			return uiCharacter;
		}

		public static UICharacter CreateForHome(Master.Asset.Element masterAsset, int weaponId)
		{
			UICharacter uiCharacter = SingletonMonoBehaviour<UICharacterCache>.Instance.Get(masterAsset.assetName);

			if (uiCharacter == null)
			{
				GameObject uiCharacterObject = new GameObject(masterAsset.assetName);
				uiCharacter = uiCharacterObject.AddComponent<UICharacter>();
				uiCharacter.character = null;
			}

			// Stored for the home stand and gacha motions, which pass it to the model.
			uiCharacter.characterPersonality = (int)masterAsset.personality;
			uiCharacter.Init(masterAsset.assetName, masterAsset.referenceName, weaponId, null);
			return uiCharacter;
		}

		public static void Release(UICharacter character)
		{
			if (character != null)
			{
				ReleaseGameObject(character.gameObject);
			}
		}

		public static void ReleaseGameObject(GameObject characterGameObject)
		{
			if (characterGameObject != null)
			{
				// Activated first because GetComponentInChildren skips inactive objects; the cache
				// deactivates the object again when it pools it.
				characterGameObject.gameObject.SetActive(true);
				UICharacter uiCharacter = characterGameObject.GetComponentInChildren<UICharacter>();
				if (uiCharacter != null)
				{
					SingletonMonoBehaviour<UICharacterCache>.Instance.Release(uiCharacter);
				}
				else
				{
					// Destroy is deferred to the end of the frame; only objects the cache did not
					// take are destroyed.
					UnityEngine.Object.Destroy(characterGameObject);
				}
			}

			characterGameObject = null;
		}

		public void OnLoadCharacterAsset(UnityEngine.Object obj)
		{
			characterAsset = obj;
			loadedCharacterAsset = true;
		}

		public void OnLoadCharacterParam(UnityEngine.Object obj)
		{
			characterParam = obj;
			loadedCharacterParam = true;
		}

		public void OnLoadRightWeaponAsset(UnityEngine.Object obj)
		{
			rightWeaponAsset = obj;
			loadedRightWeaponAsset = true;
		}

		public void OnLoadLeftWeaponAsset(UnityEngine.Object obj)
		{
			leftWeaponAsset = obj;
			loadedLeftWeaponAsset = true;
		}

		public void InitTransform()
		{
			transform.position = Vector3.zero;
			transform.rotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Resets every load and setup flag because the object may come from the pool with flags
		/// from its last use. If a CharacterModel is already a child, as on a reused object, no
		/// character load starts and the model is set up at once; otherwise the home voice bundle
		/// and the character asset and parameter loads start, finishing through the callbacks.
		/// </summary>
		private void Init(string modelName, string referenceName, int weaponId, Action onFinishLoad=null)
		{
			referenceModelName = referenceName;
			loadedCharacterAsset = false;
			loadedCharacterParam = false;
			loadedRightWeaponAsset = false;
			loadedLeftWeaponAsset = false;
			finishSettingCharacterModel = false;
			finishSettingWeaponModel = false;
			finishSettingAll = false;

			Map.CharacterModel characterModel = gameObject.GetComponentInChildren<Map.CharacterModel>();
			this.onFinishLoad = onFinishLoad;

			loadingModelName =  modelName;
			loadingWeaponId = weaponId;

			if (characterModel == null)
			{
				AssetLoader.LoadAssets(new string[] { SoundUtility.GetAssetBundleNameOfCharaHomeVoice(modelName) }, AssetLoader.AssetType.None, false);
				Map.CharacterModel.LoadAsyncCharacterAsset(modelName, new Action<UnityEngine.Object>(OnLoadCharacterAsset), new Action<UnityEngine.Object>(OnLoadCharacterParam));
			}
			else
			{
				finishSettingCharacterModel = true;
				InitCharacterModel(characterModel);
			}

			// Weapon id 0 means no weapon: the weapon step is marked done, so Setting finishes as
			// soon as the character is ready.
			if (weaponId == 0)
			{
				finishSettingWeaponModel = true;
				return;
			}
			loadingWeaponName = Map.WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);

            bool isExistAssetOfBothHand = true;
			if (isExistAssetOfBothHand)
			{
				// Both hand assets are requested; Setting waits for both callbacks and uses the
				// left one only when the weapon has assets for both hands.
				Map.WeaponModel.LoadAsyncWeaponAssets(loadingWeaponName, new Action<UnityEngine.Object>(OnLoadRightWeaponAsset), new Action<UnityEngine.Object>(OnLoadLeftWeaponAsset));
			}
		}

        /// <summary>
        /// Weapon id 0 is ignored and the current weapon stays. Because finishSettingAll is
        /// cleared, Update returns to Setting, and the onFinishLoad kept from the last Init fires
        /// again once the new weapon is handled; Play calls still run at once since character is
        /// set.
        /// </summary>
        public void ChangeWeapon(int weaponId)
        {
            if (weaponId == 0)
            {
                return;
            }
            loadingWeaponName = Map.WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);
            loadedRightWeaponAsset = false;
            loadedLeftWeaponAsset = false;
            Map.WeaponModel.LoadAsyncWeaponAssets(loadingWeaponName,
			                                      new Action<UnityEngine.Object>(OnLoadRightWeaponAsset),
			                                      new Action<UnityEngine.Object>(OnLoadLeftWeaponAsset));
            // Cleared so Setting builds and equips the new weapon once both new callbacks arrive;
            // the load flags are cleared before the load starts.
            finishSettingWeaponModel = false;
            finishSettingAll = false;
		}

		/// <summary>
		/// Setting character is what lets Play methods run directly instead of queueing; the model
		/// also starts in its standby pose.
		/// </summary>
		private void InitCharacterModel(Map.CharacterModel charaModel)
		{
			character = charaModel;
			character.SetShadow();
			character.DisableMotionEvent();
			this.PlayStandby(false);
		}

		private void InitMotion()
		{
			time = 0.0f;
			this.attackIndex = 1;
		}

		/// <summary>
		/// Called each frame from Update until finishSettingAll is set. A missing or wrongly typed
		/// asset logs an error and sets finishSettingAll, so setup ends without a model or weapon
		/// instead of retrying every frame.
		/// </summary>
		private void Setting()
		{
			if (!finishSettingCharacterModel && loadedCharacterAsset && loadedCharacterParam)
			{
				if (characterAsset == null || characterParam == null)
				{
					Debug.LogError("Not found asset of character model. " + loadingModelName);
					finishSettingAll = true;
					Debug.LogError("1");
					return;
				}

				GameObject modelAsset = characterAsset as GameObject;
				Map.CharacterModelParameter parameter = characterParam as Map.CharacterModelParameter;
				if (modelAsset == null || parameter == null)
				{
					Debug.LogError("Not found asset of character model. " + loadingModelName);
					finishSettingAll = true;
					Debug.LogError("2");
					return;
				}

				// referenceModelName selects the voice player, while loadingModelName appears only
				// in error messages.
				GameObject gameObject = Map.BaseModel.InitAsset(modelAsset, transform, string.Empty);
				Map.CharacterModel charaModel = gameObject.AddComponent<Map.CharacterModel>();

				charaModel.Init();
				charaModel.AddVoicePlayer(referenceModelName);
				charaModel.CreateDynamicBones(parameter, true);

				InitCharacterModel(charaModel);

				finishSettingCharacterModel = true;
			}

			// Runs only after the character model step and once both weapon callbacks have fired,
			// so the left callback gates one-handed weapons too.
			if (finishSettingCharacterModel && !finishSettingWeaponModel && loadedRightWeaponAsset && loadedLeftWeaponAsset)
			{
				if (rightWeaponAsset == null)
				{
					Debug.LogError("Not found asset of weapon model. " + loadingWeaponName + ". Weapon id is " + loadingWeaponId);
					finishSettingAll = true;
					return;
				}

				GameObject weaponAsset = rightWeaponAsset as GameObject;
				if (weaponAsset == null)
				{
					Debug.LogError("Not found asset of weapon model. " + loadingWeaponName + ". Weapon id is " + loadingWeaponId);
					finishSettingAll = true;
					return;
				}

				GameObject subWeaponAsset = null;
				// The left asset is required and used only when the weapon has assets for both
				// hands; otherwise subWeaponAsset stays null.
				if (Map.WeaponModel.IsExistAssetOfBothHands(loadingWeaponName))
				{
					if (leftWeaponAsset == null)
					{
						Debug.LogError("Not found asset of weapon model. " + loadingWeaponName + ". Weapon id is " + loadingWeaponId);
						finishSettingAll = true;
						return;
					}

					subWeaponAsset = leftWeaponAsset as GameObject;
					if (subWeaponAsset == null)
					{
						Debug.LogError("Not found asset of weapon model. " + loadingWeaponName + ". Weapon id is " + loadingWeaponId);
						finishSettingAll = true;
						return;
					}
				}

				// With no character the weapon step is still marked done, so setup ends without
				// equipping.
				if (character != null)
				{
					Map.WeaponModel rightModel;
					Map.WeaponModel leftModel;
					Map.WeaponModel.CreateWeapons(weaponAsset, subWeaponAsset, out rightModel, out leftModel);

					character.EquipWeapons(rightModel, leftModel);

					InitMotion();

					character.HideSilhouette();
				}

				finishSettingWeaponModel = true;

				finishSettingAll = true;
			}

			// Covers weapon id 0, where Init marked the weapon step done and the block above never
			// runs.
			if (finishSettingCharacterModel && finishSettingWeaponModel)
			{
				finishSettingAll = true;
			}
		}

		/// <summary>
		/// Each Play method runs its motion at once when a model exists, otherwise queues it; the
		/// queued handler checks character again, so requests are dropped if setup ended without a
		/// model.
		/// </summary>
		public void PlayIdle(bool autoReset)
		{
			if (character != null)
			{
				Idle(autoReset);
			}
			else
			{
				actionQueue.Enqueue(new Tuple<Action<bool>, bool>(Idle, autoReset));
			}
		}

		private void Idle(bool autoReset)
		{
			if (character == null)	return;
			
			character.Idle(DUMMY_DIR);

			if (autoReset)
			{
				time = Time.time;
			}
		}

		public void PlayAttack(bool autoReset)
		{
			if (character != null)
			{
				Attack(autoReset);
			}
			else
			{
				actionQueue.Enqueue(new Tuple<Action<bool>, bool>(Attack, autoReset));
			}
		}

		private void Attack(bool autoReset)
		{
			if (character == null)	return;

			character.Attack(attackIndex, DUMMY_DIR);
			// Example: after index 5 the next is (5 + 1) % 6 = 0; InitMotion and the auto-reset in
			// Update set it back to 1.
			attackIndex = (attackIndex + 1) % ATTACK_INDEX_MAX;

			if (autoReset)
			{
				time = Time.time;
			}
		}

		public void PlayRun(bool autoReset)
		{
			if (character != null)
			{
				Run(autoReset);
			}
			else
			{
				actionQueue.Enqueue(new Tuple<Action<bool>, bool>(Run, autoReset));
			}
		}

		private void Run(bool autoReset)
		{
			if (character == null)	return;

			character.Run(DUMMY_DIR);

			if (autoReset)
			{
				time = Time.time;
			}
		}

		public void PlayStandby(bool autoReset)
		{
			if (character != null)
			{
				Standby(autoReset);
			}
			else
			{
				actionQueue.Enqueue(new Tuple<Action<bool>, bool>(Standby, autoReset));
			}
		}

		private void Standby(bool autoReset)
		{
			if (character == null)	return;
			
			character.Standby();

			if (autoReset)
			{
				time = Time.time;
			}
		}

		public void PlayHomeEmotion()
		{
			if (character != null)
			{
				character.HomeEmotion();
			}
		}

		public void PlayGachaMotion()
		{
			if (character != null)
			{
				character.GachaMotion(this.characterPersonality);
			}
		}

		public void PlayStandbyHome(HomeInfo.StandLocation location, bool autoReset)
		{
			// Stored before queueing because Standing reads the field when it runs, so a later
			// call changes the location an earlier queued request uses.
			standingLocation = location;

			if (character != null)
			{
				Standing(autoReset);
			}
			else
			{
				actionQueue.Enqueue(new Tuple<Action<bool>, bool>(Standing, autoReset));
			}
		}

		private void Standing(bool autoReset)
		{
			if (character == null)	return;
			
			// Locations other than Center, Left and Right play nothing but still start the
			// auto-reset timer.
			switch(standingLocation)
			{
			case HomeInfo.StandLocation.Center:
				character.StandbyCenter(this.characterPersonality);
				break;
			case HomeInfo.StandLocation.Left:
				character.StandbyLeft(this.characterPersonality);
				break;
			case HomeInfo.StandLocation.Right:
				character.StandbyRight(this.characterPersonality);
				break;
			}

			if (autoReset)
			{
				time = Time.time;
			}
		}

		public void SetDirection(UnityEngine.Vector3 dir)
		{
			// The 2D direction is moved into the XZ plane and turned 180 degrees about up, which
			// negates x and z: dir (0, 1) gives (0, 0, 1), then (0, 0, -1).
			var v = new UnityEngine.Vector3(dir.x, 0, dir.y);

			v = UnityEngine.Quaternion.AngleAxis(180.0f, UnityEngine.Vector3.up) * v;

			// LookAt takes a world position, so the direction is offset from this object's position.
			transform.LookAt(transform.position + v);
		}

		/// <summary>
		/// Until setup ends only Setting runs; after that each frame empties the action queue and
		/// checks the auto-reset timer.
		/// </summary>
		void Update()
		{
			if (!finishSettingAll)
			{
				Setting();
				// Runs once, on the frame setup ends, also when an asset was missing.
				if (finishSettingAll && onFinishLoad != null)
				{
					onFinishLoad();
				}
				return;
			}
			
			// Runs all pending requests in one frame, in the order they were made.
			while(actionQueue.Count > 0)
			{
				Tuple<Action<bool>, bool> action = actionQueue.Dequeue();
				
				if (action != null && action.Item1 != null)
				{
					action.Item1(action.Item2);
				}
			}
			//NullReferenceExceptionが発生するからifを追加
			if (time > 0.0f && (Time.time - time) > 3.0f && this.character != null)
			{
				// Three seconds after an auto-reset motion the model returns to standby and the
				// attack sequence restarts at 1; time 0 stops further checks.
				PlayStandby(false);
				this.attackIndex = 1;
				time = 0.0f;
			}
		}

	}
}
