/*
 * Drives the 3D presentation and HP bar of a huge boss from the map object snapshot the engine
 * passes in. Init must run first: it caches the asset id and type, builds a root GameObject under
 * MapRootObject3D, loads the model and attaches HugeBossModel, then places the root, sets up the
 * HP bar UI and caches HP. Each Update first decides from typeSpecific whether the boss is active
 * and returns early if not. When active, it forwards animation, position, UI, HP and state-effect
 * changes to the model and UI. The prev* fields make most of that work happen only when a value
 * changes. The isDown and isChangingLight flags carry state between frames so that the rim light
 * set by Down is reverted once the boss leaves its down states.
 */
using System;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using Color = UnityEngine.Color;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// ハイクラスボスの基底クラス（ゴリラ、カラス、メイド共通）
    /// 処理の詳細はMapObjectManagerの<c>OnFieldObjectSpawned()</c>を参照
    /// </summary>
    public class HugeBossBase : FieldObject
    {
        /// <summary>
        /// フィールドオブジェクトのアセットID
        /// </summary>
        private int assetId;
        /// <summary>
        /// フィールドオブジェクトタイプ
        /// </summary>
        private Asset.Type fieldObjectType;
        /// <summary>
        /// 最大HP
        /// </summary>
        private int maxHp;
        /// <summary>
        /// 以前のHP
        /// </summary>
        private int prevHp;
        /// <summary>
        /// 以前のHP %
        /// </summary>
        private int prevHpPercent;
        /// <summary>
        /// 属性
        /// </summary>
        private int element;
        /// <summary>
        /// 以前の位置
        /// </summary>
        private Vector3 prevPosition;
        /// <summary>
        /// GameObject「MapObject」　※3D
        /// </summary>
        protected GameObject origin;
        /// <summary>
        /// GameObject「Model」　※3D
        /// </summary>
        private GameObject modelObject;
        /// <summary>
        /// HugeBossModel
        /// </summary>
        protected HugeBossModel originModel;
        /// <summary>
        /// フィールドオブジェクトのUI
        /// </summary>
        private FieldObjectUI originUI;
        /// <summary>
        /// 前回のアニメーション
        /// </summary>
        public NoranecoPlugin.Animation prevAnimation { get; private set; }
        /// <summary>
        /// 前回の向き
        /// </summary>
        public Vector3 prevDirection { get; private set; }
        /// <summary>
        /// アタックモーションをしているフラグ
        /// </summary>
        private bool isAttackMotion;
        /// <summary>
        /// ダウンフラグ
        /// </summary>
        private bool isDown;
        /// <summary>
        /// ライトの設定を変更中かを表すフラグ
        /// </summary>
        private bool isChangingLight;

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Init(ref NoranecoPlugin.MapObject obj)
        {
            // Visibility is marked true before setup. A later Appear is therefore a no-op, while
            // the first Disappear (for example from typeSpecific 0) really hides the model and UI.
            isVisible = true;
            isDown = false;
            isChangingLight = false;

            // The order matters. CacheInfo sets fieldObjectType, which the UI offsets read.
            // InitAsset creates origin, modelObject and originModel, which InitTransform and
            // InitFieldObjectUI both use.
            CacheInfo(ref obj);
            InitAsset(ref obj);
            InitTransform(ref obj);
            InitFieldObjectUI(ref obj);

            InitHp(ref obj);
            InitStateEffect();
        }

        /// <summary>
        /// 情報のキャッシュ
        /// </summary>
        private void CacheInfo(ref NoranecoPlugin.MapObject obj)
        {
            assetId = obj.assetId;
            fieldObjectType = MasterAsset.GetObjectTypeById(obj.assetId);
            // The hit and buff effect scale comes from master data for this asset and is stored in
            // the base class.
            SetHitAndBuffEffectScale(MasterAsset.GetEffectScale(obj.assetId));
        }

        /// <summary>
        /// アセットの初期化
        /// </summary>
        private void InitAsset(ref NoranecoPlugin.MapObject obj)
        {
            // Origin is the root that PlaceObject moves around the map. Facing is applied to
            // modelObject beneath it, so position and rotation stay on separate transforms.
            origin = new GameObject();
            origin.transform.SetParent(MapRootObject3D.Instance.transform);

            string assetName = BaseModel.GetAssetName(obj.assetId);
            // An empty or null name means no model can be loaded. The error is logged and an empty
            // GameObject is used, so the AddComponent call below still has a target.
            if (string.IsNullOrEmpty(assetName)) {
                Debug.LogError("Not found model name. stageId" + MapEngine.SharedInstance().StageId + ". asset id = " + obj.assetId + ". map object id = " + obj.id);

                // 何も生成できなかった時用に空を生成しておく
                modelObject = new GameObject();

            } else {
                GameObject asset;
                HugeBossModel.LoadHugeBossAsset(assetName, out asset);

                // BaseModel.InitAsset instantiates the loaded asset under origin. Its result can
                // still be null, which the next check handles.
                modelObject = BaseModel.InitAsset(asset, origin.transform, string.Empty);
            }

            // After this check modelObject is never null, so originModel is always created and
            // later calls on it need no null check in the normal path.
            if (modelObject == null) {
                Debug.LogError("Not found asset. " + assetName + ". field object id = " + obj.assetId + ". map object id = " + obj.id);

                // 生成できなかった時用に空を生成しておく
                modelObject = new GameObject();
            }

            originModel = modelObject.AddComponent<HugeBossModel>();
            originModel.Init();
            originModel.SetShadow();

            // The root takes the model object's name, and GetAssetName returns this rather than
            // the master asset name.
            origin.name = originModel.name;

            // 属性の変更
            element = (int)obj.weaponElement;
            // The element is cast to int once here. It is kept for GetElement and also pushed to
            // the model.
            originModel.SetElementType(element);
        }

        /// <summary>
        /// トランスフォームの初期化
        /// </summary>
        private void InitTransform(ref NoranecoPlugin.MapObject obj)
        {
            prevPosition = obj.positionCenter;
            MapRootObject3D.Instance.PlaceObject(origin, prevPosition);
            origin.transform.localScale = Vector3.one;
            origin.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);

            if (obj.direction != Vector3.zero) {
                // Facing uses the x and y of obj.direction as world x and z and drops height. For
                // example, direction (0,1,0) turns the model to face +z. A zero vector is skipped,
                // because LookRotation cannot build a rotation from it, so the current rotation
                // stays.
                modelObject.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0f, obj.direction.y));
            }
        }

        private void InitHp(ref NoranecoPlugin.MapObject obj)
        {
            maxHp = obj.maxHp;
            prevHp = obj.hp;

            if (obj.maxHp > 0) {
                // The percentage is rounded up, so any positive HP shows at least 1%. For example,
                // hp 1 of maxHp 300 gives 100/300 = 0.33, which rounds to 1. When maxHp is 0 or
                // less the division is skipped and prevHpPercent keeps its previous value.
                prevHpPercent = (int)Mathf.Ceil((float)(obj.hp * 100) / obj.maxHp);
            }
        }

        /// <summary>
        /// フィールドオブジェクトUIの初期化
        /// </summary>
        private void InitFieldObjectUI(ref NoranecoPlugin.MapObject obj)
        {
            // FieldObjectUIの取得のキャッシング
            originUI = origin.GetComponent<FieldObjectUI>();

            GameObject hpBarPoint;
            // If origin has no FieldObjectUI yet, one is added along with a new HpBarPoint, which
            // is registered with the model. Otherwise the pointer the model already holds is
            // reused.
            if (originUI == null) {
                originUI = origin.AddComponent<FieldObjectUI>();
                hpBarPoint = new GameObject("HpBarPoint");
                originModel.SetHpBarPointer(hpBarPoint);
            } else {
                hpBarPoint = originModel.GetHpBarPointer();
            }

            // 再生成対応：「HpBarPoint」を親Tにセットする
            hpBarPoint.transform.SetParent(origin.transform);

            // 再生成対応：「HpBarPoint」の位置を(999,0,999)からの位置にセットする
            Vector3 hpBarPointerPos = originModel.GetPartsObject(EffectParameter.PlayPartsId.Spine).transform.position;
            // The bar anchor sits at the spine's world position, raised by the per-type offset. A
            // gorilla's anchor is 2.5 units above the spine, and every other type sits at the
            // spine height.
            hpBarPointerPos.y += GetOffsetOfDamagePoint();
            hpBarPoint.transform.position = hpBarPointerPos;
            // The local rotation and scale are reset, so the anchor is not tilted or scaled by
            // whatever it had before reparenting.
            hpBarPoint.transform.localRotation = Quaternion.identity;
            hpBarPoint.transform.localScale = Vector3.one;

            // FieldObjectUIに情報をセット
            originUI.Init(FieldObjectUI.ObjectType.HugeBoss
                , hpBarPoint.transform
                , originModel.center
                , false
                , 0.08f + GetOffsetOfGaugeY()
                , GetOffsetOfDamagePoint());

            // A max HP of zero or less is only reported as an error here. The bar itself is driven
            // later by ChangeHp with the live values.
            int hp = obj.maxHp;
            if (hp <= 0) {
                Debug.LogError("Max HP is 0. Map object id : " + obj.id);
                hp = 100;
            }
        }

        /// <summary>
        /// ダメージポイントまでのオフセットを取得する
        /// </summary>
        /// <returns>ダメージポイントまでのオフセット</returns>
        private float GetOffsetOfDamagePoint() {
            // Only HUGE_BOSS_GORILLA gets a damage-point offset, and every other type returns 0.
            // The same value also raises the HP bar anchor in InitFieldObjectUI.
            switch (fieldObjectType) {
                case Asset.Type.HUGE_BOSS_GORILLA:
                    return 2.5f;    // ゴリラ
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// ゲージが表示される高さのオフセットを取得する
        /// </summary>
        /// <returns>ゲージが表示される高さのオフセット</returns>
        private float GetOffsetOfGaugeY() {
            // InitFieldObjectUI adds this to 0.08, so the gauge offset is 0.28 for a gorilla and
            // 0.08 for every other type.
            switch (fieldObjectType) {
                case Asset.Type.HUGE_BOSS_GORILLA:
                    return 0.2f;    // ゴリラ
                default:
                    return 0f;
            }
        }

        /// <summary>
        /// 毎フレームのアップデート
        /// </summary>
        /// <param name="obj"></param>
        public override void Update(ref NoranecoPlugin.MapObject obj)
        {
            // While inactive, no animation, transform, HP or effect updates run. When the boss
            // becomes active again, UpdateHp compares the stored prevHp with the current hp, so
            // the net HP change is still applied to the bar.
            if (!UpdateActivationState(ref obj)) {
                return;
            }
            // The trigger action runs before the animation dispatch. Position is updated after the
            // animation has been switched for this frame.
            UpdateTriggerAction();

            UpdateAnimation(ref obj);
            UpdateTransform(ref obj);
            UpdateFieldObjectUI();
            UpdateHp(ref obj);
            UpdateStateEffect();
        }

        /// <summary>
        /// 有効状態を更新する
        /// </summary>
        /// <param name="obj">マップオブジェクト</param>
        /// <returns>有効である場合はtrue</returns>
        protected bool UpdateActivationState(ref NoranecoPlugin.MapObject obj) {
            bool isActivity = true;

            // TypeSpecific is read as bits. A value of 0 deactivates the root and hides the boss.
            // Bit 1 shows it, and bit 2 hides it only when bit 1 is clear, so a value of 3 shows
            // it. A nonzero value with neither bit set, such as 4, keeps the boss active with its
            // visibility unchanged.
            if (obj.typeSpecific == 0) {
                // 特に指定なし（非アクティブ）
                if (origin.gameObject.activeSelf) {
                    // The activeSelf checks mean SetActive is only called when the state actually
                    // changes.
                    origin.gameObject.SetActive(false);
                }

                Disappear();
                isActivity = false;
            } else {
                // 出現・消滅フラグ
                if ((obj.typeSpecific & 1) != 0) {
                    // 出現
                    Appear();

                } else if ((obj.typeSpecific & 2) != 0) {
                    // 消滅
                    Disappear();
                }

                // アクティブ
                if (!origin.gameObject.activeSelf) {
                    origin.gameObject.SetActive(true);
                }
                isActivity = true;
            }

            return isActivity;
        }

        /// <summary>
        /// トリガーアクションを更新する
        /// </summary>
        private void UpdateTriggerAction()
        {
            this.originModel.UpdateTriggerAction();
        }

        /// <summary>
        /// フィールドオブジェクトUIを更新する
        /// </summary>
        private void UpdateFieldObjectUI()
        {
            // ポジション更新
            if (originUI != null) {
                originUI.UpdatePosition();
            }
        }

        /// <summary>
        /// アニメーションの更新
        /// </summary>
        private void UpdateAnimation(ref NoranecoPlugin.MapObject obj)
        {
            // The model is told to animate only when the animation changes or when the base class
            // asks for a replay through IsSkipBackAnimation. The attack and down flags are cleared
            // first, and the chosen branch sets them again where needed.
            if (IsSkipBackAnimation() || obj.animation != prevAnimation) {
                isAttackMotion = false;
                isDown = false;

                switch (obj.animation) {
                case NoranecoPlugin.Animation.Walk:
                    Walk();
                    break;

                case NoranecoPlugin.Animation.Run:
                    Run();
                    break;

                case NoranecoPlugin.Animation.Down:
                    Down();
                    break;

                case NoranecoPlugin.Animation.DownLoop:
                    DownLoop();
                    break;

                case NoranecoPlugin.Animation.SpecialAttack1:
                    SpecialAttack(obj.motionId, 1);
                    break;

                case NoranecoPlugin.Animation.SpecialAttack2:
                    SpecialAttack(obj.motionId, 2);
                    break;

                case NoranecoPlugin.Animation.SpecialAttack3:
                    SpecialAttack(obj.motionId, 3);
                    break;

                case NoranecoPlugin.Animation.SpecialAttack4:
                    SpecialAttack(obj.motionId, 4);
                    break;

                case NoranecoPlugin.Animation.SpecialAttack5:
                    SpecialAttack(obj.motionId, 5);
                    break;

                case NoranecoPlugin.Animation.SpecialAttack6:
                    SpecialAttack(obj.motionId, 6);
                    break;

                case NoranecoPlugin.Animation.Idle:
                    Idle();
                    break;

                // Both damage kinds play the same Damage motion. Damage also sets isDown, which
                // keeps the rim light on during a hit.
                case NoranecoPlugin.Animation.Damaged:
                case NoranecoPlugin.Animation.LargeDamage:
                    Damage();
                    break;

                case NoranecoPlugin.Animation.Dead:
                    Dead();
                    break;

                case NoranecoPlugin.Animation.Stand:
                    Stand();
                    break;

                case NoranecoPlugin.Animation.Bark:
                    Bark();
                    break;

                case NoranecoPlugin.Animation.Escape:
                    Escape();
                    break;
                }

                // Any animation value is recorded here, including ones without a case, so
                // unhandled values are not dispatched again on the next frame.
                prevAnimation = obj.animation;
            }

            // This reverts the rim light on the first frame that is not in a down state. For
            // example, after Down then Idle, Idle clears isDown, so the rim light is switched off
            // and the light is darkened again. DownLoop keeps isDown set, so the revert waits
            // until the loop ends.
            if (isDown == false && isChangingLight == true) {
                // ライトの設定をリムライトから戻す
                // ダウン中はリムライトにしておく
                originModel.SwitchRimLight(false);
                // For Dead the darkening is skipped, because Dead has already brightened the light
                // and that should stay.
                if (obj.animation != NoranecoPlugin.Animation.Dead) {
                    // 死亡パターンの場合、Deadメソッド内でライトの設定を変更するので、ここではライトの明暗は変更しない
                    originModel.SwitchLight(true); // ライトを暗くする
                }
                isChangingLight = false;
            }

            // Only the public prevDirection is updated here. Rotation itself is applied in
            // UpdateTransform.
            if (prevDirection != obj.direction) {
                prevDirection = obj.direction;
            }

            // モデルに対するフィルター効果の制御（アニメーションを停止）
            if (pausingAnimation == false) {
                // A global pause stops the animation and all effects. A pause reported by
                // IsPauseAnimation stops the animation and only the motion effects.
                if (OverallEffect.SharedInstance().IsPause()) {
                    originModel.PauseAnimation();
                    originModel.PauseAllEffect();
                    pausingAnimation = true;

                } else if (IsPauseAnimation()) {
                    originModel.PauseAnimation();
                    originModel.PauseMotionEffect();
                    pausingAnimation = true;
                }
            } else {
                // Resuming waits until both pause sources are clear. It then resumes all effects,
                // whichever pause had stopped them.
                if (OverallEffect.SharedInstance().IsPause() == false
                    && IsPauseAnimation() == false) {
                    originModel.ResumeAnimation();
                    originModel.ResumeAllEffect();
                    pausingAnimation = false;
                }
            }
        }

        /// <summary>
        /// トランスフォームの更新
        /// </summary>
        private void UpdateTransform(ref NoranecoPlugin.MapObject obj)
        {
            // The root is moved only when the position changes. ResetPosition below still runs
            // every frame.
            if (prevPosition != obj.positionCenter) {
                prevPosition = obj.positionCenter;
                MapRootObject3D.Instance.PlaceObject(origin, prevPosition);
            }
            // フィールドのズレの補正（フレーム毎に呼ばないと補正後のズレが蓄積していきます）
            originModel.ResetPosition();

            // This uses the same x,y to x,z facing rule as InitTransform, and a zero direction
            // again keeps the last rotation.
            if (obj.direction != Vector3.zero) {
                modelObject.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0f, obj.direction.y));
            }
        }

        /// <summary>
        /// HPの更新
        /// </summary>
        private void UpdateHp(ref NoranecoPlugin.MapObject obj)
        {
            // バトル終了が確定している場合、HPを更新しない（増えた時にエフェクトがつくことがあるため）
            if (OverallEffect.SharedInstance().IsBattleEnd) {
                // Once the battle end is settled, nothing below runs. That includes prevHp, so
                // GetHp keeps returning the last HP seen before the end.
                return;
            }

            // Damage numbers are shown only while the boss is visible. Each of this frame's HP
            // diffs is applied in order, and storedHpDiff from the base class is used only when
            // the frame has none. A hidden boss shows no numbers, but its bar still changes below.
            if (isVisible && originUI != null) {
                if (obj.hpDiffNum > 0) {
                    for (int i = 0; i < obj.hpDiffNum; i++) {
                        originUI.ApplyDamage(obj.HpDiffAt(i));
                    }
                } else if (storedHpDiff > 0) {
                    originUI.ApplyDamage(storedHpDiff);
                }
            }

            if (obj.hp != prevHp) {
                // Only a drop in HP flashes the damage color, so healing updates the bar without
                // it.
                if (prevHp > obj.hp) {
                    originModel.ChangeDamageColor();
                }

                if (originUI != null) {
                    // The bar receives the live obj.maxHp. The cached maxHp field is set only in
                    // InitHp, so GetMaxHp keeps the value from Init.
                    originUI.ChangeHp(obj.hp, obj.maxHp, false);

                    if (obj.hp <= 0) {
                        // A bar at zero or negative HP fades out rather than staying empty.
                        originUI.FadeOutBar();
                    }
                }

                prevHp = obj.hp;
                if (obj.maxHp > 0) {
                    // This uses the same round-up rule as InitHp: hp 50 of 300 gives 16.67, which
                    // becomes 17.
                    prevHpPercent = (int)Mathf.Ceil((float)(obj.hp * 100) / obj.maxHp);
                }
            }
        }

        /// <summary>
        /// アニメーション：歩き
        /// </summary>
        private void Walk()
        {
            originModel.Walk();
        }

        /// <summary>
        /// アニメーション：ラン
        /// </summary>
        private void Run()
        {
            originModel.Run();
        }

        /// <summary>
        /// アニメーション：ダウン
        /// </summary>
        private void Down()
        {
            // Down brightens the light and switches to rim light. It also sets isChangingLight, so
            // UpdateAnimation can undo both once isDown is no longer set.
            originModel.SwitchLight(false); // ライトを明るくする
            originModel.SwitchRimLight(true); // ライト設定をリムライトに変更する
            isChangingLight = true;

            originModel.Angry();
            originModel.Down();
            isDown = true;
        }

        /// <summary>
        /// アニメーション：ダウンループ
        /// </summary>
        private void DownLoop()
        {
            // DownLoop only keeps isDown set. It does not change the light, because Down already
            // did.
            originModel.DownLoop();
            isDown = true;
        }

        /// <summary>
        /// アニメーション：待機
        /// </summary>
        private void Idle()
        {
            originModel.Idle();
        }

        /// <summary>
        /// アニメーション：必殺技
        /// </summary>
        private void SpecialAttack(int motionId, int num)
        {
            // This flag is what IsPlayAdjustMotion reports. It is cleared by the next animation
            // change in UpdateAnimation.
            isAttackMotion = true;
            originModel.SpecialAttack(motionId, num);
        }

        /// <summary>
        /// アニメーション：死亡
        /// </summary>
        private void Dead()
        {
            // Dead brightens the light but does not set isChangingLight. A revert happens only if
            // an earlier Down had set that flag, and even then the darkening is skipped for Dead.
            originModel.SwitchLight(false); // ライトを明るくする
            originModel.Dead();
        }

        /// <summary>
        /// アニメーション：ダメージ
        /// </summary>
        private void Damage()
        {
            originModel.Damage();
            isDown = true;
        }

        /// <summary>
        /// アニメーション：スタンド
        /// </summary>
        private void Stand()
        {
            originModel.Stand();
        }

        /// <summary>
        /// アニメーション：吠える
        /// </summary>
        private void Bark()
        {
            originModel.Bark();
        }

        /// <summary>
        /// アニメーション：脱走
        /// </summary>
        private void Escape()
        {
            originModel.Escape();
        }

        /// <summary>
        /// モデルにバフカラーを設定する
        /// </summary>
        /// <param name="color">カラー</param>
        /// <param name="duration">継続時間, 0の時は継続</param>
        /// <param name="isAdditional">trueなら加算、falseなら置換</param>
        protected override void SetModelBuffColor(Color color, float duration, bool isAdditional)
        {
            // The call is skipped while no model exists yet.
            if (originModel != null) {
                originModel.SetBuffColor(color, duration, isAdditional);
            }
        }

        /// <summary>
        /// ゲームオブジェクトを取得
        /// </summary>
        /// <returns></returns>
        public override GameObject GetGameObject()
        {
            return origin;
        }

        /// <summary>
        /// Colliderが一致するか
        /// </summary>
        /// <param name="col">Collider</param>
        /// <returns>trueなら一致</returns>
        public override bool HasThisCollider(Collider col)
        {
            if (originModel == null) {
                return false;
            }
            
            return originModel.HasThisCollider(col);
        }

        /// <summary>
        /// オブジェクトのアセットID
        /// </summary>
        /// <returns></returns>
        public override int GetAssetId()
        {
            return assetId;
        }

        /// <summary>
        /// アセットの名前を取得
        /// </summary>
        /// <returns></returns>
        public override string GetAssetName()
        {
            // This returns the root's name, which InitAsset copied from the model object.
            return origin.name;
        }

        /// <summary>
        /// フィールドオブジェクトのタイプを取得
        /// </summary>
        /// <returns></returns>
        public override Asset.Type GetFieldObjectType()
        {
            return fieldObjectType;
        }

        /// <summary>
        /// 【エフェクト再生】　※3D
        /// </summary>
        /// <returns></returns>
        public override EffectPlayer GetEffectPlayer()
        {
            return originModel.GetEffectPlayer();
        }

        /// <summary>
        /// 【ボイス再生】　※3D
        /// </summary>
        /// <returns></returns>
        public override VoicePlayer GetVoicePlayer()
        {
            return originModel.GetVoicePlayer();
        }

        /// <summary>
        /// 【モデル取得】
        /// </summary>
        /// <returns></returns>
        public override IHasEffectModel GetModel()
        {
            return originModel;
        }

        /// <summary>
        /// HPを取得
        /// </summary>
        /// <returns></returns>
        public override int GetHp()
        {
            // This is the cached HP, updated only by UpdateHp when HP changes before the battle
            // end.
            return prevHp;
        }

        /// <summary>
        /// 最大HPを取得
        /// </summary>
        /// <returns></returns>
        public override int GetMaxHp()
        {
            return maxHp;
        }

        /// <summary>
        /// HP %の取得
        /// </summary>
        /// <returns></returns>
        public override int GetHpPercent()
        {
            return prevHpPercent;
        }

        /// <summary>
        /// SP %の取得
        /// </summary>
        /// <returns></returns>
        public override int GetSpPercent()
        {
            return 0;
        }

        /// <summary>
        /// マスター武器IDを取得
        /// （武器を持っていない場合は0）
        /// </summary>
        /// <returns></returns>
        public override int GetMasterWeaponId()
        {
            return 0;
        }

        /// <summary>
        /// 属性を取得する
        /// </summary>
        /// <returns></returns>
        public override int GetElement()
        {
            return element;
        }

        /// <summary>
        /// フィールドオブジェクトUIを取得
        /// </summary>
        /// <returns></returns>
        public override FieldObjectUI GetFieldObjectUI()
        {
            return originUI;
        }

        /// <summary>
        /// バフテキストを表示する
        /// </summary>
        /// <param name="text">テキスト</param>
        /// <param name="color">カラー</param>
        public override void ShowBuffText(string text, Color color)
        {
            if (isVisible && originUI != null) {
                originUI.ShowBuffFlyText(text, color);
            }
        }

        /// <summary>
        /// 無敵点滅を開始する
        /// </summary>
        public override void PlayBlinkOfInvincible()
        {
            if (originModel != null) {
                originModel.PlayBlink();
            }
        }

        /// <summary>
        /// 無敵点滅を停止する
        /// </summary>
        public override void StopBlinkOfInvincible()
        {
            if (originModel != null) {
                originModel.StopBlink();
            }
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public override void Appear()
        {
            // The isVisible check keeps Appear idempotent. State effects are shown after the model
            // and UI, which is the reverse of the order used in Disappear.
            if (isVisible == false) {
                // 表示
                originModel.Appear();
                if (originUI != null) {
                    originUI.Appear();
                }

                // フィールドオブジェクトに設定された状態異常エフェクトを表示
                AppearStateEffects();

                isVisible = true;
            }
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public override void Disappear()
        {
            // State effects are hidden before the model and UI, and isVisible is cleared last so
            // repeated calls do nothing.
            if (isVisible) {
                // フィールドオブジェクトに設定された状態異常エフェクトを非表示
                DisappearStateEffects();

                // 非表示
                originModel.Disappear();
                if (originUI != null) {
                    originUI.Disappear();
                }

                isVisible = false;
            }
        }

        /// <summary>
        /// 物体の表示状態を取得する
        /// </summary>
        /// <returns></returns>
        public override bool IsAppearance()
        {
            return isVisible;
        }

        /// <summary>
        /// アタックモーションを再生中か
        /// </summary>
        /// <returns></returns>
        public override bool IsPlayAdjustMotion()
        {
            return isAttackMotion;
        }

        /// <summary>
        /// 3Dアニメーションの速度変更
        /// </summary>
        /// <param name="ratio">速度</param>
        public override void ChangeMotionSpeedRatio(float ratio)
        {
            // The same ratio is applied to both the model motion and the adjust effects so they
            // stay in step. GetEffectPlayer here comes from the model.
            originModel.ChangeMotionSpeed(ratio);
            GetEffectPlayer().ChangeAdjustEffectsSpeed(ratio); // エフェクトの速度変更
        }

        /// <summary>
        /// 3Dアニメーションの速度をリセット
        /// </summary>
        public override void ResetMotionSpeedRatio()
        {
            originModel.ResetMotionSpeed();
            GetEffectPlayer().ResetAdjustEffectsSpeed(); // エフェクトの速度を元に戻す
        }

        /// <summary>
        /// リフレッシュ
        /// </summary>
        public override void Refresh()
        {
            // The model is refreshed before the base class state.
            originModel.Refresh();
            base.Refresh();
        }

        /// <summary>
        /// 強制で破棄
        /// </summary>
        public override void Destroy()
        {
            // GameObject.Destroy removes the root and the model under it at the end of the frame.
            // That is why originUI is still usable for its own Destroy call just after.
            GameObject.Destroy(origin);
            if (originUI != null) {
                originUI.Destroy();
            }

            base.Destroy();
        }

        /// <summary>
        /// 巨大ボスの時に呼ばれる
        /// </summary>
        /// <returns></returns>
        public override bool IsHugeBoss()
        {
            return true;
        }

        /// <summary>
        /// 被弾座標の計算
        /// </summary>
        /// <param name="hitInfo">被弾情報</param>
        public void CalculateHitPosition(ref NoranecoPlugin.HitInfo hitInfo)
        {
            // The body position is the starting value. Both branches below replace it with a
            // raycast result, or with the body position again if the ray hits nothing.
            Vector3 collidePosition = originModel.body.position;

            GameObject attacker;
            // If the attacker has a field GameObject, the ray starts at its transform. Otherwise
            // it starts at hitInfo.position converted from grid to world coordinates.
            if (MapEngine.SharedInstance().TryGetFieldGameObject(hitInfo.attacker_id, out attacker)) {
                // 被攻撃者から攻撃者への方向
                collidePosition = GetCollidePosition(attacker.transform.position, originModel.body.position);
            } else {
                // 攻撃者からプレイヤー本体への方向
                collidePosition = GetCollidePosition(MapRootObject3D.GridToWorldPosition(hitInfo.position), originModel.body.position);
            }

            originModel.SetCollidePosition(collidePosition);
        }

        /// <summary>
        /// 被弾座標を取得する
        /// </summary>
        /// <param name="origin">origin</param>
        /// <param name="target">target</param>
        private Vector3 GetCollidePosition(Vector3 origin, Vector3 target)
        {
            // Inside this method, origin is the parameter, not the root GameObject field. The
            // result falls back to target when no hit belongs to this boss, including when origin
            // equals target and the distance is 0.
            Vector3 position = target;
            Vector3 direction = (target - origin).normalized;
            float distance = Vector3.Distance(origin, target);

            // The ray covers exactly the distance to the body. RaycastAll does not sort its hits
            // by distance, so the first matching entry in the array is taken, not necessarily the
            // nearest one.
            RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance);
            for (int i = 0; i < hits.Length; i++) {
                // キャラクターに対する当たりコピーを取得
                if (originModel.HasThisCollider(hits[i].collider) == true) {
                    position = hits[i].point;
                    break;
                }
            }

            return position;
        }
    }
}
