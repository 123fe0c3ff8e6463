/*
 * Binds an enemy map object to a 3D model, an HP bar UI and state effects, and keeps them in step
 * with the MapObject passed in each frame. The constructor marks ranged or fast variants from the
 * type. Init then reads asset info, takes a pooled model or loads a prefab, reads bullet data,
 * places the object, sets up state effects, builds the HP UI and caches HP, in that order. Update
 * first applies the disappeared, normal and hide flags. It then syncs trigger actions, position,
 * UI, animation, state effects and HP, and pauses or resumes the model along with the game.
 */
using UnityEngine;
using Jalsato.Service.Noraneco.Master;
using static Jalsato.Service.Noraneco.Master.Asset;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using Color = UnityEngine.Color;

namespace Jalsato.Service.Noraneco.Map {
    public class StrongEnemy : FieldObject {

        /// <summary>
        /// Kept for GetAssetId; fieldObjectType is looked up from it and drives the shadow scale.
        /// </summary>
        int assetId = 0;
        Type fieldObjectType;
        int element = 0;

        int maxHp = 0;
        int prevHp = 0;
        /// <summary>
        /// Last HP as a percentage rounded up. For example, 1 of 300 HP gives 1, so a living enemy
        /// never reports 0 percent.
        /// </summary>
        int prevHpPercent;

        Vector3 prevPosition = Vector3.zero;
        /// <summary>
        /// The last animation that was dispatched. UpdateAnimation starts a new motion only when
        /// obj.animation differs from it or IsSkipBackAnimation asks for a replay.
        /// </summary>
        public NoranecoPlugin.Animation prevAnimation { get; private set; }
        public Vector3 prevDirection { get; private set; }

        /// <summary>
        /// Root object created for each enemy under MapRootObject3D. The model, the UI and the HP
        /// bar anchor hang beneath it, so placing or destroying it carries them along.
        /// </summary>
        protected GameObject strongEnemy = null;
        protected StrongEnemyModel model = null;
        /// <summary>
        /// The model's own object. Its local rotation holds the facing, while the root keeps an
        /// identity rotation.
        /// </summary>
        private GameObject object3D = null;
        private FieldObjectUI ui = null;

        private bool isRangedAttacker = false;
        private bool isSpeedEnemy = false;

        private float bulletSpeed = 0;
        private int bulletOrbitType;

        private bool isBoss = false;

        /// <summary>
        /// Set by Attack and SpAttack and cleared on each animation change; IsPlayAdjustMotion
        /// returns it.
        /// </summary>
        private bool isAttackMotion = false;

        /// <summary>
        /// Only ENEMY_RANGE and ENEMY_SPEED set a flag. Any other type leaves both false, which
        /// skips bullet setup, fire-angle aiming and the dodge voice.
        /// </summary>
        public StrongEnemy(Type enemyType) {
            isRangedAttacker = false;
            isSpeedEnemy = false;
            switch(enemyType) {
                case Type.ENEMY_RANGE :
                    isRangedAttacker = true;
                    break;

                case Type.ENEMY_SPEED :
                    isSpeedEnemy = true;
                    break;
            }
        }

        public override void Init(ref MapObject obj) {
            // Starts as visible, so Appear calls from UpdateActivationState do nothing until a
            // Disappear has run.
            isVisible = true;

            isBoss = obj.IsBoss();

            // The order matters. CacheInfo sets fieldObjectType, which InitAsset needs for the
            // shadow scale. InitAsset creates strongEnemy and model, which every later step uses.
            // InitFieldObjectUI reads the model's head and spine parts.
            CacheInfo(ref obj);
            InitAsset(ref obj);
            InitBulletInfo(ref obj);
            InitTransform(ref obj);
            InitStateEffect();
            InitFieldObjectUI(ref obj);
            InitHp(ref obj);

            model.SetSilhouetteColor(true);
        }

        private void CacheInfo(ref MapObject obj) {
            assetId = obj.assetId;
            fieldObjectType = MasterAsset.GetObjectTypeById( obj.assetId );

            SetHitAndBuffEffectScale( MasterAsset.GetEffectScale( obj.assetId ) );
        }

