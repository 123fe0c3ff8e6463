/*
 * Runs one scripted battle cutscene in Unity. The prefab's Animator plays a single clip, and
 * FetchParameter attaches animation events to it using function names from parameter data; Unity
 * calls the methods with those names on this object, such as the camera, motion, flash,
 * slow-motion, effect, sound and storyboard methods below. Init must run first: it saves the main
 * camera's local transform, collects numbered slot objects (Camera0, Player0, Enemy0 and so on)
 * into lists, and parents the prefab under the PerformanceStage object. The TryCreate methods then
 * build models into those slots and record them in dictionaries keyed by slot index, which Update
 * ticks every frame and the event methods look up. The first SwitchCamera starts the performance,
 * after which LateUpdate pins the camera to the current cut until EndPerformance or
 * DestroyPerformance stop tracked sounds, run the callbacks and hand the camera back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Ville;
using UnityEngine.Experimental.Director;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// Sits on the root of a loaded performance prefab, and that root needs an Animator for the
    /// clip. Init finds slots by numbered names, so the prefab's children Player0, Enemy0, Gate0
    /// and so on decide how many slots each category gets.
    /// </summary>
    public class BattlePerformance : MonoBehaviour
    {
        /// <summary>
        /// Appended after an asset name by GetParamName, so appear_bird becomes appear_bird_param.
        /// </summary>
        public const string					PARAMETER_PREFIX						= "_param";
        /// <summary>
        /// Bundle folder used by GetBundleName; with the .unity3d extension added, the normal boss
        /// entrance becomes performance/appear_normal.unity3d.
        /// </summary>
        public const string					PREFIX_ASSET_BUNDLE_PATH				= "performance/";
        /// <summary>
        /// Editor-side root for GetAssetPath and GetParamPath; each performance has its own
        /// subfolder named after its base name.
        /// </summary>
        public const string					ASSET_DIR_PATH							= "Assets/AssetBundle/BattlePerformance/";
        public const string                 PERFORMANCE_SOLDIER_MODEL_NAME          = "cha_500_000";
        public const string                 PERFORMANCE_ENIGUMA_S_MODEL_NAME        = "cha_500_001";

        /// <summary>
        /// Prefixes are joined with the suffixes below at compile time, so every asset name is a
        /// prefix followed by a creature suffix, for example appear_gorilla or win_turtle.
        /// </summary>
        private const string				APPEAR_PREFIX							= "appear_";
        private const string				WIN_PREFIX								= "win_";

        // 末尾部分
        private const string				NORMAL_SUFFIX							= "normal";
        private const string				BIRD_SUFFIX								= "bird";
        private const string				GORILLA_SUFFIX							= "gorilla";
        private const string				TURTLE_SUFFIX							= "turtle";
        private const string				SPIDER_SUFFIX							= "spider";

        // ボス登場演出
        public const string					ASSET_NAME_APPEAR_NORAMAL_BOSS			= APPEAR_PREFIX + NORMAL_SUFFIX;

        // ボス勝利演出
        public const string					ASSET_NAME_WIN_NORAMAL_BOSS				= WIN_PREFIX    + NORMAL_SUFFIX;

        // ハイ・ボス登場演出
        public const string					ASSET_NAME_APPEAR_BIRD_BOSS				= APPEAR_PREFIX + BIRD_SUFFIX;
        public const string					ASSET_NAME_WIN_BIRD_BOSS 				= WIN_PREFIX 	+ BIRD_SUFFIX;
        public const string					ASSET_NAME_APPEAR_GORILLA_BOSS 			= APPEAR_PREFIX + GORILLA_SUFFIX;
        public const string					ASSET_NAME_WIN_GORILLA_BOSS 			= WIN_PREFIX 	+ GORILLA_SUFFIX;
        public const string					ASSET_NAME_APPEAR_TURTLE_BOSS 			= APPEAR_PREFIX + TURTLE_SUFFIX;
        public const string					ASSET_NAME_WIN_TURTLE_BOSS 				= WIN_PREFIX 	+ TURTLE_SUFFIX;
        public const string					ASSET_NAME_APPEAR_SPIDER_BOSS 			= APPEAR_PREFIX + SPIDER_SUFFIX;
        public const string					ASSET_NAME_WIN_SPIDER_BOSS 				= WIN_PREFIX 	+ SPIDER_SUFFIX;

        // カメラ、プレイヤー、ボス、フィールド、演出
        GameObject						        stage					= null;
        /// <summary>
        /// Animator on this object. Init reads its first clip, and the storyboard events stop it
        /// and later toggle it off and on again.
        /// </summary>
        Animator                                controller              = null;
        /// <summary>
        /// First clip of the Animator's controller. It stays null when there is no controller or it
        /// has no clips, and then SetEventForAnimationClip adds nothing.
        /// </summary>
        AnimationClip						    clip					= null;
        /// <summary>
        /// Called by EndPerformance. When it is null, EndPerformance tears the performance down
        /// itself through DestroyPerformance.
        /// </summary>
        Action									endOfPerformanceFunc	= null;
        /// <summary>
        /// Stored only when Init is told there is no dialogue, so in dialogue runs
        /// DestroyPerformance calls no destroyed callback.
        /// </summary>
        Action                                  destroiedFunc           = null;
        /// <summary>
        /// Put in front of the numeric id in PlaySound. It stays empty until SetSoundNamePrefix
        /// receives a non-empty value.
        /// </summary>
        string							        soundNamePrefix			= string.Empty;
        /// <summary>
        /// Main camera local position, rotation and scale, saved in Init before any cut re-parents
        /// the camera. DestroyPerformance writes them back only when notResetCamera is true.
        /// </summary>
        Vector3									gameCameraPosition;
        Quaternion								gameCameraRotation;
        Vector3									gameCameraScale;
        /// <summary>
        /// Set from Init's nonResetCamera. When true, DestroyPerformance restores the saved camera
        /// transform, destroys this object and ends the overall battle effect. When false, it does
        /// none of these three.
        /// </summary>
        bool										notResetCamera			= false;
        /// <summary>
        /// True from the first SwitchCamera until the end. While it is true, LateUpdate holds the
        /// camera at the origin of its cut, and the dialogue finish callback checks it before
        /// tearing down.
        /// </summary>
        bool                                      performing                = false;
        /// <summary>
        /// When true, EndPerformance leaves performing set after its callback, and Init keeps no
        /// destroyed callback.
        /// </summary>
        bool                                      hasDialogue               = false;

        // カメラカットを複数用意しても一番最初に設定したもので良いのでフラグを用意
        bool									isFirstSwitchCamera = false;
        /// <summary>
        /// Set whenever the camera is attached to a cut. OnDestroy restores the map camera only
        /// while this is still true, and DestroyPerformance clears it because it returns the camera
        /// itself.
        /// </summary>
        bool									isSwitchCamera = false;

        /// <summary>
        /// Slot lists: entry i is the object named prefix plus i (Camera0, Player0 and so on), so
        /// an index passed by an event means that slot. Init fills them once, except effectList,
        /// which SetEffectData fills.
        /// </summary>
        List<GameObject>									    cameraCutList			= new List<GameObject>();
        List<GameObject>									        playerList				= new List<GameObject>();
        List<GameObject>									        enemyList				= new List<GameObject>();
        List<GameObject>									        superBossList			= new List<GameObject>();
        List<GameObject>									        fixedObjectList			= new List<GameObject>();
        List<GameObject>										    specialModelList        = new List<GameObject>();
        List<GameObject>										    staticObjectList		= new List<GameObject>();
        List<GameObject>									        gateList				= new List<GameObject>();
        List<GameObject>									        effectList				= new List<GameObject>();
        List<GameObject>											    weatherList				= new List<GameObject>();

        /// <summary>
        /// Models created into slots, keyed by the same slot index. Writing an index again replaces
        /// the earlier entry. Update ticks every entry, and the event methods quietly ignore
        /// indexes that are missing here.
        /// </summary>
        Dictionary<int, CharacterModel>								playerModels				= new Dictionary<int, CharacterModel>();
        Dictionary<int, DynamicObjectModel>							enemyModels					= new Dictionary<int, DynamicObjectModel>();
        Dictionary<int, HugeBossModel>								superBossModels				= new Dictionary<int, HugeBossModel>();
        Dictionary<int, BuildingModel>								gateModels					= new Dictionary<int, BuildingModel>();
        Dictionary<int, DynamicObjectModel>							fixedObjectModels			= new Dictionary<int, DynamicObjectModel>();
        Dictionary<int, PerformanceCharacterModel>					specialModels				= new Dictionary<int, PerformanceCharacterModel>();
        /// <summary>
        /// For each effect slot, the Animators and ParticleSystems of its instantiated effect. They
        /// are gathered once so that StopEffect, PauseEffect and ResumeEffect need no search.
        /// </summary>
        Dictionary<int, Animator[]>									effectAnimators				= new Dictionary<int, Animator[]>();
        Dictionary<int, ParticleSystem[]>							effectParticles				= new Dictionary<int, ParticleSystem[]>();

        /// <summary>
        /// Per-slot flags indexed like the slot lists. They are read only while a model is being
        /// created, so changing them afterwards does not affect a model that already exists.
        /// </summary>
        List<BattlePerformanceParameter.MotionEventStatus>			playerMotionEventStatus			= new List<BattlePerformanceParameter.MotionEventStatus>();
        List<BattlePerformanceParameter.MotionEventStatus>			enemyMotionEventStatus			= new List<BattlePerformanceParameter.MotionEventStatus>();
        List<BattlePerformanceParameter.MotionEventStatus>			superBossMotionEventStatus		= new List<BattlePerformanceParameter.MotionEventStatus>();
        List<BattlePerformanceParameter.MotionEventStatus>			fixedObjectMotionEventStatus	= new List<BattlePerformanceParameter.MotionEventStatus>();
        List<BattlePerformanceParameter.MotionEventStatus>			specialObjectMotionEventStatus  = new List<BattlePerformanceParameter.MotionEventStatus>();

        /// <summary>
        /// Patterns picked by index in Flash and ChangeGameSpeed. They start as empty lists, so
        /// those calls do nothing until patterns are set.
        /// </summary>
        List<BattlePerformanceParameter.FlashParameter>				flashPattern					= new List<BattlePerformanceParameter.FlashParameter>();
        List<BattlePerformanceParameter.GameSpeedParameter>			gameSpeedPattern				= new List<BattlePerformanceParameter.GameSpeedParameter>();

        /// <summary>
        /// Passed to every gate that TryCreateGate creates, through InitGateLength.
        /// </summary>
        float													    gateWidth						= 15f;

        /// <summary>
        /// Storyboard UI used by the extension events. ContinueStoryboard relies on an earlier open
        /// event having set these.
        /// </summary>
        StoryboardController                                         storyboardController    = null;
        CanvasGroup                                                   storyboardCanvasGroup   = null;
        /// <summary>
        /// Built in Awake. PlayExtensionEvent(n) runs entry n, so the order of the array is the
        /// numbering callers must pass.
        /// </summary>
        Action[]                                                    extensionEvents         = null;

        /// <summary>
        /// Ids returned by the sound engine for PlaySound calls, kept so EndPerformance and
        /// DestroyPerformance can stop every sound still tracked.
        /// </summary>
        List<int>                                                   playingSoundId          = new List<int>();

        // 演出デフォルトのアセット名取得
        public static string GetBundleNameOfAppearNormalBoss()
        {
            // Bundle for the standard boss entrance: performance/appear_normal.unity3d.
            return BattlePerformance.GetBundleName(ASSET_NAME_APPEAR_NORAMAL_BOSS);
        }

        public static string GetBundleNameOfWin()
        {
            // Bundle for the standard victory scene: performance/win_normal.unity3d.
            return BattlePerformance.GetBundleName(ASSET_NAME_WIN_NORAMAL_BOSS);
        }

        /// <summary>
        /// Maps a huge boss type to its entrance asset name. Any other type falls back to the bird
        /// entrance, because the variable starts with that value and no case changes it.
        /// </summary>
        public static string GetBaseNameOfAppearHugeBoss(Asset.Type assetType)
        {
            string assetName = ASSET_NAME_APPEAR_BIRD_BOSS;

            switch (assetType)
            {
                case Asset.Type.HUGE_BOSS_BIRD:
                    assetName = ASSET_NAME_APPEAR_BIRD_BOSS;
                    break;
                case Asset.Type.HUGE_BOSS_GORILLA:
                    assetName = ASSET_NAME_APPEAR_GORILLA_BOSS;
                    break;
                case Asset.Type.HUGE_BOSS_SPIDER:
                    assetName = ASSET_NAME_APPEAR_SPIDER_BOSS;
                    break;
                case Asset.Type.HUGE_BOSS_TURTLE:
                    assetName = ASSET_NAME_APPEAR_TURTLE_BOSS;
                    break;
            }

            return assetName;
        }

        /// <summary>
        /// For example, HUGE_BOSS_SPIDER gives appear_spider and then
        /// performance/appear_spider.unity3d.
        /// </summary>
        public static string GetBundleNameOfAppearHugeBoss(Asset.Type assetType)
        {
            return BattlePerformance.GetBundleName(BattlePerformance.GetBaseNameOfAppearHugeBoss(assetType));
        }

        /// <summary>
        /// Same mapping as the entrance version but to the win_ names, again with bird as the
        /// fallback for types no case matches.
        /// </summary>
        public static string GetBaseNameOfWinToHugeBoss(Asset.Type assetType)
        {
            string assetName = ASSET_NAME_WIN_BIRD_BOSS;

            switch (assetType)
            {
                case Asset.Type.HUGE_BOSS_BIRD:
                    assetName = ASSET_NAME_WIN_BIRD_BOSS;
                    break;
                case Asset.Type.HUGE_BOSS_GORILLA:
                    assetName = ASSET_NAME_WIN_GORILLA_BOSS;
                    break;
                case Asset.Type.HUGE_BOSS_SPIDER:
                    assetName = ASSET_NAME_WIN_SPIDER_BOSS;
                    break;
                case Asset.Type.HUGE_BOSS_TURTLE:
                    assetName = ASSET_NAME_WIN_TURTLE_BOSS;
                    break;
            }

            return assetName;
        }

        /// <summary>
        /// For example, HUGE_BOSS_TURTLE gives performance/win_turtle.unity3d.
        /// </summary>
        public static string GetBundleNameOfWinToHugeBoss(Asset.Type assetType)
        {
            return BattlePerformance.GetBundleName(BattlePerformance.GetBaseNameOfWinToHugeBoss(assetType));
        }

        /// <summary>
        /// Bundle path rule shared by every performance and by SetEffectData, which looks up effect
        /// assets in the bundle named after this object.
        /// </summary>
        public static string GetBundleName(string assetName)
        {
            return PREFIX_ASSET_BUNDLE_PATH + assetName + ".unity3d";
        }

        public static string GetParamName(string assetName)
        {
            return assetName + BattlePerformance.PARAMETER_PREFIX;
        }

        /// <summary>
        /// For example, base name appear_bird with asset appear_bird gives
        /// Assets/AssetBundle/BattlePerformance/appear_bird/appear_bird.prefab.
        /// </summary>
        public static string GetAssetPath(string baseName, string assetName)
        {
            return BattlePerformance.ASSET_DIR_PATH + baseName + "/" + assetName + ".prefab";
        }

        public static string GetParamPath(string assetName)
        {
            // For example, win_normal gives
            // Assets/AssetBundle/BattlePerformance/win_normal/win_normal_param.asset, which is the
            // GetParamName result with .asset inside the performance's own folder.
            return BattlePerformance.ASSET_DIR_PATH + assetName + "/" + assetName + "_param.asset";
        }

        void Awake()
        {
            // The extension table is built when the component wakes, before Init, so
            // PlayExtensionEvent does not depend on the setup order.
            this.InitExtensionEvents();
        }

        /// <summary>
        /// Must run before FetchParameter and every TryCreate call. It fills the slot lists those
        /// methods index into and finds the clip that SetEventForAnimationClip edits.
        /// </summary>
        public void Init(bool nonResetCamera, Action endOfPerformanceCallback, Action destroiedCallback, bool hasDialogue = false)
        {
            // Escape stays disabled for the whole performance and is turned back on at the end of
            // DestroyPerformance.
            if(GameSceneManager.Instance != null) {
                GameSceneManager.Instance.SetEnableEscapeKey(false);
            }
            
            notResetCamera = nonResetCamera;

            // ゲーム中のカメラの位置を保持
            gameCameraPosition = Camera.main.transform.localPosition;
            gameCameraRotation = Camera.main.transform.localRotation;
            gameCameraScale = Camera.main.transform.localScale;

            // カットカメラの情報取得
            this.FindGameObjectWithTag("PerformanceCamera", "Camera", ref this.cameraCutList);

            // プレイヤー、ボス等の情報取得
            this.FindChildGameObject("Player", ref this.playerList);
            this.FindChildGameObject("Enemy", ref this.enemyList);
            this.FindChildGameObject("FixedObject", ref this.fixedObjectList);
            this.FindChildGameObject("Special", ref this.specialModelList);
            // Static objects and super bosses are found by tag across the whole scene rather than
            // as children, so their slots may sit outside this prefab.
            this.FindGameObjectWithTag("PerformanceStaticObject", "Static", ref this.staticObjectList);
            this.FindGameObjectWithTag("PerformanceSuperBoss", "SuperBoss", ref this.superBossList);

            // その他ギミックの情報取得
            this.FindChildGameObject("Gate", ref this.gateList);
            this.FindChildGameObject("Weather", ref this.weatherList);

            // 演出終了時のコールバック登録
            this.hasDialogue = hasDialogue;
            this.endOfPerformanceFunc = endOfPerformanceCallback;
            // With dialogue, teardown is driven by the storyboard's finish callback instead, so no
            // destroyed callback is kept.
            if (!hasDialogue)
            {
                this.destroiedFunc = destroiedCallback;
            }

            this.controller = this.GetComponent<Animator>();
			// Every link is checked because a prefab may have no Animator, no controller or no
			// clips. In any of those cases clip stays null.
			if ( this.controller != null && this.controller.runtimeAnimatorController != null &&
				this.controller.runtimeAnimatorController.animationClips != null &&
				this.controller.runtimeAnimatorController.animationClips.Length > 0 ) 
			{
				// 1Clipのみ用意している想定
				this.clip = this.controller.runtimeAnimatorController.animationClips [0];
			}

            // Without a stage, an error is logged and the prefab keeps its current parent. Its
            // local transform is still reset below.
            this.stage = GameObject.FindWithTag("PerformanceStage");
            if(this.stage == null) {
                Debug.LogError("Not found tag of PerformanceStage. ");
            } else {
                this.transform.SetParent(this.stage.transform);
            }
            // Zeroed so the slot positions authored in the prefab are measured from the stage.
            this.transform.localPosition = Vector3.zero;
            this.transform.localRotation = Quaternion.identity;
            this.transform.localScale = Vector3.one;

            // バトル演出開始の処理
            if(OverallEffect.ExistsInstance()) { OverallEffect.SharedInstance().StartBattlePerformance(); }
            // Stays false until the first camera cut, so LateUpdate does not yet pin the camera.
            this.performing = false;
        }

        /// <summary>
        /// 演出のパラメータを更新する
        /// Init呼び出し後、BattlePerformanceDataControllerから呼ばれる
        /// </summary>
        public void FetchParameter(BattlePerformanceParameter param, int weather)
        {
            this.FetchParameter(param);
            // Weather slots come from Init, so weather can be placed once the other parameters are
            // applied.
            this.SetWeather(weather);
        }

        /// <summary>
        /// 演出のパラメータを更新する
        /// Init呼び出し後、BattlePerformanceDataControllerから呼ばれる
        /// </summary>
        private void FetchParameter(BattlePerformanceParameter param)
        {
			// The event list is checked here because SetEventForAnimationClip iterates it without
			// a null check.
			if ( param.animeEventInfo != null ) {
				// ここでイベント情報をAnimationClipにセットする
				this.SetEventForAnimationClip( param.animeEventInfo );
			}

            // モーションイベント再生の可否を格納
            this.SetMotionEventStatus(
				param.playerMotionEventStatus,
				param.enemyMotionEventStatus,
				param.superBossMotionEventStatus,
				param.fixedObjectMotionEventStatus,
				param.specialObjectMotionEventStatus
			);

            // フラッシュエフェクトは常にパラメータ化されているわけではないのでINで受け取ったときだけパラメータを設定する
			if ( param.flashPattern != null ) {
				// A null pattern in the data keeps the earlier list, which starts empty, instead
				// of clearing it.
				this.SetFlashPattern(param.flashPattern);
			}

            // ゲーム速度変更は常にパラメータ化されているわけではないのでINで受け取ったときだけパラメータを設定する
			if ( param.gameSpeedPattern != null ) {
				this.SetGameSpeedPattern(param.gameSpeedPattern);
			}

            // エフェクトはパターンが多いので接頭文字からアセット名生成して探索する
            this.SetEffectData(param.effectNamePrefix);

            // 音声関連
            this.SetSoundNamePrefix(param.soundNamePrefix);

            // 固有オブジェクト
			if ( param.fixedObjectAssetNames != null ) {
				// Runs after SetMotionEventStatus so the fixed and special models read the new
				// per-slot flags when they are created.
				this.CreateFixedObjects( param.fixedObjectAssetNames );
			}

            // いずれにも属さない特殊モデル
			if ( param.specialObjectAssetNames != null ) {
				this.CreateSpecialObjects( param.specialObjectAssetNames );
			}
        }
        /// <summary>
        /// MOCKの演出のパラメータを更新する
        /// Init呼び出し後、BattlePerformanceDataControllerから呼ばれる
        /// </summary>
        public void FetchMockParameter(MockBattlePerformanceParam param, int weather)
        {
            // Mock variant: it adds no clip events, and it assigns the flash and speed patterns
            // even when they are null.
            this.FetchMockParameter(param);
            this.SetWeather(weather);
        }

        private void FetchMockParameter(MockBattlePerformanceParam param)
        {
            // モーションイベント再生の可否を格納
            this.SetMotionEventStatus(
                param.PlayerMotionEventStatus,
                param.EnemyMotionEventStatus,
                param.SuperBossMotionEventStatus,
                param.FixedObjectMotionEventStatus,
                param.SpecialObjectMotionEventStatus
            );
            // A null pattern here turns Flash or ChangeGameSpeed into no-ops, since both check for
            // null.
            this.SetFlashPattern(param.FlashPattern);
            this.SetGameSpeedPattern(param.GameSpeedPattern);
            this.SetEffectData(param.EffectNamePrefix);
            this.SetSoundNamePrefix(param.SoundNamePrefix);
            // Both create methods return at once when given a null list.
            this.CreateFixedObjects(param.FixedObjectAssetNames);
            this.CreateSpecialObjects(param.SpecialObjectAssetNames);
        }

        /// <summary>
        /// Creates one fixed object per entry, with entry i going into slot FixedObject i. A
        /// failure on one entry does not stop the others, and the bool results are not collected.
        /// </summary>
        public void CreateFixedObjects(List<BattlePerformanceParameter.SpecifiedObjectNames> assetNames)
        {
            if(assetNames == null) {
                return;
            }

            for(int i = 0; i < assetNames.Count; i++) {
                this.TryCreateFixedObject(
                    assetNames[i].modelName, 
                    assetNames[i].weaponName, 
                    i,
                    assetNames[i].assetRefName
                );
            }
        }

        /// <summary>
        /// Same per-entry loop as CreateFixedObjects, but into the Special slots through
        /// TryCreateSpecialObject.
        /// </summary>
        public void CreateSpecialObjects(List<BattlePerformanceParameter.SpecifiedObjectNames> assetNames)
        {
            if(assetNames == null) {
                return;
            }

            for(int i = 0; i < assetNames.Count; i++) {
                this.TryCreateSpecialObject(
                    assetNames[i].modelName,
                    assetNames[i].weaponName,
                    i,
                    assetNames[i].assetRefName
                );
            }
        }

        /// <summary>
        /// Collects objects with the given tag whose names are prefix0, prefix1 and so on, in index
        /// order, stopping at the first missing number. For example, tagged Camera0, Camera1 and
        /// Camera3 yield two cuts. If several objects share a name, all are added, and every later
        /// index shifts by one.
        /// </summary>
        private void FindGameObjectWithTag(string tagName, string prefix, ref List<GameObject> list)
        {
            GameObject[] loadedObjects = GameObject.FindGameObjectsWithTag(tagName);

            if(loadedObjects != null) {
                // There is no upper bound: the loop ends only when a number has no matching
                // object.
                for(int i = 0; ; i++) {
                    bool hasCont = false;

                    for(int j = 0; j < loadedObjects.Length; j++) {
                        if(loadedObjects[j].name == prefix + i) {
                            hasCont = true;
                            list.Add(loadedObjects[j]);
                        }
                    }

                    if(!hasCont) {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Same numbering rule for children of this object: Player0, Player1 and so on until the
        /// first gap. Each name adds at most one object.
        /// </summary>
        private void FindChildGameObject(string targetName, ref List<GameObject> list)
        {
            for(int i = 0; ; i++) {
                Transform node = this.transform.FindChild(targetName + i.ToString());
                if(node == null) {
                    break;
                }
                list.Add(node.gameObject);
            }
        }

        /// <summary>
        /// Creates a human character in player slot index and registers it for Update and the
        /// player event methods. The slot's motion-event flags apply only when the flag list
        /// reaches that index.
        /// </summary>
        public bool TryCreatePlayer(string modelName, string weaponName, int index, string assetRefName = "")
        {
			BattlePerformanceParameter.MotionEventStatus motionEventStatus = null;

			if ( this.playerMotionEventStatus != null && 
				this.playerMotionEventStatus.Count > index && 
				this.playerMotionEventStatus[index] != null ) {
					motionEventStatus = this.playerMotionEventStatus [index];
			}
            DynamicObjectModel baseModel;
            if (!this.TryCreateCharacter(modelName, weaponName, index, motionEventStatus, ref this.playerList, out baseModel, assetRefName))
            {
                return false;
            }
            // TryCreateCharacter only ever produces a CharacterModel, so this cast gives a
            // non-null entry.
            this.playerModels [index] = baseModel as CharacterModel;
            return true;
        }

        /// <summary>
        /// Public entry for the tag-found super boss slots. It takes flags from
        /// superBossMotionEventStatus and registers the result for the SuperBoss event methods.
        /// </summary>
        public bool TryCreateSuperBoss(string modelName, int index)
        {
			BattlePerformanceParameter.MotionEventStatus motionEventStatus = null;

			if ( this.superBossMotionEventStatus != null && 
				this.superBossMotionEventStatus.Count > index && 
				this.superBossMotionEventStatus[index] != null ) {
				motionEventStatus = this.superBossMotionEventStatus [index];
			}
            DynamicObjectModel baseModel;
            if (!this.TryCreateSuperBoss(modelName, index, motionEventStatus, ref this.superBossList, out baseModel))
            {
                return false;
            }
            this.superBossModels[index] = baseModel as HugeBossModel;
            return true;
        }

        /// <summary>
        /// Chooses the loader from the model name. Human, strong-enemy and huge-boss models are
        /// registered in enemyModels; any other name becomes a plain gimmick with no model entry,
        /// so it gets no Update tick and no enemy event.
        /// </summary>
        public bool TryCreateEnemy(string modelName, string weaponName, int index)
        {
			BattlePerformanceParameter.MotionEventStatus motionEventStatus = null;

			if ( this.enemyMotionEventStatus != null && 
				this.enemyMotionEventStatus.Count > index && 
				this.enemyMotionEventStatus[index] != null ) {
				motionEventStatus = this.enemyMotionEventStatus [index];
			}

            if (BaseModel.IsHumanAssetName(modelName))
            {
                DynamicObjectModel baseModel;
                if (!this.TryCreateCharacter(modelName, weaponName, index, motionEventStatus, ref this.enemyList, out baseModel))
                {
                    return false;
                }
                this.enemyModels [index] = (DynamicObjectModel)baseModel;
            }
            else if (BaseModel.IsStrongEnemyAssetName(modelName))
            {
                DynamicObjectModel baseModel;
                if (!this.TryCreateStrongEnemy(modelName, index, motionEventStatus, ref this.enemyList, out baseModel))
                {
                    return false;
                }
                this.enemyModels [index] = (DynamicObjectModel)baseModel;
            }
            else if (BaseModel.IsHugeBossAssetName(modelName))
            {
                DynamicObjectModel baseModel;
                if (!this.TryCreateSuperBoss(modelName, index, motionEventStatus, ref this.enemyList, out baseModel))
                {
                    return false;
                }
                this.enemyModels [index] = (DynamicObjectModel)baseModel;
            }
			else {
				// A gimmick's result is returned directly because there is no model to register.
				return this.TryCreateGimmick(modelName, index, ref this.enemyList );
			}

			return true;
        }

        /// <summary>
        /// Shared builder for human models: it loads the asset and its CharacterModelParameter,
        /// instantiates the asset under the slot, adds CharacterModel and configures it. It returns
        /// false, leaving baseModel null, when the name is empty, the index is past the slot count,
        /// or instantiation gives nothing.
        /// </summary>
        private bool TryCreateCharacter(string modelName, string weaponName, int index, BattlePerformanceParameter.MotionEventStatus motionEventStatus, ref List<GameObject> gameObjectList, out DynamicObjectModel baseModel, string assetRefName = "")
        {
            baseModel = null;

            if (String.IsNullOrEmpty(modelName)) 
			{
				Debug.LogError ("Character model Name is null or empty!!");
				return false;
			}

            // index must be below the number of slots found in Init. With only Player0 and
            // Player1, for example, only 0 and 1 succeed.
            if (gameObjectList.Count <= index) 
			{
                Debug.LogError("Game object list is overflow!!");
                return false;
            }

            // アセットファイル展開
            GameObject loadedObject;
            CharacterModelParameter prm = null;
            // prm is filled by the loader and is used below to build the dynamic bones.
            CharacterModel.LoadCharacterAsset(modelName, out loadedObject, ref prm);

            // プレハブインスタンス化と初期化
            GameObject loadedModel = BaseModel.InitAsset(loadedObject, gameObjectList[index].transform);

            if(loadedModel == null) {
                return false;
            }

            // スクリプト追加、ゲーム用パラメータ初期化
            CharacterModel characterModel = loadedModel.AddComponent<CharacterModel>();
            // Reset after instantiation so the model sits exactly on its slot's origin.
            loadedModel.transform.localPosition = Vector3.zero;
            loadedModel.transform.localRotation = Quaternion.identity;
            loadedModel.transform.localScale = Vector3.one;
            characterModel.Init();
            // assetRefName goes to the voice player and defaults to empty.
            characterModel.AddVoicePlayer(assetRefName);
            characterModel.CreateDynamicBones(prm, false);
            if (!String.IsNullOrEmpty(weaponName)) 
			{
				characterModel.EquipWeapon(weaponName);
			}

            characterModel.SetShadow();

            // モーションイベントにより特定のイベントを発生させるか否かの設定
			if ( motionEventStatus != null ) {
				if ( motionEventStatus.disableMotionEffect ) {
					characterModel.DisableMotionEffectEvent ();
				}
				if ( motionEventStatus.disableMotionSound ) {
					characterModel.DisableMotionSoundEvent ();
				}
			}

			characterModel.HideSilhouette ();
			// AlwaysAnimate is the Unity mode that keeps animating when not visible, so models
			// outside the current cut stay in step with the timeline. It is set as the default and
			// then ChangingAnimationCullingMode is called.
			characterModel.ChangingDefaultAnimationCullingMode (AnimatorCullingMode.AlwaysAnimate);
			characterModel.ChangingAnimationCullingMode ();

            baseModel = characterModel;

            return true;
        }

        /// <summary>
        /// Same flow as TryCreateCharacter for strong enemies, but with no parameter asset, weapon
        /// or dynamic bones, and with a shadow scale looked up from the model name.
        /// </summary>
        private bool TryCreateStrongEnemy(string modelName, int index, BattlePerformanceParameter.MotionEventStatus motionEventStatus, ref List<GameObject> gameObjectList, out DynamicObjectModel baseModel)
        {
            baseModel = null;

            if (String.IsNullOrEmpty(modelName)) 
			{
				Debug.LogError ("Character model Name is null or empty!!");
				return false;
			}

            if (gameObjectList.Count <= index) 
			{
                Debug.LogError("Game object list is overflow!!");
                return false;
            }

            // アセットファイル展開
            GameObject loadedObject;
            StrongEnemyModel.LoadAsset(modelName, out loadedObject);

            // プレハブインスタンス化と初期化
            GameObject loadedModel = BaseModel.InitAsset(loadedObject, gameObjectList[index].transform);

            if(loadedModel == null) {
                return false;
            }

            // スクリプト追加、ゲーム用パラメータ初期化
            StrongEnemyModel strongEnemyModel = loadedModel.AddComponent<StrongEnemyModel>();
            loadedModel.transform.localPosition = Vector3.zero;
            loadedModel.transform.localRotation = Quaternion.identity;
            loadedModel.transform.localScale = Vector3.one;
            strongEnemyModel.Init();
            strongEnemyModel.AddVoicePlayer();
            strongEnemyModel.SetShadow();
            // The shadow scale is derived from the model name, so each strong-enemy asset gets its
            // own size.
            strongEnemyModel.SetShadowScale(StrongEnemyModel.GetStrongEnemyShadowScale(modelName));

            // モーションイベントにより特定のイベントを発生させるか否かの設定
			if ( motionEventStatus != null ) {
				if ( motionEventStatus.disableMotionEffect ) {
					strongEnemyModel.DisableMotionEffectEvent ();
				}
				if ( motionEventStatus.disableMotionSound ) {
					strongEnemyModel.DisableMotionSoundEvent ();
				}
			}

			strongEnemyModel.HideSilhouette ();
			strongEnemyModel.ChangingDefaultAnimationCullingMode (AnimatorCullingMode.AlwaysAnimate);
			strongEnemyModel.ChangingAnimationCullingMode ();

            baseModel = strongEnemyModel;

            return true;
        }

        /// <summary>
        /// Huge boss version: there is no voice player or silhouette call, and the element type is
        /// taken from the model name.
        /// </summary>
        private bool TryCreateSuperBoss(string modelName, int index, BattlePerformanceParameter.MotionEventStatus motionEventStatus, ref List<GameObject> gameObjectList, out DynamicObjectModel baseModel)
        {
            baseModel = null;

            if (String.IsNullOrEmpty(modelName)) 
			{
				Debug.LogError ("Super boss model Name is null or empty!!");
				return false;
			}

            if (gameObjectList.Count <= index) 
			{
                Debug.LogError("Game object list is overflow!!");
                return false;
            }

            // アセットファイル展開
            GameObject loadedObject;
            HugeBossModel.LoadHugeBossAsset(modelName, out loadedObject);

            // プレハブインスタンス化と初期化
            GameObject loadedModel = BaseModel.InitAsset(loadedObject, gameObjectList[index].transform);

            if(loadedModel == null) {
                return false;
            }

            // スクリプト追加、ゲーム用パラメータ初期化
            HugeBossModel hugeBossModel = loadedModel.AddComponent<HugeBossModel>();
            loadedModel.transform.localPosition = Vector3.zero;
            loadedModel.transform.localRotation = Quaternion.identity;
            loadedModel.transform.localScale = Vector3.one;
            hugeBossModel.Init();
            hugeBossModel.SetShadow();
            hugeBossModel.SetElementType(HugeBossModel.GetElementIdByBossModelName(modelName));

            // モーションイベントにより特定のイベントを発生させるか否かの設定
			if ( motionEventStatus != null ) {
				if ( motionEventStatus.disableMotionEffect ) {
					hugeBossModel.DisableMotionEffectEvent ();
				}
				if ( motionEventStatus.disableMotionSound ) {
					hugeBossModel.DisableMotionSoundEvent ();
				}
			}

			hugeBossModel.ChangingDefaultAnimationCullingMode (AnimatorCullingMode.AlwaysAnimate);
			hugeBossModel.ChangingAnimationCullingMode ();

            baseModel = hugeBossModel;

            return true;
        }

        /// <summary>
        /// Loads a building asset into the slot and only places it. No component or model entry is
        /// created, so a gimmick receives no Update or event calls.
        /// </summary>
        public bool TryCreateGimmick(string modelName, int index, ref List<GameObject> gameObjectList)
        {
            if (String.IsNullOrEmpty(modelName)) 
			{
				Debug.LogError ("Gimmick model Name is null or empty!!");
				return false;
			}

            if (gameObjectList.Count <= index) 
			{
                Debug.LogError("Game object list is overflow!!");
                return false;
            }

            // アセットファイル展開
            GameObject loadedObject;
            BuildingModel.LoadBuildingAsset(modelName, out loadedObject);

            // プレハブインスタンス化と初期化
            GameObject loadedModel = BaseModel.InitAsset(loadedObject, gameObjectList[index].transform);

            if(loadedModel == null) {
                return false;
            }
            loadedModel.transform.localPosition = Vector3.zero;
            loadedModel.transform.localRotation = Quaternion.identity;
            loadedModel.transform.localScale = Vector3.one;

            return true;
        }

        /// <summary>
        /// The name is checked first so the log names the fixed object. Then it uses the same
        /// dispatch as TryCreateEnemy, with the fixed slot list and fixedObjectModels.
        /// </summary>
        public bool TryCreateFixedObject(string modelName, string weaponName, int index, string assetRefName = "")
        {
            if (String.IsNullOrEmpty(modelName))
            {
                Debug.LogError("Fixed object model name is null or empty!!");
                return false;
            }

			BattlePerformanceParameter.MotionEventStatus motionEventStatus = null;

			if ( this.fixedObjectMotionEventStatus != null && 
				this.fixedObjectMotionEventStatus.Count > index && 
				this.fixedObjectMotionEventStatus[index] != null ) {
					motionEventStatus = this.fixedObjectMotionEventStatus [index];
			}

            if (BaseModel.IsHumanAssetName(modelName))
            {
                DynamicObjectModel baseModel;
                if (!this.TryCreateCharacter(modelName, weaponName, index, motionEventStatus, ref this.fixedObjectList, out baseModel, assetRefName))
                {
                    return false;
                }
                this.fixedObjectModels[index] = (DynamicObjectModel)baseModel;
            }
            else if (BaseModel.IsStrongEnemyAssetName(modelName))
            {
                DynamicObjectModel baseModel;
                if (!this.TryCreateStrongEnemy(modelName, index, motionEventStatus, ref this.fixedObjectList, out baseModel))
                {
                    return false;
                }
                this.fixedObjectModels[index] = (DynamicObjectModel)baseModel;
            }
            else if (BaseModel.IsHugeBossAssetName(modelName))
            {
                DynamicObjectModel baseModel;
                if (!this.TryCreateSuperBoss(modelName, index, motionEventStatus, ref this.fixedObjectList, out baseModel))
                {
                    return false;
                }
                this.fixedObjectModels[index] = (DynamicObjectModel)baseModel;
            }
            else
            {
                return this.TryCreateGimmick(modelName, index, ref this.fixedObjectList);
            }


            return true;
        }

        /// <summary>
        /// Special models always use PerformanceCharacterModel whatever the name, and they are
        /// registered for SpecialMotion.
        /// </summary>
        public bool TryCreateSpecialObject(string modelName, string weaponName, int index, string assetRefName = "")
        {
            if (String.IsNullOrEmpty(modelName)) {
                Debug.LogError("Special object model name is null or empty!!");
                return false;
            }

			BattlePerformanceParameter.MotionEventStatus motionEventStatus = null;

			if ( this.specialObjectMotionEventStatus != null && 
				this.specialObjectMotionEventStatus.Count > index && 
				this.specialObjectMotionEventStatus[index] != null ) {
					motionEventStatus = this.specialObjectMotionEventStatus [index];
			}

            PerformanceCharacterModel baseModel;
            if(!this.TryCreatePerformanceModel(modelName, weaponName, index, motionEventStatus, ref this.specialModelList, out baseModel, assetRefName)) {
                return false;
            }

            this.specialModels[index] = (PerformanceCharacterModel)baseModel;

            return true;
        }

        /// <summary>
        /// Like TryCreateCharacter, but it adds PerformanceCharacterModel and sets its performance
        /// motion controller instead of changing the culling mode. Its overflow log also reports
        /// the count and the index.
        /// </summary>
        private bool TryCreatePerformanceModel(string modelName, string weaponName, int index, BattlePerformanceParameter.MotionEventStatus motionEventStatus, ref List<GameObject> gameObjectList, out PerformanceCharacterModel baseModel, string assetRefName = "") 
        {
            baseModel = null;

            if (String.IsNullOrEmpty(modelName)) 
            {
                Debug.LogError("Character model Name is null or empty!!");
                return false;
            }

            if (gameObjectList.Count <= index) 
            {
                Debug.LogError("Game object list is overflow!! List count : " + gameObjectList.Count + "  index : " + index);
                return false;
            }

            // アセットファイル展開
            GameObject loadedObject;
            CharacterModelParameter prm = null;
            CharacterModel.LoadCharacterAsset(modelName, out loadedObject, ref prm);

            // プレハブインスタンス化と初期化
            GameObject loadedModel = BaseModel.InitAsset(loadedObject, gameObjectList[index].transform);

            if (loadedModel == null) {
                return false;
            }

            // スクリプト追加、ゲーム用パラメータ初期化
            PerformanceCharacterModel characterModel = loadedModel.AddComponent<PerformanceCharacterModel>();
            loadedModel.transform.localPosition = Vector3.zero;
            loadedModel.transform.localRotation = Quaternion.identity;
            loadedModel.transform.localScale = Vector3.one;
            characterModel.Init();
            characterModel.AddVoicePlayer(assetRefName);
            characterModel.CreateDynamicBones(prm, false);
            if (!String.IsNullOrEmpty(weaponName))
            {
                characterModel.EquipWeapon(weaponName);
            }

            characterModel.SetShadow();

            // モーションイベントにより特定のイベントを発生させるか否かの設定
			if ( motionEventStatus != null ) {
				if ( motionEventStatus.disableMotionEffect ) {
					characterModel.DisableMotionEffectEvent ();
				}
				if ( motionEventStatus.disableMotionSound ) {
					characterModel.DisableMotionSoundEvent ();
				}
			}

			characterModel.HideSilhouette ();
            characterModel.SetPerformanceMotionController();

            baseModel = characterModel;

            return true;
        }

		/// <summary>
		/// Gates load a building asset but get a GateModel set up with gateWidth, registered for
		/// OpenGate, CloseGate and Update.
		/// </summary>
		public bool TryCreateGate(string modelName, int index)
		{
			if (String.IsNullOrEmpty(modelName)) 
			{
				Debug.LogError ("Gate model Name is null or empty!!");
				return false;
			}

			// Same slot bound as the other builders: index must be below the number of Gate slots
			// found in Init.
			if (gateList.Count <= index) 
			{
				Debug.LogError("Game object list is overflow!!");
				return false;
			}

			// アセットファイル展開
			GameObject loadedObject;
			BuildingModel.LoadBuildingAsset(modelName, out loadedObject);

			// プレハブインスタンス化と初期化
			GameObject loadedModel = BaseModel.InitAsset(loadedObject, gateList[index].transform);

			if(loadedModel == null) {
				return false;
			}

			// スクリプト追加、ゲーム用パラメータ初期化
			GateModel gateModel = loadedModel.AddComponent<GateModel>();
			loadedModel.transform.localPosition = Vector3.zero;
			loadedModel.transform.localRotation = Quaternion.identity;
			loadedModel.transform.localScale = Vector3.one;
			gateModel.Init();
			gateModel.InitGateLength(this.gateWidth);

			this.gateModels [index] = (BuildingModel)gateModel;

			return true;
		}

		/// <summary>
		/// 天候の設置を行う
		/// なかった場合、何もしない（天候なしに相当する）
		/// </summary>
		public void SetWeather(int weatherNumber)
		{
			// A number of zero or less means no weather, and with no Weather slots there is
			// nowhere to place one.
			if ( weatherNumber <= 0 || this.weatherList.Count <= 0 ) {
				return;
			}

            // For example, weather 2 loads Stages/performance_weather_2 from Resources. A missing
            // prefab simply means no weather.
            string name = "Stages/performance_weather_" + weatherNumber.ToString();
            GameObject loadedAsset = Resources.Load<GameObject> (name);

            if (loadedAsset == null) {
                return;
            }

			// One copy per Weather slot, each attached to its slot and zeroed there.
			for (int i = 0, imax = this.weatherList.Count;
				 i < imax; i++) {
				GameObject obj = (GameObject)GameObject.Instantiate (loadedAsset);
				obj.transform.SetParent (this.weatherList [i].transform);
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localRotation = Quaternion.identity;
				obj.transform.localScale = Vector3.one;
			}
		}

		/// <summary>
		/// モーションイベント再生を行うかどうかを設定する
		/// このメソッドを通じてのみ設定できる
		/// </summary>
		/// <param name="player">Player.</param>
		/// <param name="enemy">Enemy.</param>
		public void SetMotionEventStatus(List<BattlePerformanceParameter.MotionEventStatus> player, List<BattlePerformanceParameter.MotionEventStatus> enemy, List<BattlePerformanceParameter.MotionEventStatus> superBoss, List<BattlePerformanceParameter.MotionEventStatus> fixedObj, List<BattlePerformanceParameter.MotionEventStatus> specialObj)
		{
			// Lists are kept by reference and read when models are created, so this must run
			// before the TryCreate calls it should affect. Null lists are allowed and mean no
			// flags.
			this.playerMotionEventStatus = player;
			this.enemyMotionEventStatus = enemy;
			this.superBossMotionEventStatus = superBoss;
			this.fixedObjectMotionEventStatus = fixedObj;
			this.specialObjectMotionEventStatus = specialObj;
		}

		public void SetFlashPattern(List<BattlePerformanceParameter.FlashParameter> pattern)
		{
			// null is accepted, and Flash then does nothing.
			this.flashPattern = pattern;
		}

		public void SetGameSpeedPattern(List<BattlePerformanceParameter.GameSpeedParameter> pattern)
		{
			this.gameSpeedPattern = pattern;
		}

        /// <summary>
        /// An empty prefix returns before effect slots are collected, so effectList stays empty and
        /// every effect method becomes a no-op.
        /// </summary>
        private void SetEffectData(string prefix)
        {
            if(prefix == null || prefix == string.Empty) {
                return;
            }

            // Effect slots are tagged PerformanceEffect and named Effect0, Effect1 and so on.
            this.FindGameObjectWithTag ("PerformanceEffect", "Effect", ref this.effectList);

            for (int i = 0; i < this.effectList.Count; i++) 
			{
				// Slot i takes asset prefix plus i from this performance's bundle. For example,
				// prefix eff_ and slot 2 look for eff_2 in performance/ followed by this object's
				// name and .unity3d. A missing asset leaves the slot empty with no cached
				// components.
				string fileName = prefix + i.ToString ();
				GameObject obj = AssetLoader.GetLoadedAsset<GameObject> (
					BattlePerformance.GetBundleName (this.gameObject.name),
					fileName
				);

				if ( obj == null ) {
					continue;
				}

				GameObject effect = (GameObject)GameObject.Instantiate (obj);
				effect.transform.SetParent (this.effectList[i].transform);
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localRotation = Quaternion.identity;
				effect.transform.localScale = Vector3.one;

				// Components are cached under the slot index so StopEffect, PauseEffect and
				// ResumeEffect act on exactly this instance.
				this.effectAnimators.Add( i, effect.GetComponentsInChildren<Animator>() );
				this.effectParticles.Add( i, effect.GetComponentsInChildren<ParticleSystem>() );
			}
        }

        // 音声ファイルが存在しない場合は無視する
        public void SetSoundNamePrefix( string prefix )
        {
            // null or empty keeps the previous prefix, so a later call cannot clear it.
            if (prefix == null || prefix == string.Empty) {
                return;
            }

            this.soundNamePrefix = prefix;
        }

        // Codeで設定した方が調整が簡単なのでそのように対応
		public void SetEventForAnimationClip( List<BattlePerformanceParameter.AnimeEventInfo> events ) {
			if ( this.clip != null ) {
				foreach( BattlePerformanceParameter.AnimeEventInfo e in events ) {
					AnimationEvent animEvent = new AnimationEvent ();
					animEvent.functionName	= e.FunctionName;
					animEvent.intParameter	= e.IntArgument;
					animEvent.floatParameter= e.FloatArgument;
					animEvent.stringParameter=e.StringArgument;
					animEvent.time			= e.CallTime;
					
					this.clip.AddEvent ( animEvent );
				}
			}
		}

        /// <summary>
        /// Teardown: stops the tracked sounds, calls the destroyed callback, hands the camera back
        /// and removes FxPro. When notResetCamera is true, it also restores the saved camera
        /// transform and destroys this object.
        /// </summary>
        public void DestroyPerformance()
        {
            // Stops from the end of the list and then clears it, so a second teardown does not
            // stop the same ids again.
            for (int i = this.playingSoundId.Count - 1; i >= 0; --i)
            {
                NoranecoSoundEngine.GetInstance().Stop(playingSoundId[i]);
            }
            playingSoundId.Clear();

            this.performing = false;

            if(this.destroiedFunc != null) {
                this.destroiedFunc();
            }

            // 現在、マップ用のカメラ制御インスタンスが存在するのか不明（ 2015年5月4日）
            if(MapCamera.Instance != null) {
                MapCamera.Instance.InitParent();
            } else if(Camera.main != null) {
                if(this.stage != null) {
                    Camera.main.transform.SetParent(this.stage.transform.parent);
                } else {
                    GameObject mainRoot = GameObject.Find("Main Root");
                    if(mainRoot != null) {
                        Camera.main.transform.SetParent(mainRoot.transform);
                    }
                }
            }

            // Cleared so that OnDestroy does not reset the map camera a second time.
            this.isSwitchCamera = false;

            if(this.notResetCamera == true) {
                if(Camera.main != null) {
                    Camera.main.transform.localPosition = this.gameCameraPosition;
                    Camera.main.transform.localRotation = this.gameCameraRotation;
                    Camera.main.transform.localScale = this.gameCameraScale;
                }
                // Unity destroys the object at the end of the frame, so the statements below still
                // run in this call.
                UnityEngine.Object.Destroy(this.gameObject);

                // バトル演出終了の処理
                if(OverallEffect.ExistsInstance()) { OverallEffect.SharedInstance().EndBattlePerformance(); }
            }

            // The post effect added by SetCameraEffect is removed whichever camera branch ran.
            if(Camera.main != null && Camera.main.GetComponent<FxPro>() != null) {
                GameObject.Destroy(Camera.main.GetComponent<FxPro>());
            }

            if(GameSceneManager.Instance != null) {
                GameSceneManager.Instance.SetEnableEscapeKey(true);
            }
        }

        /// <summary>
        /// If the camera was left on a cut, this re-enables the map camera's behaviours and resets
        /// its transform and effects. It then destroys the player, enemy, super boss, gate and
        /// effect slot objects and drops those lists.
        /// </summary>
        public void OnDestroy()
        {
            this.performing = false;

            if( this.isSwitchCamera == true && MapCamera.Instance != null) {
				// Every Behaviour on the map camera object is enabled again, whatever its state
				// was before.
				Behaviour[] behavs = MapCamera.Instance.gameObject.GetComponents<Behaviour>();

				if ( behavs != null ) {
					for ( int i = 0; i < behavs.Length; i++ ) {
						behavs[i].enabled = true;
					}
				}

                MapCamera.Instance.InitParent();
                MapCamera.Instance.SetDefaultRotation();
                MapCamera.Instance.gameObject.transform.position = Vector3.zero;
                MapCamera.Instance.gameObject.transform.localScale = Vector3.one;

                // バトル演出終了の処理
                if(OverallEffect.ExistsInstance()) { OverallEffect.SharedInstance().EndBattlePerformance(); }

                if(Camera.main != null && Camera.main.GetComponent<FxPro>() != null) {
                    GameObject.Destroy(Camera.main.GetComponent<FxPro>());
                }
                this.isSwitchCamera = false;
            }

            if (this.playerList != null)
            {
                foreach (GameObject obj in this.playerList)
                {
                    if (obj != null) 
                    {
						// Destroying a slot also destroys the model instantiated under it.
						UnityEngine.GameObject.Destroy ( obj );
					}
                }
            }
            this.playerList = null;

            if (this.enemyList != null)
            {
                foreach (GameObject obj in this.enemyList)
                {
                    if (obj != null) 
                    {
						UnityEngine.GameObject.Destroy ( obj );
					}
                }
            }
            this.enemyList = null;

            if (this.superBossList != null)
            {
                foreach (GameObject obj in this.superBossList)
                {
                    if (obj != null)
                    {
						UnityEngine.GameObject.Destroy ( obj );
					}
                }
            }
            this.superBossList = null;

            if (this.gateList != null)
            {
                foreach (GameObject obj in this.gateList)
                {
                    if (obj != null)
                    {
						UnityEngine.GameObject.Destroy ( obj );
					}
                }
            }
            this.gateList = null;

            if (this.effectList != null)
            {
                foreach (GameObject obj in this.effectList)
                {
                    if (obj != null)
                    {
						UnityEngine.GameObject.Destroy ( obj.gameObject );
					}
                }
            }
            this.effectList = null;
        }

        /// <summary>
        /// Each frame, UpdateTriggerAction is called on every registered model in every category.
        /// Gimmicks have no entry and are skipped.
        /// </summary>
        public void Update()
        {
            // キャラクター登録がある時はステートの更新処理を実行
            if (this.playerModels != null)
            {
                if (this.playerModels.Count > 0)
                {
                    foreach (KeyValuePair<int, CharacterModel> val in this.playerModels)
                    {
                        val.Value.UpdateTriggerAction();
                    }
                }
            }

            if (this.enemyModels != null)
            {
                if (this.enemyModels.Count > 0)
                {
                    foreach (KeyValuePair<int, DynamicObjectModel> val in this.enemyModels)
                    {
                        val.Value.UpdateTriggerAction();
                    }
                }
            }

            if (this.superBossModels != null) 
            {
                if (this.superBossModels.Count > 0) 
                {
                    foreach (KeyValuePair<int, HugeBossModel> val in this.superBossModels) 
                    {
                        val.Value.UpdateTriggerAction();
                    }
                }
            }

            if (this.gateModels != null)
            {
                if (this.gateModels.Count > 0)
                {
                    foreach (KeyValuePair<int, BuildingModel> val in this.gateModels)
                    {
                        val.Value.UpdateTriggerAction();
                    }
                }
            }

            if (this.fixedObjectModels != null) {
                if (this.fixedObjectModels.Count > 0) {
                    foreach (KeyValuePair<int, DynamicObjectModel> val in this.fixedObjectModels) {
                        val.Value.UpdateTriggerAction();
                    }
                }
            }

            if (this.specialModels != null) {
                if(this.specialModels.Count > 0) {
                    foreach(KeyValuePair<int, PerformanceCharacterModel> val in this.specialModels) {
                        val.Value.UpdateTriggerAction();
                    }
                }
            }
        }

        public void LateUpdate()
        {
            // カメラの移動先は演出のカメラカットなのでゼロに固定
            if(this.performing == true) {
                if(Camera.main != null) {
                    Camera.main.transform.localPosition = Vector3.zero;
                    Camera.main.transform.localRotation = Quaternion.identity;
                    Camera.main.transform.localScale = Vector3.one;
                }
            }
        }

		/// <summary>
		/// フラッシュ演出を行う
		/// index分の演出データが無い場合は何もしない
		/// </summary>
		public void Flash(int index)
		{
			// A missing list or an index past its end plays nothing. With two flash patterns, for
			// example, Flash(2) is ignored.
			if ( this.flashPattern != null && 
				 this.flashPattern.Count > index ) {
				OverallEffect.SharedInstance().PlayFlash(
					this.flashPattern [index].Curve,
					this.flashPattern [index].Duration,
					this.flashPattern [index].Color, 
					true
				);
			}
		}

		/// <summary>
		/// スロー演出を行う
		/// index分の演出データが無い場合は何もしない
		/// </summary>
		public void ChangeGameSpeed(int index)
		{
			// Same guard as Flash, applied to the game speed patterns.
			if ( this.gameSpeedPattern != null && 
				this.gameSpeedPattern.Count > index ) {
				OverallEffect.SharedInstance().PlaySlow(
					this.gameSpeedPattern [index].Curve,
					this.gameSpeedPattern [index].Duration,
					false);
			}
		}

        public void SwitchCamera( int index )
        {
            // The first call starts the performance even when index has no cut. The camera is
            // attached only when the cut index exists.
            if(this.isFirstSwitchCamera == false) {
                this.StartPerformance();
                this.isFirstSwitchCamera = true;
            }

            if(this.cameraCutList.Count > index) {
                this.isSwitchCamera = true;
                // The camera becomes a child of the cut and is zeroed, so the cut's own transform
                // defines the view. LateUpdate keeps it zeroed afterwards.
                Camera.main.transform.SetParent(this.cameraCutList [index].transform);

                Camera.main.transform.localPosition = Vector3.zero;
                Camera.main.transform.localRotation = Quaternion.identity;
                Camera.main.transform.localScale = Vector3.one;
                OverallEffect.SharedInstance().UpdateTransform();
            }
        }

        /// <summary>
        /// The player event methods share one pattern: look up the model for slot index and do
        /// nothing if none was created there.
        /// </summary>
        public void PausePlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.PauseAnimation();
            }
        }

        public void ResumePlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.ResumeAnimation();
            }
        }

        public void IdlePlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Idle(0);
            }
        }

        public void StandbyPlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Standby();
            }
        }

        public void DodgePlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Rolling();
            }
        }

        public void GuardPlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Guard(0);
            }
        }

        public void RunPlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Run(0);
            }
        }

        public void EmotionPlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Emotion();
            }
        }

        public void WinEmotionPlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                // 勝利ボイスの再生はエモーションに依存するので先に実行
                playerModel.Emotion();
                // The voice player is fetched from the same model whose emotion just started.
                playerModel.GetVoicePlayer().PlayWin();
            }
        }

        public void FalterPlayer(int index)
        {
            CharacterModel playerModel;
            if (this.playerModels.TryGetValue(index, out playerModel))
            {
                playerModel.Falter();
            }
        }

        /// <summary>
        /// Enemy events call the Performance variants on DynamicObjectModel, so they work for
        /// human, strong-enemy and huge-boss models placed in enemy slots.
        /// </summary>
        public void IdleEnemy(int index)
        {
            DynamicObjectModel enemyModel;
            if (this.enemyModels.TryGetValue(index, out enemyModel))
            {
                enemyModel.PerformanceIdle();
            }
        }

        public void RunEnemy(int index)
        {
            DynamicObjectModel enemyModel;
			if (this.enemyModels.TryGetValue(index, out enemyModel))
			{
				enemyModel.PerformanceRun();
			}
        }

        public void BlowStartEnemy(int index)
        {
            DynamicObjectModel enemyModel;
            if (this.enemyModels.TryGetValue(index, out enemyModel))
            {
                enemyModel.PerformanceBlowStart();
            }
        }

        public void BlowEndEnemy(int index)
        {
            DynamicObjectModel enemyModel;
            if (this.enemyModels.TryGetValue(index, out enemyModel))
            {
                enemyModel.PerformanceBlowEnd();
            }

        }

        public void LyingEnemy(int index)
        {
            DynamicObjectModel enemyModel;
            if (this.enemyModels.TryGetValue(index, out enemyModel))
            {
                enemyModel.PerformanceLying();
            }
        }

		/// <summary>
		/// Only gates built by TryCreateGate are found; any other index does nothing.
		/// </summary>
		public void OpenGate(int index)
		{
			BuildingModel gateModel;
			if (this.gateModels.TryGetValue(index, out gateModel))
			{
				gateModel.Open();
			} 
		}

		public void CloseGate(int index)
		{
			BuildingModel gateModel;
			if (this.gateModels.TryGetValue(index, out gateModel))
			{
				gateModel.Close();
			} 
		}

        /// <summary>
        /// Super boss events act only on superBossModels, not on huge bosses created in enemy or
        /// fixed slots.
        /// </summary>
        public void IdleSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.Idle();
            }
        }

        public void RunSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.Run();
			}
        }
            
        public void StandSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.Stand();
            }
        }

        public void FlySuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.Fly();
            }
        }

        public void LandingSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.Landing();
            }
        }

        public void BarkSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.Bark();
            }
        }

        public void AttackGorillaBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                // The id and the 1 are passed to HugeBossModel.SpecialAttack as they are.
                superBossModel.SpecialAttack(612003, 1);
            }
        }

        public void Attack2SuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.SpecialAttack(602002, 1);
            }
        }

        public void SpecialAttack2StartSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.SpecialAttack(602006, 1);
            }
        }

        public void RushStartBirdBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.SpecialAttack(602005, 1);
            }
        }

        public void AngrySuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                // 2 is passed straight to SetWaveColorSelector.
                superBossModel.SetWaveColorSelector(2);
            }
        }

        public void SleepSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel)) {
                // Two 3-second tweens on this object: animation speed eases from 1 to 0, bringing
                // the boss to a stop, while wave strength falls from 6 to 0.
                LeanTween.value(this.gameObject, 1f, 0f, 3f)
                    .setEase(LeanTweenType.easeOutSine)
                    .setOnUpdate((float val) => {
                        superBossModel.ChangeAnimationSpeed(val);
                    });

                LeanTween.value(this.gameObject, 6f, 0f, 3f)
                    .setEase(LeanTweenType.easeInSine)
                    .setOnUpdate((float val) => {
                        superBossModel.SetWaveStrength(val);
                    });
            }
        }

        public void DeadSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                // Dead starts at once, while wave strength fades from 6 to 0 over 3.7 seconds on
                // an exponential ease-in, so most of the drop comes near the end.
                LeanTween.value(this.gameObject, 6f, 0f, 3.7f)
                    .setEase(LeanTweenType.easeInExpo)
                    .setOnUpdate((float val) => {
                        superBossModel.SetWaveStrength(val);
                    });

                superBossModel.Dead();
            }
        }

        public void ReviveSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel)) 
            {
                // Reverse of the death fade: wave strength rises from 0 to 6 over 1.8 seconds,
                // with no change to the animation state.
                LeanTween.value(this.gameObject, 0f, 6f, 1.8f)
                    .setEase(LeanTweenType.easeInExpo)
                    .setOnUpdate((float val) => {
                        superBossModel.SetWaveStrength(val);
                    });
            }
        }

        public void PauseSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.PauseAnimation();
            }
        }

        public void ResumeSuperBoss(int index)
        {
            HugeBossModel superBossModel;
            if (this.superBossModels.TryGetValue(index, out superBossModel))
            {
                superBossModel.ResumeAnimation();
            }
        }

        /// <summary>
        /// Tints only indexes below the super boss slot count that have a created model. Each one
        /// fades from 0.2 grey to white over the given number of seconds.
        /// </summary>
        public void MultiplyColorAllChangeSuperBoss(float second)
        {
            if (this.superBossList != null)
            {
                for (int i = 0; i < this.superBossList.Count; i++) 
                {
                    // Declared inside the loop so each tween's closure captures its own boss.
                    HugeBossModel superBossModel;
                    if (this.superBossModels.TryGetValue(i, out superBossModel))
                    {
                        LeanTween.value(this.gameObject, new Color(0.2f, 0.2f, 0.2f, 1.0f), Color.white, second)
                            .setEase(LeanTweenType.easeInOutSine)
                            .setOnUpdate((Color val) => {
                                superBossModel.SetMulitply(val);
                            });
                    }
                }
            }
        }

        /// <summary>
        /// command has the form bossIndex,argument. For example, " 1,3 " is trimmed and split into
        /// 1 and 3, and boss 1 gets PerformanceAction(3). A wrong part count, a number that does
        /// not parse or an unknown boss does nothing.
        /// </summary>
        public void PerformanceActionSuperBoss(string command)
        {
            if(String.IsNullOrEmpty(command) == true) {
                return;
            }

            command = command.Trim();
            string[] commands = command.Split(',');
            if(commands.Length != 2) {
                return;
            }

            int bossIndex;
            // int.TryParse accepts spaces around the number, so "1, 3" also works.
            if(int.TryParse(commands[0], out bossIndex) == false) {
                return;
            }

            HugeBossModel superBossModel;
            if(this.superBossModels.TryGetValue(bossIndex, out superBossModel) == false) {
                return;
            }

            int argument;
            if(int.TryParse(commands[1], out argument) == false) {
                return;
            }

            superBossModel.PerformanceAction(argument);
        }

        /// <summary>
        /// Same index,motionId format as PerformanceActionSuperBoss, applied to the special models.
        /// </summary>
        public void SpecialMotion(string command)
        {
            if(String.IsNullOrEmpty(command) == true) {
                return;
            }
            
            command = command.Trim();
            string[] commands = command.Split(',');
            if(commands.Length != 2) {
                return;
            }

            int index;
            if(int.TryParse(commands[0], out index) == false) {
                return;
            }

            PerformanceCharacterModel specialModel;
            if(this.specialModels.TryGetValue(index, out specialModel) == false) {
                return;
            }

            int motionId;
            if(int.TryParse(commands[1], out motionId) == false) {
                return;
            }

            specialModel.PlayPerformanceMotion(motionId);
        }

        public void ShowEffect( int index )
        {
			// Deactivating and then activating restarts the effect even when it is already
			// visible. Indexes past the slot list do nothing.
			if ( this.effectList.Count > index ) {
				this.effectList[index].SetActive ( false );
				this.effectList[index].SetActive ( true );
			}
        }

        public void HideEffect( int index )
        {
			if ( this.effectList.Count > index ) {
				this.effectList[index].SetActive ( false );
			}
        }

		/// <summary>
		/// エフェクトを消去する、進行を全部止める
		/// 実際の時のエフェクトを考えて、復帰可能なエフェクトの状態が止まる以外はすべてPauseで動作するようにする
		/// </summary>
		/// <param name="index">Index.</param>
		public void StopEffect( int index )
		{
			ParticleSystem[] particles;
			if (this.effectParticles.TryGetValue (index, out particles) && particles != null) {
				for (int i = particles.Length - 1; i >= 0; i--) {
					particles [i].Stop ();
				}
			}
		}

		/// <summary>
		/// エフェクトを一時停止する
		/// </summary>
		/// <param name="index">Index.</param>
		public void PauseEffect( int index )
		{
			Animator[] animators;
			if (this.effectAnimators.TryGetValue (index, out animators) && animators != null) {
				for (int i = animators.Length - 1; i >= 0; i--) {
					// Speed 0 freezes the animators. ResumeEffect sets the speed back to 1, not to
					// any earlier value.
					animators [i].speed = 0;
				}
			}

			ParticleSystem[] particles;
			if (this.effectParticles.TryGetValue (index, out particles) && particles != null) {
				for (int i = particles.Length - 1; i >= 0; i--) {
					// The true argument includes child particle systems.
					particles [i].Pause (true);
				}
			}
		}

		/// <summary>
		/// Pauseしたエフェクトを再開する
		/// </summary>
		/// <param name="index">Index.</param>
		public void ResumeEffect( int index )
		{
			Animator[] animators;
			if (this.effectAnimators.TryGetValue (index, out animators) && animators != null) {
				for (int i = animators.Length - 1; i >= 0; i--) {
					animators [i].speed = 1;
				}
			}

			ParticleSystem[] particles;
			if (this.effectParticles.TryGetValue (index, out particles) && particles != null) {
				for (int i = particles.Length - 1; i >= 0; i--) {
					particles [i].Play (true);
				}
			}
		}

        /// <summary>
        /// Called once from the first SwitchCamera. It sets the near and far clip planes to 1 and
        /// 1280 and turns on camera pinning in LateUpdate.
        /// </summary>
        private void StartPerformance()
        {
            Camera.main.nearClipPlane = 1f;
            Camera.main.farClipPlane = 1280f;
            this.performing = true;
        }

        /// <summary>
        /// Both depth-of-field setters need the FxPro added by SetCameraEffect; without it they do
        /// nothing.
        /// </summary>
        public void SetDOFFocalLength(float length)
        {
            if(Camera.main != null && Camera.main.GetComponent<FxPro>() != null) {
                Camera.main.GetComponent<FxPro>().DOFParams.FocalLengthMultiplier = length;
            }
        }

        public void SetDOFForcusCamera(int index)
        {
            if(Camera.main != null && Camera.main.GetComponent<FxPro>() != null) {
                // The focus target is the camera cut object at index, and an invalid index leaves
                // the target unchanged.
                if(this.cameraCutList.Count > index && this.cameraCutList [index] != null) {
                    Camera.main.GetComponent<FxPro>().DOFParams.Target = this.cameraCutList [index].transform;
                }
            }
        }

        public void SetCameraEffect()
        {
            // Low-spec or small-memory devices skip post effects entirely, which also turns the
            // depth-of-field setters into no-ops.
            if(ClientCapability.IsLowSpecDevice() == true || ClientCapability.IsMemorySizeSmall() == true) {
                return;
            }

            if(Camera.main.gameObject.GetComponent<FxPro>() == null) {
                Camera.main.gameObject.AddComponent<FxPro>();
            }

            FxPro fxPro = Camera.main.gameObject.GetComponent<FxPro>();
            fxPro.BloomEnabled = true;
            // Fresh parameter objects replace any earlier settings on an FxPro that already
            // exists.
            fxPro.BloomParams = new FxProNS.BloomHelperParams();
            fxPro.BloomParams.BloomThreshold = 0.46f;
            fxPro.BloomParams.BloomIntensity = 1.2f;
            fxPro.BloomParams.BloomSoftness = 0.4f;

            fxPro.FilmGrainIntensity = 0;
            fxPro.VignettingIntensity = 1f;
            fxPro.LensDirtIntensity = 0;

            fxPro.ChromaticAberrationOffset = 0;
            fxPro.LensCurvatureEnabled = false;

            fxPro.DOFEnabled = true;
            fxPro.DOFParams = new FxProNS.DOFHelperParams();
            fxPro.DOFParams.AutoFocus = false;
            fxPro.DOFParams.FocalLengthMultiplier = 0.5f;
            fxPro.DOFParams.DepthCompression = 4f;
            fxPro.DOFParams.DOFBlurSize = 0.75f;

            fxPro.ColorEffectsEnabled = false;

            fxPro.Init(true);
        }

        public void EndPerformance(int endsWithConversation = 0)
        {
            // Passing 1 skips everything, leaving sounds, callback and camera to the storyboard
            // path. Any other value ends normally.
            if(endsWithConversation == 1) {
                //会話があるパターンではEndイベントは実行しない
                return;
            }

            for (int i = this.playingSoundId.Count - 1; i >= 0; --i)
            {
                NoranecoSoundEngine.GetInstance().Stop(playingSoundId[i]);
            }
            playingSoundId.Clear();

            // With a callback, the caller owns teardown. Without dialogue, performing is cleared
            // so LateUpdate stops pinning the camera. With dialogue it stays set, so the
            // storyboard's finish callback can still call DestroyPerformance.
            if (this.endOfPerformanceFunc != null)
            {
                this.endOfPerformanceFunc();
                if(!hasDialogue) {
                    performing = false;
                }
            }
            else
            {
                this.DestroyPerformance();
            }
        }

        public void PlaySound(int id)
        {
            // The sound name is the prefix plus the id; for example, prefix se_a_ and id 4 play
            // se_a_4. The returned id is tracked so teardown can stop it.
            playingSoundId.Add(NoranecoSoundEngine.GetInstance().Play(this.soundNamePrefix + id.ToString(), false));
        }

        public void StaticPerformanceObjectPlayMotion(string command)
        {
            // command has the form index,trigger and fires that trigger on the first Animator
            // under static object index. For example, "0,open" sets trigger open on slot 0.
            if (string.IsNullOrEmpty(command) || this.staticObjectList == null)
            {
                return;
            }

            command = command.Trim();
            string[] commands = command.Split(',');
            if (commands.Length != 2)
            {
                return;
            }

            int index;
            if (!int.TryParse(commands [0], out index) ||
				this.staticObjectList.Count <= index ||
				staticObjectList[index] == null ||
                string.IsNullOrEmpty(commands[1]) ) {
                return;
            }

			Animator anim = staticObjectList [index].GetComponentInChildren<Animator> ();
            if( anim == null)
			{
                return;
            }

			// With fireEvents off, this Animator's clips raise no animation events.
			anim.fireEvents = false;
            anim.SetTrigger(commands [1]);
        }

        private void InitExtensionEvents()
        {
            // The index order is the contract for PlayExtensionEvent: 0 is
            // OpenStoryboardForOpening, 1 OpenStoryboardForEp2, 2 OpenStoryboardForEp2WinBoss1 and
            // 3 ContinueStoryboard.
            this.extensionEvents = new Action[]{
                OpenStoryboardForOpening,
                OpenStoryboardForEp2,
                OpenStoryboardForEp2WinBoss1,
                ContinueStoryboard,
            };
        }

        public void PlayOpeningBGM()
        {
            // Played with true as the second argument and not tracked in playingSoundId, so
            // neither EndPerformance nor DestroyPerformance stops it.
            NoranecoSoundEngine.GetInstance().Play("bgm_battle_normal", true);
        }

        public void PlayExtensionEvent(int index)
        {
            // Indexes past the table and null entries do nothing.
            if (extensionEvents == null || extensionEvents.Length <= index || extensionEvents[index] == null)
            {
                return;
            }

            extensionEvents[index]();
        }

        private void OpenStoryboardForOpening()
        {
            // Stops the performance Animator so the cutscene waits, then shows the storyboard
            // found in the scene at UIContainer/storyboard.
            this.controller = GetComponent<Animator>();
             this.controller.Stop();
            GameObject storyboard = GameObject.Find("UIContainer/storyboard");
            storyboardCanvasGroup = storyboard.GetComponent<CanvasGroup>();
            storyboardController = storyboard.GetComponent<StoryboardController>();
            storyboardController.LoadFrame(false);
            storyboardController.Show();
        }

        private void OpenStoryboardForEp2()
        {
            //ストーリー演出で使われるためkpi1だけ
            Singleton<TutorialManager>.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_BATTLE2_START_DEMO);

            // Stops the performance while dialogue plays; the resume callback below brings it
            // back.
            this.controller = GetComponent<Animator>();
			this.controller.Stop();
            storyboardController = Jalsato.Service.Common.UIManager.instance.AddView("Storyboard", null) as StoryboardController;
            storyboardCanvasGroup = storyboardController.GetComponent<CanvasGroup>();
            // On resume, the storyboard stops catching input and fades out over 0.1 seconds. After
            // the fade, the Animator is disabled and re-enabled to take the performance up again.
            storyboardController.resumePerformerCallback = () => {
                storyboardCanvasGroup.blocksRaycasts = false;
                storyboardController.FadeSelf(0f, 0.1f, () => {
                    controller.enabled = false;
                    controller.enabled = true;
                });
            };
            storyboardController.LoadFrame(false);
            storyboardController.Show();
        }

        private void OpenStoryboardForEp2WinBoss1()
        {
            this.controller = GetComponent<Animator>();
            this.controller.Stop();
            storyboardController = Jalsato.Service.Common.UIManager.instance.AddView("Storyboard", null) as StoryboardController;
            storyboardCanvasGroup = storyboardController.GetComponent<CanvasGroup>();
            storyboardController.gameObject.SetActive(true);
            storyboardController.Reset();
            // When this dialogue finishes, the performance is torn down only if it is still
            // performing, and then the storyboard is hidden.
            storyboardController.Setup(storyboardController.storyCollection, StoryCommands.DialogueType.InBattleEnd, false, () =>
            {
                if (performing) this.DestroyPerformance();
                storyboardController.Hide();
            });
            storyboardController.resumePerformerCallback = () =>
            {
                storyboardCanvasGroup.blocksRaycasts = false;
                storyboardController.FadeSelf(0f, 0.1f, () =>
                {
                    controller.enabled = false;
                    controller.enabled = true;
                });
            };
            storyboardController.LoadFrame(false);
            storyboardController.Show();
        }

        IEnumerator ShowContinueStoryboard()
        {
            // Delays Show until the end of the current frame, after ContinueStoryboard's text
            // reset and LoadFrame have run.
            yield return new WaitForEndOfFrame();
            storyboardController.Show();
        }

        /// <summary>
        /// Depends on storyboardController and controller having been set by an earlier open event.
        /// It pauses the performance again, clears the text and shows the next frame.
        /// </summary>
        private void ContinueStoryboard()
        {
            this.controller.Stop();
            storyboardController.textField.Initialize();
            storyboardController.LoadFrame(false);
            StartCoroutine(ShowContinueStoryboard());
        }
    }
}
