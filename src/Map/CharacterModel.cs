/*
 * Extends HumanModel for map characters: builds and loads the prefab, parameter asset and bundle
 * paths, tells models apart by name prefix, picks an animator controller from the right-hand
 * weapon and the sex read at Awake, and attaches weapons to the hand points, forwarding look
 * changes to them. Afterimages are pooled clones, at most three, made by CreateAfterimages. Each
 * Play method takes the pool head, configures it, rotates it to the tail and lists it for freeze,
 * sync or delay. UpdateAfterimage then builds one pose info per frame and passes it to the three
 * update passes, which drop finished clones.
 */
namespace Jalsato.Service.Noraneco.Map
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    /// <summary>
    /// Character のモデルクラス.
    /// </summary>
    public class CharacterModel : HumanModel
    {
        /// <summary>
        /// キャラクタアセットパラメータ名のプレフィックス.
        /// </summary>
        public const string PARAMETER_PREFIX = "_param";

        /// <summary>
        /// アセットバンドルパスのプレフィックス.
        /// </summary>
        public const string PREFIX_ASSET_BUNDLE_PATH = "characters/";

        /// <summary>
        /// ダウンロードしない場合のプレハブパス.
        /// </summary>
        public const string PREFAB_DIR_PATH = "Assets/AssetBundle/Characters/";

        /// <summary>
        /// 装備する武器モデルの格納クラス.
        /// </summary>
        public class WeaponModels
        {
            /// <summary>
            /// 左手武器.
            /// </summary>
            public WeaponModel left;

            /// <summary>
            /// 右手武器.
            /// </summary>
            public WeaponModel right;
        }

        /// <summary>
        /// Set once in Awake from the GameObject name via IsFemale; ChangeMotionController compares
        /// it with the current controller name to choose the male or female motion set.
        /// </summary>
        private bool isFemale;

        /// <summary>
        /// 使用中の武器群.
        /// </summary>
        protected CharacterModel.WeaponModels useWeapons =
            new CharacterModel.WeaponModels();

        /// <summary>
        /// 生成可能な残像の上限数.
        /// </summary>
        private const int AFTER_IMAGE_POOL_MAX_NUMBER = 3;

        /// <summary>
        /// 残像.
        /// </summary>
        private LinkedList<CharacterAfterimageModel> afterimagePool;

        /// <summary>
        /// 残像プールの上限数.
        /// </summary>
        private int createAfterimageNumber;

        /// <summary>
        /// 残像を生成を試みたかどうかのフラグ.
        /// </summary>
        private bool triedCreateAfterimage;

        /// <summary>
        /// フリーズ残像.
        /// </summary>
        private List<CharacterAfterimageModel> freezeAfterimages =
            new List<CharacterAfterimageModel>();

        /// <summary>
        /// 同期残像.
        /// </summary>
        private List<CharacterAfterimageModel> syncAfterimages =
            new List<CharacterAfterimageModel>();

        /// <summary>
        /// 遅延残像.
        /// </summary>
        private List<CharacterAfterimageModel> delayAfterimages =
            new List<CharacterAfterimageModel>();

        /// <summary>
        /// 遅延残像の遅延フレーム数保持インスタンス.
        /// </summary>
        private List<Queue<CharacterAfterimageModel.Info>> delayAfterimageInfos =
            new List<Queue<CharacterAfterimageModel.Info>>();

        /// <summary>
        /// プレハブ取得.
        /// </summary>
        /// <returns>型.</returns>
        /// <param name="modelName">型.</param>
        public static string GetPrefabPath(string modelName)
        {
            // Builds the editor-side prefab path; for a model named X the result is
            // Assets/AssetBundle/Characters/X.prefab.
            return
                CharacterModel.PREFAB_DIR_PATH
                + modelName
                + ".prefab";
        }

        /// <summary>
        /// キャラクタパラメータ取得.
        /// </summary>
        /// <returns>パラメータアセットのパス.</returns>
        /// <param name="modelName">型.</param>
        public static string GetParamPath(string modelName)
        {
            // Adds the _param suffix before the extension, so X gives
            // Assets/AssetBundle/Characters/X_param.asset, the parameter asset kept beside the
            // prefab.
            return
                CharacterModel.PREFAB_DIR_PATH
                + modelName
                + CharacterModel.PARAMETER_PREFIX
                + ".asset";
        }

        /// <summary>
        /// アセットバンドルパス.
        /// </summary>
        /// <returns>型.</returns>
        /// <param name="modelName">型.</param>
        public static string GetAssetBundlePath(string modelName)
        {
            // The prefab and its parameter asset share one bundle; X gives characters/X.unity3d,
            // and the asset names read from it are X and X_param.
            return
                CharacterModel.PREFIX_ASSET_BUNDLE_PATH
                + modelName
                + ".unity3d";
        }

        /// <summary>
        /// キャラクタアセットの読み込み.
        /// </summary>
        /// <param name="modelName">キャラクタモデル名.</param>
        /// <param name="asset">格納するキャラクタアセット.</param>
        /// <param name="param">格納するキャラクタパラメータ.intオブジェクト.</param>
        public static void LoadCharacterAsset(
            string modelName,
            out GameObject asset,
            ref CharacterModelParameter param)
        {
            // The prefab is read under the model name from the model's bundle path; this method is
            // synchronous, unlike LoadAsyncCharacterAsset, which goes through GetAsset with
            // callbacks.
            asset = AssetLoader.GetLoadedAsset<GameObject>(
                CharacterModel.GetAssetBundlePath(modelName),
                modelName);

            // A parameter the caller already holds is kept as is; only a null ref is filled from
            // the bundle, which is why param is ref rather than out.
            if (param == null)
            {
                param = AssetLoader.GetLoadedAsset<CharacterModelParameter>(
                    CharacterModel.GetAssetBundlePath(modelName),
                    modelName + CharacterModel.PARAMETER_PREFIX);

            }
        }

        /// <summary>
        /// 非同期でキャラクタアセットの読み込みを行う.
        /// </summary>
        /// <param name="modelName">キャラクタモデル名.</param>
        /// <param name="loadedModelFunc">アセット読み込み完了後に実行する関数.</param>
        /// <param name="loadedParamFunc">パラメータ読み込み完了後に実行する関数.</param>
        public static void LoadAsyncCharacterAsset(
            string modelName,
            Action<UnityEngine.Object> loadedModelFunc,
            Action<UnityEngine.Object> loadedParamFunc)
        {
            // The model and parameter requests are issued one after the other without waiting, and
            // nothing here orders their callbacks, so the model callback is not known to run
            // first.
            AssetLoader.GetAsset(
                CharacterModel.GetAssetBundlePath(modelName),
                modelName,
                (asset) => { loadedModelFunc(asset); } );

            // The parameter asset is requested under the model name plus the _param suffix from
            // the same bundle path.
            AssetLoader.GetAsset(
                CharacterModel.GetAssetBundlePath(modelName),
                modelName + CharacterModel.PARAMETER_PREFIX,
                (asset) => { loadedParamFunc(asset); } );
        }

        /// <summary>
        /// 引数の名前のキャラクタの性別を判定する.
        /// </summary>
        /// <returns>性別.</returns>
        /// <param name="modelName">キャラクタ名.</param>
        public static bool IsFemale(string modelName)
        {
            // Prefix test on the raw name: a name starting cha_2 or cha_4 is female, anything
            // else, such as cha_1 or cha_3, is not. A null name throws, as StartsWith is called on
            // it.
            return
                modelName.StartsWith("cha_2") ||
                modelName.StartsWith("cha_4");
        }

        /// <summary>
        /// 引数の名前のキャラクタが将軍モデルかどうかを判定する.
        /// </summary>
        /// <returns><c>true</c>, if general boss was ised, <c>false</c> otherwise.</returns>
        /// <param name="modelName">キャラクタ名.</param>
        public static bool IsGeneralBoss(string modelName)
        {
            // Overlaps IsFemale on cha_4: a name starting cha_4 is both a general boss and female,
            // while a cha_3 name is a boss that is not female.
            return
                modelName.StartsWith("cha_3") ||
                modelName.StartsWith("cha_4");
        }

        /// <summary>
        /// 家のガチャで使用する女性キャラクターか判定する.
        /// </summary>
        /// <returns><c>true</c>, if used gacha female character, <c>false</c> otherwise.</returns>
        /// <param name="modelName">引数のモデル名.</param>
        public static bool IsGachaCharacter(string modelName)
        {
            // A cha_2 name is therefore also female by IsFemale, while neither prefix here
            // overlaps the cha_3 and cha_4 prefixes of IsGeneralBoss.
            return
                modelName.StartsWith("cha_1") ||
                modelName.StartsWith("cha_2");
        }

        /// <summary>
        /// Awake this instance.
        /// </summary>
        private void Awake()
        {
            // Reads the GameObject name at Awake, so the object has to carry the model-name prefix
            // by then; renaming it later does not update the flag.
            this.isFemale = CharacterModel.IsFemale(this.gameObject.name);
        }

        /// <summary>
        /// Changes the controller of the motion.
        /// </summary>
        /// <param name="weaponName">モーションを切り替える武器名.</param>
        public void ChangeMotionController(string weaponName)
        {
            // 武器の読み込みが遅い場合, 常にコントローラがないことになる.
            if (this.modelAnimator != null)
            {
                // The requested weapon's category is cast to int so it can be compared with the
                // current controller's category, which is derived the same way below.
                int weaponCategory = (int) WeaponModel.GetCategoryByAssetName(weaponName);

                RuntimeAnimatorController currentController =
                    this.modelAnimator.runtimeAnimatorController;

                // Stays -1 when the animator has no controller yet; otherwise the controller's own
                // name is passed through the same asset-name lookup used for weapon names.
                int currentControllerWeaponCategory = -1;

                if (currentController != null)
                {
                    currentControllerWeaponCategory =
                        (int) WeaponModel.GetCategoryByAssetName(currentController.name);
                }

                // A controller name ending in 2 is read as the female variant; with no controller
                // this is false. Example: isFemale true and a current name ending in 1 gives a
                // mismatch and forces a swap even within the same weapon category.
                bool checkSex = currentController != null && currentController.name.EndsWith("2");

                // 現在装備しているコントローラの武器名と異なる場合、換装する
                if (currentControllerWeaponCategory != weaponCategory ||
                    checkSex != this.isFemale)
                {
                    // A null result leaves the current controller in place, so a missing
                    // controller never clears the animator.
                    RuntimeAnimatorController motionController =
                        WeaponModel.GetMotionController(weaponName, this.isFemale);

                    if (motionController != null)
                    {
                        this.modelAnimator.runtimeAnimatorController = motionController;
                    }
                }
            }
        }

        /// <summary>
        /// スキル再生開始時に残像表示の有無をチェックをして残像を作成する.
        /// </summary>
        /// <param name="effectId">スキルに紐つくエフェクトID.</param>
        protected override void CreateAfterimageBySkill(int effectId)
        {
            // すでに読み込み済みの場合.
            if (this.triedCreateAfterimage)
            {
                // triedCreateAfterimage makes the lookup below run at most once until
                // ClearAfterImage resets the flag.
                return;
            }

            // Set before any lookup, so a missing table, unknown effect id or empty list also
            // counts as tried and is not rechecked on the next skill.
            this.triedCreateAfterimage = true;

            // LoadAsset処理が追加されていないようならreturn
            if (AssetInfoMaster.SharedInstance().skillEffects == null)
            {
                return;
            }

            List<AssetInfo.Effect> effects;

            // The effect table is keyed by the effect id as a string, e.g. effect 120 is looked up
            // under the key "120".
            if (!AssetInfoMaster.SharedInstance()
                .skillEffects.TryGetValue(effectId.ToString(), out effects))
            {
                return;
            }

            if (effects.Count <= 0)
            {
                return;
            }

            // Only the first effect entry's AfterimageNumber is used; CreateAfterimages caps it at
            // the pool maximum.
            this.CreateAfterimages(effects[0].AfterimageNumber);
        }

        /// <summary>
        /// 指定した残像を作成する.
        /// </summary>
        /// <param name="num">作成数.</param>
        public override void CreateAfterimages(int num)
        {
            // Clamped to AFTER_IMAGE_POOL_MAX_NUMBER: a request for 5 becomes 3, while 2 stays 2;
            // zero or a negative count leaves the new pool empty.
            this.createAfterimageNumber = (num > CharacterModel.AFTER_IMAGE_POOL_MAX_NUMBER) ?
                CharacterModel.AFTER_IMAGE_POOL_MAX_NUMBER : num;
            // Existing clones are destroyed and every action list emptied first, so a repeated
            // call replaces the pool instead of adding to it.
            this.ClearAfterImage();
            this.afterimagePool = new LinkedList<CharacterAfterimageModel>();

            // The right-hand weapon's name is given to each clone; with nothing in the right hand
            // it stays null.
            string weaponName = null;
            if (this.useWeapons.right != null)
            {
                weaponName = this.useWeapons.right.name;
            }

            for (int i = 0; i < this.createAfterimageNumber; i++)
            {
                // Each clone is given this object's grandparent GameObject and a name made of this
                // object's name, z and the index, so an object named A yields Az0, Az1 and Az2.
                // The transform needs two ancestors, otherwise parent.parent throws.
                CharacterAfterimageModel afterimage =
                    CharacterAfterimageModel.Create(
                        this.gameObject.name,
                        weaponName,
                        this.transform.parent.parent.gameObject,
                        this.gameObject.name + "z" + i.ToString());

                if (afterimage == null)
                {
                    // A failed Create stops the loop, so the pool can end up shorter than
                    // createAfterimageNumber.
                    break;
                }

                this.afterimagePool.AddLast(afterimage);
            }
        }

        /// <summary>
        /// 残像の遅延モーションを再生する.
        /// </summary>
        /// <param name="number">再生する残像の数.</param>
        /// <param name="delayFrame">同期までの遅延frame数.</param>
        /// <param name="actDuration">残像の再生時間.</param>
        protected override void PlayAfterImageDelayAction(
            int number, int delayFrame, float actDuration)
        {
            // Nothing happens until CreateAfterimages has filled the pool.
            if (this.afterimagePool == null ||
                this.delayAfterimages == null ||
                this.afterimagePool.Count == 0)
            {
                return;
            }

            // Each call restarts the delay group: earlier delay clones are dropped from the list
            // before new ones are picked.
            this.delayAfterimages.Clear();

            if (number > this.createAfterimageNumber)
            {
                Debug.LogError(
                    "Overflow afterimage number!! Max : " +
                    this.createAfterimageNumber + " Call : " + number);

                // Clamped to the requested pool size; e.g. with 3 requested, a call for 4 logs an
                // error and plays 3.
                number = this.createAfterimageNumber;
            }

            // 並び順は接近して新しい残像から順に.
            this.delayAfterimageInfos = new List<Queue<CharacterAfterimageModel.Info>>();

            // 遅延残像アクションに入る時の親の座標位置情報を保持する
            CharacterAfterimageModel.Info backwardInfo =
                new CharacterAfterimageModel.Info(this.transform, null);

            // Takes the pool head on each pass and moves it to the tail, so consecutive indexes
            // get successive pool entries and index i becomes link i of the delay chain walked by
            // UpdateDelayAfterimage.
            for (int i = 0; i < number; i++)
            {
                CharacterAfterimageModel afterimage = this.afterimagePool.First.Value;

                if (afterimage != null)
                {
                    afterimage.SettingForDelayAction(actDuration, i);
                    this.delayAfterimages.Add(afterimage);
                }
                
                this.afterimagePool.RemoveFirst();
                this.afterimagePool.AddLast(afterimage);

                Queue<CharacterAfterimageModel.Info> delayInfo =
                    new Queue<CharacterAfterimageModel.Info>();

                // Prefills each queue with delayFrame copies of the pose at the start of the
                // action; UpdateDelayAfterimage enqueues one and dequeues one per frame, so each
                // queue stays delayFrame long. With delayFrame 2 and number 3 the clones trail by
                // 2, 4 and 6 frames and hold the starting pose until then; with 0 there is no lag.
                for (int j = 0; j < delayFrame; j++)
                {
                    delayInfo.Enqueue(new CharacterAfterimageModel.Info(backwardInfo, null));
                }

                // Queues are read by index together with delayAfterimages in
                // UpdateDelayAfterimage.
                this.delayAfterimageInfos.Add(delayInfo);
            }
        }

        /// <summary>
        /// 残像のフリーズアクションを再生する.
        /// </summary>
        /// <param name="actDuration">再生する時間.</param>
        protected override void PlayAfterImageFreezeAction(
            float actDuration)
        {
            if (this.afterimagePool == null ||
                this.freezeAfterimages == null ||
                this.afterimagePool.Count == 0)
            {
                return;
            }

            // Uses the current pool head, then rotates it to the tail so the next Play call takes
            // a different clone whenever the pool holds more than one.
            CharacterAfterimageModel afterimage = this.afterimagePool.First.Value;

            if (afterimage != null)
            {
                afterimage.SettingForFreezeAction(actDuration);

                // Contains prevents listing the same clone twice once the pool wraps around, e.g.
                // a fourth freeze call with three clones reuses the first.
                if (!this.freezeAfterimages.Contains(afterimage))
                {
                    this.freezeAfterimages.Add(afterimage);
                }
            }

            this.afterimagePool.RemoveFirst();
            this.afterimagePool.AddLast(afterimage);
        }

        /// <summary>
        /// 残像の同期アクションを再生する.
        /// </summary>
        /// <param name="forward">前方ベクトル.</param>
        /// <param name="left">左方ベクトル.</param>
        /// <param name="up">上方ベクトル.</param>
        /// <param name="angle">回転角度.</param>
        /// <param name="actDuration">同期する時間.</param>
        protected override void PlayAfterImageSyncAction(
            float forward, float left, float up, float angle, float actDuration)
        {
            if (this.afterimagePool == null ||
                this.syncAfterimages == null ||
                this.afterimagePool.Count == 0)
            {
                return;
            }

            var afterimage = this.afterimagePool.First.Value;

            if (afterimage != null)
            {
                // The clone receives this transform plus the forward, left and up offsets and
                // angle, and stays in the sync list, once, until UpdateSyncAfterimage sees it
                // finish or change type.
                afterimage.SettingForSyncAction(
                    actDuration, this.transform, forward, left, up, angle);

                if (!this.syncAfterimages.Contains(afterimage))
                {
                    this.syncAfterimages.Add(afterimage);
                }
            }

            this.afterimagePool.RemoveFirst();
            this.afterimagePool.AddLast(afterimage);
        }

        /// <summary>
        /// Pauses the afterimage animation.
        /// </summary>
        protected override void PauseAfterimageAnimation()
        {
            if (this.afterimagePool == null)
            {
                return;
            }

            // Applies to every pooled clone, whether or not it is currently in a freeze, sync or
            // delay list.
            foreach (var afterImage in this.afterimagePool)
            {
                afterImage.PauseAnimation();
            }
        }

        /// <summary>
        /// Resumes the animation.
        /// </summary>
        protected override void ResumeAfterimageAnimation()
        {
            if (this.afterimagePool == null)
            {
                return;
            }

            foreach (var afterImage in this.afterimagePool)
            {
                afterImage.ResumeAnimation();
            }
        }

        /// <summary>
        /// Changes the speed of the afterimage animation.
        /// </summary>
        /// <param name="animationSpeed">アニメーション再生速度.</param>
        protected override void ChangeAfterimageAnimationSpeed(float animationSpeed)
        {
            if (this.afterimagePool == null)
            {
                return;
            }

            foreach (var afterImage in this.afterimagePool)
            {
                afterImage.ChangeAnimationSpeed(animationSpeed);
            }
        }

        /// <summary>
        /// Changes the speed of the afterimage animation ratio.
        /// </summary>
        /// <param name="ratio">アニメーション再生比率.</param>
        protected override void ChangeAfterimageAnimationSpeedRatio(float ratio)
        {
            if (this.afterimagePool == null)
            {
                return;
            }

            foreach (var afterImage in this.afterimagePool)
            {
                // The ratio variant goes through ChangeMotionSpeed and ResetMotionSpeed undoes it,
                // while ChangeAfterimageAnimationSpeed uses ChangeAnimationSpeed; all three cover
                // the whole pool.
                afterImage.ChangeMotionSpeed(ratio);
            }
        }

        /// <summary>
        /// Resets the speed of the afterimage animation ratio.
        /// </summary>
        protected override void ResetAfterimageAnimationSpeedRatio()
        {
            if (this.afterimagePool == null)
            {
                return;
            }

            foreach (var afterImage in this.afterimagePool)
            {
                afterImage.ResetMotionSpeed();
            }
        }

        /// <summary>
        /// 残像の処理を更新する.
        /// </summary>
        protected override void UpdateAfterimage()
        {
            // Skips the frame when the global effect blocks animation frame updates, when there is
            // no pool or animator, or when all three action lists are empty.
            if (OverallEffect.SharedInstance().CannotUpdateAnimationFrame() ||
                this.afterimagePool == null ||
                this.modelAnimator == null ||
                (this.freezeAfterimages.Count <= 0 &&
                    this.syncAfterimages.Count <= 0 &&
                    this.delayAfterimages.Count <= 0))
            {
                return;
            }

            // 残像発生アクション時点の親オブジェクトの位置と
            // アクションキーを保持した残像プールの先頭キャラクタへの橋渡しに利用する.
            CharacterAfterimageModel.AnimationParameter param =
                new CharacterAfterimageModel.AnimationParameter();

            // The trigger last played on this character is passed on so clones receive the same
            // action key.
            param.triggerName = this.prevPlayedTrigger;

            // Predicts the normalized time one frame ahead on layer 0: a 2 s state at
            // normalizedTime 0.5 with targetFrameRate 30 gives time 1.0, plus 1/30 is about 1.033,
            // divided by 2 is about 0.517.
            float length = this.modelAnimator.GetCurrentAnimatorStateInfo(0).length;
            float time = length * this.modelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;

            float deltaTime = 1.0f / Application.targetFrameRate;
            // Mathf.Min holds the prediction at the end of the state, so a state at or past its
            // last frame yields 1 rather than beyond it.
            float currentTime = Mathf.Min(time + deltaTime, length);

            float normalizedTime = currentTime / length;
            param.normalizedTime = normalizedTime;

            param.skillMotionId = this.GetSkillMotionId();
            param.spMotionId = this.GetSpMotionId();

            // One Info from the current transform and parameters is shared by the three passes;
            // the delay pass feeds it through its queues instead of applying it directly.
            CharacterAfterimageModel.Info enqueueInfo =
                new CharacterAfterimageModel.Info(this.transform, param);

            this.UpdateFreezeAfterimage(enqueueInfo);
            this.UpdateSyncAfterimage(enqueueInfo);
            this.UpdateDelayAfterimage(enqueueInfo);
        }

        /// <summary>
        /// 残像を消去する.
        /// </summary>
        protected override void ClearAfterImage()
        {
            // Reset first, even with no pool, so the next CreateAfterimageBySkill looks up the
            // effect again.
            this.triedCreateAfterimage = false;

            if (this.afterimagePool == null)
            {
                return;
            }

            foreach (var afterImage in this.afterimagePool)
            {
                if (afterImage != null)
                {
                    afterImage.Destroy();
                }
            }

            // The pool and the three action lists are emptied together so none keeps a destroyed
            // clone; delayAfterimageInfos is left as is and rebuilt by the next delay action.
            this.afterimagePool.Clear();
            this.freezeAfterimages.Clear();
            this.syncAfterimages.Clear();
            this.delayAfterimages.Clear();
        }

        /// <summary>
        /// フリーズアクション残像の更新処理.
        /// </summary>
        /// <param name="info">残像が設定するべき座標情報.</param>
        private void UpdateFreezeAfterimage(CharacterAfterimageModel.Info info)
        {
            // Walks backwards so RemoveAt does not shift entries still to be visited; a clone that
            // finished or switched to another action type leaves the list.
            for (int i = this.freezeAfterimages.Count - 1; i >= 0; i--)
            {
                if (!this.freezeAfterimages[i].IsFreezeType() ||
                    this.freezeAfterimages[i].IsFinish)
                {
                    this.freezeAfterimages.RemoveAt(i);

                    continue;
                }

                // FreezeAction is called only while the clone reports IsAct false, so an acting
                // clone is left alone this frame.
                if (!this.freezeAfterimages[i].IsAct)
                {
                    this.freezeAfterimages[i].FreezeAction(info);
                }
            }
        }

        /// <summary>
        /// 同期アクション残像の更新処理.
        /// </summary>
        /// <param name="info">残像が設定するべき座標情報.</param>
        private void UpdateSyncAfterimage(CharacterAfterimageModel.Info info)
        {
            for (int i = this.syncAfterimages.Count - 1; i >= 0; i--)
            {
                if (!this.syncAfterimages[i].IsSyncType() ||
                    this.syncAfterimages[i].IsFinish)
                {
                    this.syncAfterimages.RemoveAt(i);

                    continue;
                }

                // Unlike the freeze pass, every live sync clone receives the current info on each
                // frame.
                this.syncAfterimages[i].SyncAction(info);
            }
        }

        /// <summary>
        /// 遅延アクション残像の更新処理.
        /// </summary>
        /// <param name="enqueueInfo">格納する残像に設定するべき座標情報.</param>
        private void UpdateDelayAfterimage(CharacterAfterimageModel.Info enqueueInfo)
        {
            if (this.delayAfterimages.Count <= 0)
            {
                return;
            }

            bool isActFlag = false;
            CharacterAfterimageModel.Info dequeueInfo;

            // Chains the queues: the current info enters queue 0, what comes out drives clone 0
            // and is pushed into queue 1, and so on, so each link adds its own delay to the one
            // before.
            for (int i = 0; i < this.delayAfterimages.Count; i++)
            {
                // 格納する.
                this.delayAfterimageInfos[i].Enqueue(enqueueInfo);

                // 取り出す.
                dequeueInfo = this.delayAfterimageInfos[i].Dequeue();

                // 取り出した情報を次の残像へ渡す.
                enqueueInfo = dequeueInfo;

                // Null slots have still run the enqueue and dequeue above, so the chain keeps
                // feeding later clones after an earlier one has finished.
                if (this.delayAfterimages[i] == null)
                {
                    continue;
                }

                if (!this.delayAfterimages[i].IsDelayType() || this.delayAfterimages[i].IsFinish)
                {
                    // The slot is nulled rather than removed so indexes stay paired with
                    // delayAfterimageInfos.
                    this.delayAfterimages[i] = null;

                    continue;
                }

                this.delayAfterimages[i].DelayAction(dequeueInfo);
                isActFlag = true;
            }

            // Once no clone acted in this pass the list is cleared, letting UpdateAfterimage
            // return early when the other lists are empty too.
            if (!isActFlag)
            {
                this.delayAfterimages.Clear();
            }
        }

        /// <summary>
        /// 武器を装備する.
        /// </summary>
        /// <param name="weaponId">装備する武器のID.</param>
        public override void EquipWeapon(int weaponId)
        {
            // Resolves the weapon id to an asset name and goes through the string overload.
            this.EquipWeapon(WeaponModel.GetWeaponAssetNameByWeaponId(weaponId));
        }

        /// <summary>
        /// 武器を装備する.
        /// </summary>
        /// <param name="weaponName">装備する武器のアセット名.</param>
        public override void EquipWeapon(string weaponName)
        {
            WeaponModel rightWeapon;
            WeaponModel leftWeapon;
            // Either out weapon may come back null; EquipWeapons skips a null hand.
            WeaponModel.CreateWeapons(weaponName, out rightWeapon, out leftWeapon);

            this.EquipWeapons(rightWeapon, leftWeapon);
        }

        /// <summary>
        /// 指定した武器モデルを装備する.
        /// </summary>
        /// <param name="weaponRight">右手に装備する武器.</param>
        /// <param name="weaponLeft">左手に装備する武器.</param>
        public void EquipWeapons(WeaponModel weaponRight, WeaponModel weaponLeft)
        {
            // 元々持っている武器を破棄
            this.ClearWeapons();

            // 保持している武器を新しい武器で上書き
            this.useWeapons = new CharacterModel.WeaponModels();

            // Parented to the hand point with position, rotation and scale reset, so the weapon
            // sits exactly on the point whatever transform the prefab carried.
            if (weaponRight != null)
            {
                weaponRight.gameObject.transform.SetParent(this.rightWeaponPoint);
                weaponRight.gameObject.transform.localPosition = Vector3.zero;
                weaponRight.gameObject.transform.localRotation = Quaternion.identity;
                weaponRight.gameObject.transform.localScale = Vector3.one;

                this.useWeapons.right = weaponRight;

                // Only the right-hand weapon chooses the animator controller; a null right weapon
                // leaves the current motion set untouched.
                this.ChangeMotionController(weaponRight.name);
            }

            if (weaponLeft != null)
            {
                weaponLeft.gameObject.transform.SetParent(this.leftWeaponPoint);
                weaponLeft.gameObject.transform.localPosition = Vector3.zero;
                weaponLeft.gameObject.transform.localRotation = Quaternion.identity;
                weaponLeft.gameObject.transform.localScale = Vector3.one;

                // The left weapon is only attached and stored, with no effect on the controller.
                this.useWeapons.left = weaponLeft;
            }
        }

        /// <summary>
        /// 装備している武器を取得する.
        /// </summary>
        /// <returns><c>true</c>, 武器を持っている <c>false</c> 武器を持っていない.</returns>
        /// <param name="rightWeapon">右手武器.</param>
        /// <param name="leftWeapon">左手武器.</param>
        public bool TryGetEquipWeapons(out WeaponModel rightWeapon, out WeaponModel leftWeapon)
        {
            rightWeapon = this.useWeapons.right;
            leftWeapon = this.useWeapons.left;

            // Success depends on the right hand alone: a left-only loadout returns false even
            // though leftWeapon is set.
            return rightWeapon != null;
        }

        /// <summary>
        /// 武器の色味を変更する(加色).
        /// </summary>
        /// <param name="color">変更先の色.</param>
        protected override void SetWeaponAddColor(Color color)
        {
            // Each hand is null-checked because either slot may be empty after ClearWeapons or a
            // one-handed EquipWeapons.
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.SetAddColor(color);
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.SetAddColor(color);
            }
        }

        /// <summary>
        /// 武器の色味を変更する(乗色).
        /// </summary>
        /// <param name="color">変更先の色.</param>
        protected override void SetWeaponMultiplyColor(Color color)
        {
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.SetMultiplyColor(color);
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.SetMultiplyColor(color);
            }
        }

        /// <summary>
        /// 武器の透明度を設定する.
        /// </summary>
        /// <param name="transparency">変更先の透明度.</param>
        protected override void SetWeaponTransparency(float transparency)
        {
            // 武装解除用の目印があるのでnullチェックが必要
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.SetTransparency(transparency);
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.SetTransparency(transparency);
            }
        }

        /// <summary>
        /// 武器のシルエットの色味を変更する.
        /// </summary>
        /// <param name="isEnemy">変更するシルエットの色史が敵の色かどうか.</param>
        protected override void SetWeaponSilhouetteColor(bool isEnemy)
        {
            Color silhouetteColor;
            if (isEnemy)
            {
                // Picks the enemy or ally silhouette color defined on HumanModel and applies the
                // same color to both hands.
                silhouetteColor = HumanModel.ENEMY_SILHOUETTE_COLOR;
            }
            else
            {
                silhouetteColor = HumanModel.ALLY_SILHOUETTE_COLOR;
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.SetSilhouetteColor(silhouetteColor);
            }

            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.SetSilhouetteColor(silhouetteColor);
            }
        }

        /// <summary>
        /// 武器のシルエットの透明度を変更する.
        /// </summary>
        /// <param name="transparency">変更するシルエットの透明度.</param>
        protected override void SetWeaponSillhouetteTransparency(float transparency)
        {
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.SetSillhouetteTransparency(transparency);
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.SetSillhouetteTransparency(transparency);
            }
        }

        /// <summary>
        /// 武器(x線マテリアル)のセットアップをする.
        /// </summary>
        protected override void ChangeWeaponFadeOutRenderState()
        {
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.ChangeFadeOutRenderState();
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.ChangeFadeOutRenderState();
            }
        }

        /// <summary>
        /// 現在装備中の武器を破棄する.
        /// </summary>
        protected override void ClearWeapons()
        {
            if (this.useWeapons.right != null)
            {
                // Each slot is nulled after Destroy so the null checks in the color and visibility
                // methods skip it.
                this.useWeapons.right.Destroy();
                this.useWeapons.right = null;
            }

            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.Destroy();
                this.useWeapons.left = null;
            }
        }

        /// <summary>
        /// 武器の色味をデフォルトに戻す.
        /// </summary>
        protected override void ResetColorWeapon()
        {
            if (this.useWeapons.left != null)
            {
                // The original render state is restored before the color reset, undoing
                // ChangeWeaponFadeOutRenderState as well as any added or multiplied color.
                this.useWeapons.left.ChangeOriginRenderState();
                this.useWeapons.left.ResetColor();
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.ChangeOriginRenderState();
                this.useWeapons.right.ResetColor();
            }
        }

        /// <summary>
        /// 武器を再表示する.
        /// </summary>
        protected override void AppearWeapon()
        {
            // Appear, like Disappear below, is forwarded only to hands that hold a weapon.
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.Appear();
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.Appear();
            }
        }

        /// <summary>
        /// 武器を非表示にする.
        /// </summary>
        protected override void DisappearWeapon()
        {
            if (this.useWeapons.left != null)
            {
                this.useWeapons.left.Disappear();
            }

            if (this.useWeapons.right != null)
            {
                this.useWeapons.right.Disappear();
            }
        }
    }
}