        private void InitAsset(ref MapObject obj) {
            strongEnemy = new GameObject();
            strongEnemy.transform.SetParent(MapRootObject3D.Instance.transform);

            string name = BaseModel.GetAssetName(obj.assetId);
            // An empty name is only logged; the pool lookup and loading still go ahead with it.
            if (string.IsNullOrEmpty(name)) {
                Debug.LogError("Not found model name. asset id is " + obj.assetId + ". Map object id is " + obj.id);
            }

            // A pooled model with this name is reparented under the new root, given a reset
            // transform and shown. Otherwise the prefab is loaded and a fresh StrongEnemyModel
            // component is added.
            if ((StrongEnemyModelPool.GetInstance() != null) && StrongEnemyModelPool.GetInstance().TryGetValue(name, out model)) {
                object3D = model.gameObject;
                object3D.transform.SetParent(strongEnemy.transform);
                object3D.transform.localPosition = Vector3.zero;
                object3D.transform.localScale = Vector3.one;
                object3D.transform.localRotation = Quaternion.identity;
                model.Appear();
            }
            else {
                GameObject prefab;
                StrongEnemyModel.LoadAsset(name, out prefab);
                object3D = BaseModel.InitAsset(prefab, strongEnemy.transform, string.Empty);
                if (object3D == null) {
                    Debug.LogError("Not found asset. " + name + ". stageId" + MapEngine.SharedInstance().StageId + ". asset id = " + obj.assetId + ". map object id = " + obj.id);
                    // A missing prefab falls back to an empty object, so the later calls still
                    // have a model component to work on.
                    object3D = new GameObject();
                }
                model = object3D.AddComponent<StrongEnemyModel>();
            }

            model.Init();
            model.AddVoicePlayer(string.Empty);

            // The weapon element is kept for GetElement, while the model is given element type 0.
            element = (int)obj.weaponElement;
            model.SetElementType(0);
            model.SetShadow();
            model.SetShadowScale(StrongEnemyModel.GetStrongEnemyShadowScale(fieldObjectType));
            // GetAssetName returns this root name, which is copied from the model.
            strongEnemy.name = model.name;
        }

        private void InitBulletInfo(ref MapObject obj) {
            // Non-ranged enemies keep bulletSpeed 0; SetFireAngle is skipped for them anyway.
            if (isRangedAttacker == false)
                return;

            // Resolves the weapon to its projectile, then reads that projectile's speed and orbit
            // type from master data.
            var projectileId = MasterWeapon.GetMilitaryProjectileId(obj.weaponId);

            bulletSpeed = MasterMilitaryProjectile.GetSpeed(projectileId);
            bulletOrbitType = MasterMilitaryProjectile.GetOrbitType(projectileId);
        }

        private void InitHp(ref MapObject obj) {
            maxHp = obj.maxHp;
            prevHp = obj.hp;
            if(obj.maxHp > 0) {
                // For example, 45 of 200 HP gives ceil(22.5) = 23. With maxHp 0 the percentage
                // keeps its previous value.
                prevHpPercent = Mathf.CeilToInt((float)(obj.hp * 100) / (float)obj.maxHp);
            }
        }

        private void InitFieldObjectUI(ref MapObject obj) {
            ui = strongEnemy.GetComponent<FieldObjectUI>();

            GameObject point = null;
            // A root without a FieldObjectUI gets a new one, plus a new HpBarPoint stored on the
            // model. Otherwise the point already stored on the model is reused.
            if(ui == null) {
                ui = strongEnemy.AddComponent<FieldObjectUI>();

                // HP バーの位置
                point = new GameObject("HpBarPoint");
                model.SetHpBarPointer(point);
            }
            else {
                point = model.GetHpBarPointer();
            }

            // バーのポジションを設定
            point.transform.SetParent(strongEnemy.transform);
            // The anchor starts at the head part's world position. As a child of the root, it then
            // follows every later move.
            point.transform.position = model.GetPartsObject(EffectParameter.PlayPartsId.Head).transform.position;
            point.transform.localRotation = Quaternion.identity;
            point.transform.localScale = Vector3.one;

            FieldObjectUI.ObjectType type = FieldObjectUI.ObjectType.StrongEnemy;
            // A boss check comes first, so an object flagged as both boss and sub-boss gets the
            // Boss style.
            if (obj.IsBoss()) {
                type = FieldObjectUI.ObjectType.Boss;
            }
            else if (obj.IsSubBoss()) {
                type = FieldObjectUI.ObjectType.SubBoss;
            }
            ui.Init( type, point.transform, model.GetPartsObject(EffectParameter.PlayPartsId.Spine).transform, false, 0.08f, 0f );

            int max = obj.maxHp;
            // A maxHp of 0 or less is logged and replaced by 100 for the bar only. The maxHp field
            // and the percentages still use obj.maxHp.
            if(max <= 0) {
                Debug.LogError("Max HP is 0. Map object id : " + obj.id);
                max = 100;
            }
            // Bosses and sub-bosses also get a target arrow.
            if (obj.IsBoss() == true || obj.IsSubBoss() == true) {
                ui.CreateHpBarAndTargetArrow(obj.hp, max, -1);
            }
            else {
                ui.CreateHpBar(obj.hp, max, -1);
            }
        }

        private void InitTransform(ref MapObject obj) {
            // Cached so that UpdateTransform re-places the root only when the position changes.
            prevPosition = obj.positionCenter;

            // 位置
            MapRootObject3D.Instance.PlaceObject(strongEnemy, prevPosition);

            // 大きさ
            strongEnemy.transform.localScale = Vector3.one;

            // 回転
            strongEnemy.transform.localRotation = Quaternion.Euler(0, 0, 0);
            // Map direction lives in x/y and is mapped to the horizontal x/z plane: (1,0) faces +x
            // and (0,1) faces +z. A zero direction keeps the current rotation.
            if(obj.direction != Vector3.zero) {
                object3D.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0, obj.direction.y));
            }
        }

        public override void Update(ref MapObject obj) {
            // A false result (the object has disappeared) skips every other update for this frame.
            if(!UpdateActivationState(ref obj)) return;

            // トリガーアクション
            UpdateTriggerAction();

            // 位置
            UpdateTransform(ref obj);

            // HP バー
            UpdateFieldObjectUI();

            // アニメーション
            UpdateAnimation(ref obj);

            // BuffEffect の更新
            UpdateStateEffect();

            UpdateHp(ref obj);
        }

        // 戻り値 false は更新しない
        protected bool UpdateActivationState(ref MapObject obj) {
            bool isProcessing = true;

            // Disappeared is matched as a whole value, while Normal and Hide are tested as bits.
            // When both bits are set, Normal wins.
            if(obj.typeSpecific == (int)MapObject.SpecificType.Disappeared) {
                if(strongEnemy.gameObject.activeSelf) {
                    strongEnemy.gameObject.SetActive(false);
                }
                Disappear();
				isProcessing = false;
            }
            else {
                if ((obj.typeSpecific & (int)MapObject.SpecificType.Normal) != 0) {
                    // 通常行動をするなら表示
                    Appear();
                }
                else if ((obj.typeSpecific & (int)MapObject.SpecificType.Hide) != 0) {
                    // 通常行動をしないなら非表示
                    Disappear();
                }

                // The root is reactivated for any state other than Disappeared, including Hide.
                // Hide only hides the model and UI, while updates keep running.
                if (strongEnemy.gameObject.activeSelf == false) {
                    strongEnemy.gameObject.SetActive(true);
                }

                isProcessing = true;
            }

            return isProcessing;
        }

        private void UpdateTriggerAction() {
            model.UpdateTriggerAction();
        }

        private void UpdateFieldObjectUI() {
            if(ui != null) {
                ui.UpdatePosition();
            }
        }

        private void UpdateTransform(ref MapObject obj) {
            // Compares positions before re-placing, so an unmoved enemy is not re-placed each
            // frame.
            if(prevPosition != obj.positionCenter) {

                prevPosition = obj.positionCenter;

                // 位置
                MapRootObject3D.Instance.PlaceObject(strongEnemy, prevPosition);
            }

            model.ResetPosition();

            if ( obj.direction != Vector3.zero) {
                object3D.transform.localRotation = Quaternion.LookRotation(new Vector3(obj.direction.x, 0, obj.direction.y));
            }
        }

        private void UpdateHp(ref MapObject obj) {
			// Once the battle has ended, neither damage numbers nor HP changes are applied, so
			// prevHp and the percentage stay frozen.
			if (OverallEffect.SharedInstance().IsBattleEnd) return;

			if (isVisible && ui != null) {
                // This frame's diffs are shown one at a time. The inherited storedHpDiff is used
                // only when the frame brings none.
                if(obj.hpDiffNum > 0) {
					for(int i = 0; i < obj.hpDiffNum; ++i) {
						ui.ApplyDamage(obj.HpDiffAt(i));
					}
                }
                else if(storedHpDiff > 0) {
                    ui.ApplyDamage(storedHpDiff);
                }
            }

            // Acts only on a change. A drop flashes the damage color, reaching 0 or below plays
            // the dead voice and fades the bar, and a rise only updates the bar.
            if(obj.hp != prevHp) {
                if(prevHp > obj.hp) {
                    model.ChangeDamageColor();
                }
                if(obj.hp <= 0) {
                    model.GetVoicePlayer().PlayDead();
                }
                if(ui != null) {
                    ui.ChangeHp(obj.hp, obj.maxHp, false);
                    if(obj.hp <= 0) {
                        ui.FadeOutBar();
                    }
                }
                prevHp = obj.hp;
                if(obj.maxHp > 0) {
                    prevHpPercent = Mathf.CeilToInt((float)(obj.hp * 100) / (float)obj.maxHp);
                }
            }
        }

        private void UpdateAnimation(ref MapObject obj) {
            // ３ずつ進む鉄塔と水の精霊が徘徊中に、増援などでXMLが進むとたまに止まるためスキップバック処理で強制再生しています。
            if (IsSkipBackAnimation() || obj.animation != prevAnimation) {
                // Cleared on every dispatch, so only the Attack and SpAttack cases leave it true
                // afterwards.
                isAttackMotion = false;
                // アニメーション（キャラクター毎にアニメーションの割り当てを変する必要があります。）
                switch (obj.animation) {
                    case NoranecoPlugin.Animation.Run:
                    case NoranecoPlugin.Animation.Walk:
                        Run();
                        break;

                    case NoranecoPlugin.Animation.Attack1:
                        Attack(1, ref obj);
                        break;

                    case NoranecoPlugin.Animation.Attack2:
                        Attack(2, ref obj);
                        break;

                    case NoranecoPlugin.Animation.Attack3:
                        Attack(3, ref obj);
                        break;

                    case NoranecoPlugin.Animation.Attack4:
                        Attack(4, ref obj);
                        break;

                    case NoranecoPlugin.Animation.Attack5:
                        Attack(5, ref obj);
                        break;

                    case NoranecoPlugin.Animation.Attack6:
                        Attack(6, ref obj);
                        break;

                    case NoranecoPlugin.Animation.SpecialAttack1:
                        SpAttack(ref obj, 1);
                        break;
                    case NoranecoPlugin.Animation.SpecialAttack2:
                        SpAttack(ref obj, 2);
                        break;
                    case NoranecoPlugin.Animation.SpecialAttack3:
                        SpAttack(ref obj, 3);
                        break;

                    case NoranecoPlugin.Animation.WaitSpecialAttack:
                        WaitSpAttack(ref obj);
                        break;

                    case NoranecoPlugin.Animation.Idle:
                        Idle();
                        break;

                    case NoranecoPlugin.Animation.Dead:
                        Dead();
                        break;

                    case NoranecoPlugin.Animation.Dodge:
                        Dodge();
                        break;

                    case NoranecoPlugin.Animation.BlowStart:
                        BlowStart();
                        break;

                    case NoranecoPlugin.Animation.BoundStart:
                        BoundStart();
                        break;

                    case NoranecoPlugin.Animation.BlowingDown:
                        BlowingDown();
                        break;

                    case NoranecoPlugin.Animation.BlowingPin:
                        BlowingPin();
                        break;

                    case NoranecoPlugin.Animation.BlowingRotation:
                        BlowingRotation();
                        break;

                    case NoranecoPlugin.Animation.BlowingTwist1:
                        BlowingTwist1();
                        break;

                    case NoranecoPlugin.Animation.BlowingTwist2:
                        BlowingTwist2();
                        break;

                    case NoranecoPlugin.Animation.BlowingUp:
                        BlowingUp();
                        break;

                    case NoranecoPlugin.Animation.BlowEnd:
                        BlowEnd();
                        break;

                    case NoranecoPlugin.Animation.Stan:
                        Stan();
                        break;

                    case NoranecoPlugin.Animation.LargeDamage:
                    case NoranecoPlugin.Animation.Damaged:
                        Damage();
                        break;

                    case NoranecoPlugin.Animation.DamageBack:
                    case NoranecoPlugin.Animation.LargeDamageBack:
                        DamageBack();
                        break;
                    case NoranecoPlugin.Animation.DamageTwist:
                        DamageTwist();
                        break;
                    case NoranecoPlugin.Animation.Stand:
                        Stand();
                        break;
                }

                // Recorded after dispatch, so the same animation is not restarted on the next
                // frame unless a skip-back is requested.
                prevAnimation = obj.animation;
            }

            // 向き
            if (prevDirection != obj.direction) {
                prevDirection = obj.direction;
            }

            // pausingAnimation latches the paused state. A global pause stops the animation and
            // all effects, while IsPauseAnimation stops only the animation and motion effects.
            // Play resumes only when neither holds, and it always resumes all effects.
            if (pausingAnimation == false) {
                if (OverallEffect.SharedInstance().IsPause() == true) {
                    // クエスト全体をポーズ
                    model.PauseAnimation();
                    model.PauseAllEffect();
                    pausingAnimation = true;
                }
                else if (IsPauseAnimation() == true) {
                    // ミッション中にポーズされた時、アニメーションのみをポーズ 以下の画面
                    // ・戦闘終了演出
                    // ・必殺演出
                    model.PauseAnimation();
                    model.PauseMotionEffect();
                    pausingAnimation = true;
                }
            }
            else {
                if ((OverallEffect.SharedInstance().IsPause() == false) && (IsPauseAnimation() == false)) {
                    model.ResumeAnimation();
                    model.ResumeAllEffect();
                    pausingAnimation = false;
                }
            }
        }

        protected override void UpdateSpBonus(ulong trigger) {
            // Bosses spill 12 SP bonus pieces and other enemies spill 6, from the root's world
            // position.
            if (( trigger & (ulong)Trigger.SpBonusDefeat ) != 0) {
                int amount = 6;
                if(isBoss) {
                    amount = 12;
                }
                MapEngine.SharedInstance().spBonusPlayer.Play(GetGameObject().transform.position, amount, true);
            }
        }

        private void Run() {
            model.Run(0);
        }

        private void Idle() {
            model.Idle(0);
        }

        private void Attack(int num, ref MapObject obj) {
            isAttackMotion = true;

            model.Attack(num, 0);
        }

        private void SpAttack(ref MapObject obj, int num) {
            // Aims before the motion starts, so a ranged enemy's fire angle is set for the shot
            // that follows.
            isAttackMotion = true;

            SetFireAngle(ref obj);
            model.SpAttack(obj.motionId, obj.effectId, num);
        }

        private void WaitSpAttack(ref MapObject obj) {
            SetFireAngle(ref obj);
            model.WaitSpAttack(obj.motionId, obj.effectId, obj.GetAnimationDuration());
        }

        private void SetFireAngle(ref MapObject obj) {
            if(isRangedAttacker) {
                // A zero speed becomes 1 and a negative speed its absolute value, for example -3
                // becomes 3. A negative orbit type becomes 0.
                float speed = (bulletSpeed == 0) ? 1f : Mathf.Abs(bulletSpeed);
                int orbitType = (bulletOrbitType < 0) ? 0 : bulletOrbitType;
                Vector3 targetPoint, targetBottom;
                // obj.targetCenter = プレイヤーの真ん中
                // obj.target = プレイヤーの足元
                targetPoint  = targetBottom = MapRootObject3D.GridToWorldPosition(
                    obj.targetCenter.x, 
                    obj.targetCenter.y, 
                    obj.targetCenter.z
                );

                // The muzzle-to-target and root-to-target distances feed the ballistic calculation
                // below.
                float barrelBottomTargetDistance = Vector3.Distance(
                    targetPoint, 
                    model.GetPartsObject(EffectParameter.PlayPartsId.Muzzle).transform.position
                );
                float parentBottomTargetDistance = Vector3.Distance(
                    targetBottom, 
                    model.GetPartsObject(EffectParameter.PlayPartsId.Root).transform.position
                );

                // 第一射撃
                float vY1, vZ1, timeToTarget1, xPos1, yPos1;

                BulletModel.CalculateBulletParam(
                    barrelBottomTargetDistance, 
                    parentBottomTargetDistance, 
                    speed,
                    orbitType,
                    out vY1, out vZ1, out timeToTarget1, out xPos1, out yPos1);

                // Of the calculated values, only yPos1 is used, as the model's fire angle.
                model.SetFireAngle(yPos1);

                // The effect player receives the stored speed and orbit type as read from master
                // data, not the adjusted values above.
                GetEffectPlayer().SetEffectInfo(model, null, obj.targetCenter, 1.0f, bulletSpeed, bulletOrbitType, false );
            }
        }

        private void BlowStart() {
            // 被吹き飛ばし
            model.GetVoicePlayer().PlayDamage();
            model.BlowStart(0);
        }

        private void BoundStart() {
            // Reuses the blow-start motion without the damage voice.
            model.BlowStart(0);
        }

        private void BlowingUp() {
            // 被吹き飛ばし(打ち上げ落下)
            model.BlowingUp(0);
        }

        private void BlowingDown() {
            // 被吹き飛ばし(上から打ち落とされた挙動)
            model.BlowingDown(0);
        }

        private void BlowingRotation() {
            // 被吹き飛ばし(横回転)
            model.BlowingRotation(0);
        }

        private void BlowingTwist1() {
            // 被吹き飛ばし(回転して後ろに飛ぶ)
            model.BlowingTwist1(0);
        }

        private void BlowingTwist2() {
            // 被吹き飛ばし(回転してしゃがむ)
            model.BlowingTwist2(0);
        }

        private void BlowingPin() {
            // 被吹き飛ばし(仰け反る)
            model.BlowingPin(0);
        }

        private void BlowEnd() {
            // 起き上がるモーション
            model.BlowEnd(0);
        }

        private void Dead() {
            // Dead only fades the color; the dead voice is played from UpdateHp when HP reaches 0.
            model.FadeOutColor();
        }

        private void Dodge() {
            if(isSpeedEnemy) {
                // The integer Range(0, 100) yields 0 to 99, and <= 20 accepts 21 of those values,
                // a 21% chance of the voice.
                if(UnityEngine.Random.Range(0, 100) <= 20) {
                    NoranecoSoundEngine.GetInstance().Play("voice_battle_str_002_avoid", false, 0.5f);
                }
            }

            model.Dodge(0);
        }

        private void Damage() {
            model.GetVoicePlayer().PlayDamage();
            model.Damage(0);
        }

        private void DamageBack() {
            model.GetVoicePlayer().PlayDamage();
            model.DamageBack(0);
        }

        private void DamageTwist() {
            model.GetVoicePlayer().PlayDamage();
            model.DamageTwist(0);
        }

        private void Stan() {
            model.Stan(0);
        }

        private void Stand() {
            model.Stand(0);
        }

        protected override void SetModelBuffColor(Color color, float duration, bool isAdditional) {
            if(model != null) {
                model.SetBuffColor(color, duration, isAdditional);
            }
        }

        public override void FlashModel(Color color) {
            if(model != null) {
                model.FlashColor(color);
            }
        }

        // モデルのオブジェクトを返す。
        public override GameObject GetGameObject() {
            return strongEnemy;
        }

        // 指定されたコライダーを持っているか
        public override bool HasThisCollider(Collider col) {
            // Without a model there is nothing to match against, so no collider belongs to this
            // enemy.
            if(model == null) return false;

            return model.HasThisCollider(col);
        }

        public override int GetAssetId() {
            return assetId;
        }

        public override string GetAssetName() {
            return strongEnemy.name;
        }

        public override Type GetFieldObjectType() {
            return fieldObjectType;
        }

        public override EffectPlayer GetEffectPlayer() {
            return model.GetEffectPlayer();
        }

        public override Jalsato.Service.Noraneco.Sound.VoicePlayer GetVoicePlayer() {
            return model.GetVoicePlayer();
        }

        public override IHasEffectModel GetModel() {
            return model;
        }

        public override int GetHp() {
            // Returns the HP cached by UpdateHp, which stops updating once the battle has ended.
            return prevHp;
        }

        public override int GetMaxHp() {
            return maxHp;
        }

        public override int GetHpPercent() {
            return prevHpPercent;
        }

        public override int GetSpPercent() {
            return 0;
        }

        public override int GetMasterWeaponId() {
            return 0;
        }

        public override int GetElement() {
            return element;
        }

        public override FieldObjectUI GetFieldObjectUI() {
            return ui;
        }

        public override void ShowBuffText(string text, Color color) {
            if (isVisible && ui != null) {
                ui.ShowBuffFlyText(text, color);
            }
        }

        public override void PlayBlinkOfInvincible() {
            if (model != null) {
                model.PlayBlink();
            }
        }

        public override void StopBlinkOfInvincible() {
            if (model != null) {
                model.StopBlink();
            }
        }

        // 登場（３Ｄモデル）
        public override void Appear() {
            // The isVisible guard lets UpdateActivationState call this every frame without
            // re-showing the model, UI or effects.
            if (isVisible == false) {
                model.Appear();
                if (ui != null) {
                    ui.Appear();
                }

                AppearStateEffects();
                isVisible = true;
            }
        }

        // 退場（３Ｄモデル）
        public override void Disappear() {
            if (isVisible == true) {
                // State effects are hidden before the model and UI.
                DisappearStateEffects();
                model.Disappear();
                if (ui != null) {
                    ui.Disappear();
                }
                isVisible = false;
            }
        }

        public override bool IsAppearance() {
            return isVisible;
        }

        public override bool IsPlayAdjustMotion() {
            return isAttackMotion;
        }

        public override void ChangeMotionSpeedRatio(float ratio) {
            // The ratio is applied both to the model's motion and to the effects that follow
            // motion speed.
            model.ChangeMotionSpeed(ratio);
            GetEffectPlayer().ChangeAdjustEffectsSpeed(ratio);
        }

        public override void ResetMotionSpeedRatio() {
            model.ResetMotionSpeed();
            GetEffectPlayer().ResetAdjustEffectsSpeed();
        }

        public override void Refresh() {
            // The model is refreshed before the inherited refresh runs.
            model.Refresh();

            base.Refresh();
        }

        public override void Destroy() {
            // StrongEnemyModelPool に入っているものも削除される！
            UnityEngine.Object.Destroy(strongEnemy);

            // The UI is destroyed after the root; the inherited Destroy runs last.
            if (ui != null) {
                ui.Destroy();
            }

            base.Destroy();
        }
    }
}
