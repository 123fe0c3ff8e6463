/*
 * Abstract base for characters and objects placed on the map: subclasses supply the model, effect
 * player, stats and visibility, and this class turns stored trigger bits and 1-based condition
 * numbers into effects. Fourteen ConditionCache entries track six buff/debuff states and eight
 * status conditions; status conditions get looping effects, buffs/debuffs get one-shot effects and
 * a rotating body tint, and stun shows up to five effects circling the head. InitStateEffect must
 * run once the model exists, before anything that indexes the condition array; SetStoredParameters
 * then supplies trigger bits that UpdateStateEffect reads on each call.
 * Appear/DisappearStateEffects show or hide running effects when visibility changes, and two
 * static helpers turn positions into angles.
 */
using System.Collections.Generic;
using static Jalsato.Service.Noraneco.Master.Asset;
using Jalsato.Service.Noraneco.Sound;
using static Jalsato.Service.Noraneco.Utility;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// フィールドオブジェクトとなるキャラクターやオブジェクトの種類など.
    /// </summary>
    public abstract class FieldObject
    {
        /// <summary>
        /// Mask for bit 0 of the animation trigger value stored by SetStoredParameters;
        /// IsSkipBackAnimation tests it.
        /// </summary>
        private const uint BIT_ANIME_SKIP_BACK = 1 << 0;
        /// <summary>
        /// Mask for bit 1, tested by IsPauseAnimation.
        /// </summary>
        private const uint BIT_ANIME_STOP = 1 << 1;
        /// <summary>
        /// Mask for bit 2, tested by IsResumeAnimation; the three bits are independent, so more
        /// than one can be set in the same stored value.
        /// </summary>
        private const uint BIT_ANIME_RESUME = 1 << 2;

        // 攻撃UPの対象エフェクトの色
        private static readonly UnityEngine.Color attackUpTargetColor = new UnityEngine.Color(0.5f, 0.0f, 0.0f);

        // 防御UPの対象エフェクトの色
        private static readonly UnityEngine.Color defenseUpTargetColor = new UnityEngine.Color(0.0f, 0.5f, 0.0f);

        // 援護UPの対象エフェクトの色
        private static readonly UnityEngine.Color supportUpTargetColor = new UnityEngine.Color(0.0f, 0.45f, 0.5f);

        // 攻撃減の対象エフェクトの色
        private static readonly UnityEngine.Color attackDownTargetColor = new UnityEngine.Color(0.9f, 0.5f, 0.5f);

        // 防御減の対象エフェクトの色
        private static readonly UnityEngine.Color defenseDownTargetColor = new UnityEngine.Color(0.5f, 0.9f, 0.5f);

        // 援護減の対象エフェクトの色
        private static readonly UnityEngine.Color supportDownTargetColor = new UnityEngine.Color(0.6f, 0.6f, 0.9f);

        // 最大状態異常数
        private const int CONDITON_STATE_MAX = 14;

        // 最大バフ・デバフ数
        private const int BUFF_DEBUFF_MAX = 6;

        // バフ・デバフ状態を切り替えるまでのウェイト
        private const float BUFF_WAIT_DURATION = 2.2f;

        // バフ・デバフ状態を切り替えるまでのウェイト用カウンタ
        private float buffFadeWaitDuration = 0.0f;

        // バフ・デバフ状態更新中のインデックス
        private int buffDebuffPlayIndex = 0;

        // 継続ダメージキャッシュ用
        protected uint storedHpDiff;

        // アニメーショントリガー
        private uint animationTriggerHistroy;

        // エフェクトトリガー
        private ulong effectTriggerHistroy;

        // エフェクトトリガー記録
        private ulong playingEffectTrigger;

        // アニメーション一時停止中
        protected bool pausingAnimation;

        // マップ上に配置中
        protected bool isVisible;

        // プレイヤー
        protected bool isPlayerCharacter;

        // 固定キャラクター
        protected bool isSoldier;

        // 状態異常状態：一覧
        private FieldObject.ConditionCache[] allConditionCaches = new FieldObject.ConditionCache[] { };

        // バフ・デバフ状態：攻撃UP
        private FieldObject.ConditionCache attackBuffCache =
            new FieldObject.ConditionCache("eff_a_state_buff_attack", attackUpTargetColor, true);

        // バフ・デバフ状態：防御UP
        private FieldObject.ConditionCache defenseBuffCache =
            new FieldObject.ConditionCache("eff_a_state_buff_guard", defenseUpTargetColor, true);

        // バフ・デバフ状態：援護UP
        private FieldObject.ConditionCache supportBuffCache =
            new FieldObject.ConditionCache("eff_a_state_buff_etc", supportUpTargetColor, true);

        // バフ・デバフ状態：攻撃DOWN
        private FieldObject.ConditionCache attackDebuffCache =
            new FieldObject.ConditionCache("eff_a_state_debuff_attack", attackDownTargetColor, false);

        // バフ・デバフ状態：防御DOWN
        private FieldObject.ConditionCache defenseDebuffCache =
            new FieldObject.ConditionCache("eff_a_state_debuff_guard", defenseDownTargetColor, false);

        // バフ・デバフ状態：援護DOWN
        private FieldObject.ConditionCache supportDebuffCache =
            new FieldObject.ConditionCache("eff_a_state_debuff_etc", supportDownTargetColor, false);

        // 状態異常状態：持続回復
        private FieldObject.ConditionCache regeneCache =
            new FieldObject.ConditionCache("eff_a_state_poison");

        // 状態異常状態：スタン
        private FieldObject.ConditionCache stunCache =
            new FieldObject.ConditionCache("eff_a_state_stun");

        // 状態異常状態：畏怖
        private FieldObject.ConditionCache fearCache =
            new FieldObject.ConditionCache("eff_a_state_fear");

        // 状態異常状態：弱体化
        private FieldObject.ConditionCache weaknessCache =
            new FieldObject.ConditionCache("eff_a_state_fear");

        // 状態異常状態：鈍足
        private FieldObject.ConditionCache slowCache =
            new FieldObject.ConditionCache("eff_a_state_slow");

        // 状態異常状態：混乱
        private FieldObject.ConditionCache confusitionCache =
            new FieldObject.ConditionCache("eff_a_state_confu");

        // 状態異常状態：持続ダメージ
        private FieldObject.ConditionCache poisonCache =
            new FieldObject.ConditionCache("eff_a_state_poison");

        // 状態異常状態：炎上
        private FieldObject.ConditionCache burningCache =
            new FieldObject.ConditionCache("eff_a_state_combustion");

        /// <summary>
        /// ヒットエフェクトのサイズ.
        /// </summary>
        protected float hitEffectScale = 1.0f;

        /// <summary>
        /// 状態異常エフェクトのサイズ.
        /// </summary>
        protected float buffEffectScale = 1.0f;

        /// <summary>
        /// スタンエフェクトのインスタンスのキャッシュ用.
        /// </summary>
        private List<int> stunEffectIds = new List<int>();

        /// <summary>
        /// スタンエフェクト親のキャッシュ用.
        /// </summary>
        private UnityEngine.GameObject stunEffectParent;

        /// <summary>
        /// スタンエフェクトを表示する位置.
        /// </summary>
        private Dictionary<int, UnityEngine.GameObject> stunEffectPoints;

        /// <summary>
        /// パラメータを初期化する
        /// </summary>
        /// <param name="obj"></param>
        public abstract void Init(ref NoranecoPlugin.MapObject obj);

        /// <summary>
        /// パラメータ更新
        /// </summary>
        /// <param name="obj"></param>
        public abstract void Update(ref NoranecoPlugin.MapObject obj);

        /// <summary>
        /// ゲームオブジェクトを取得
        /// </summary>
        /// <returns></returns>
        public abstract UnityEngine.GameObject GetGameObject();

        /// <summary>
        /// コライダーを保持しているかどうか
        /// </summary>
        /// <param name="col"></param>
        /// <returns></returns>
        public abstract bool HasThisCollider(UnityEngine.Collider col);

        /// <summary>
        /// アセットIDを取得
        /// </summary>
        /// <returns></returns>
        public abstract int GetAssetId();

        /// <summary>
        /// アセット名を取得
        /// </summary>
        /// <returns></returns>
        public abstract string GetAssetName();

        /// <summary>
        /// アセット種別を取得
        /// </summary>
        /// <returns></returns>
        public abstract Jalsato.Service.Noraneco.Master.Asset.Type GetFieldObjectType();

        /// <summary>
        /// エフェクト制御を取得.
        /// </summary>
        /// <returns></returns>
        public abstract EffectPlayer GetEffectPlayer();

        /// <summary>
        /// ボイス制御を取得.
        /// </summary>
        /// <returns></returns>
        public abstract VoicePlayer GetVoicePlayer();

        /// <summary>
        /// エフェクトが滲む効果つきのモデル取得.
        /// </summary>
        /// <returns></returns>
        public abstract IHasEffectModel GetModel();

        /// <summary>
        /// HPを取得.
        /// </summary>
        /// <returns></returns>
        public abstract int GetHp();

        /// <summary>
        /// 最大HPを取得.
        /// </summary>
        /// <returns></returns>
        public abstract int GetMaxHp();

        /// <summary>
        /// HPの割合を取得.
        /// </summary>
        /// <returns></returns>
        public abstract int GetHpPercent();

        /// <summary>
        /// SP割合を取得.
        /// </summary>
        /// <returns></returns>
        public abstract int GetSpPercent();

        /// <summary>
        /// 武器アセットIDを取得。武器を持っていなければ0.
        /// </summary>
        /// <returns></returns>
        public abstract int GetMasterWeaponId();

        /// <summary>
        /// 属性を取得.
        /// </summary>
        /// <returns></returns>
        public abstract int GetElement();

        /// <summary>
        /// フィールドオブジェクトの操作UIを取得.
        /// </summary>
        /// <returns></returns>
        public abstract FieldObjectUI GetFieldObjectUI();

        /// <summary>
        /// マップへ配置.
        /// </summary>
        public abstract void Appear();

        /// <summary>
        /// マップから削除.
        /// </summary>
        public abstract void Disappear();

        /// <summary>
        /// マップに配置中かどうか.
        /// </summary>
        public abstract bool IsAppearance();

        /// <summary>
        /// 回避モーションかどうか.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPlayDodgeMotion()
        {
            // Base default for objects that have no such motion; subclasses that play it override
            // this query, and the ones below follow the same pattern.
            return false;
        }

        /// <summary>
        /// 攻撃モーションかどうか.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPlayAttackMotion()
        {
            return false;
        }

        /// <summary>
        /// 座標調整モーションかどうか.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPlayAdjustMotion()
        {
            return false;
        }

        /// <summary>
        /// 必殺モーションか.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsPlaySkillMotion()
        {
            return false;
        }

        /// <summary>
        /// スキルのクールタイムが終了するまで時間を取得.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public virtual int GetCoolDownTime(int index)
        {
            // Zero means no cooldown left for any index unless a subclass overrides this.
            return 0;
        }

        /// <summary>
        /// 特技スキル持ちかどうか.
        /// </summary>
        /// <returns>特技スキル持ち</returns>
        public virtual bool HasSpecialAttack(int index)
        {
            return false;
        }

        /// <summary>
        /// 回復量を取得.
        /// </summary>
        /// <returns></returns>
        public virtual uint GetCureHp()
        {
            // Zero cure amount by default.
            return 0;
        }
        
        /// <summary>
        /// 初期化(状態事にリセット).
        /// </summary>
        public virtual void Refresh()
        {
            // Resets the flags of every cache, but no running effect is stopped and the stun
            // effect ID list is left as it is; the condition array built by InitStateEffect is
            // kept.
            pausingAnimation = false;

            attackBuffCache.Clear();
            defenseBuffCache.Clear();
            supportBuffCache.Clear();
            attackDebuffCache.Clear();
            defenseDebuffCache.Clear();
            supportDebuffCache.Clear();
            regeneCache.Clear();
            stunCache.Clear();
            fearCache.Clear();
            weaknessCache.Clear();
            slowCache.Clear();
            confusitionCache.Clear();
            poisonCache.Clear();
            burningCache.Clear();

            // With index 0 and no wait, the next UpdateBuffDebuffBodyColor scan starts at the
            // attack buff entry on its first call.
            buffDebuffPlayIndex = 0;
            buffFadeWaitDuration = 0.0f;
        }

        /// <summary>
        /// 削除処理.
        /// </summary>
        public virtual void Destroy()
        {
        }

        /// <summary>
        /// バフ・デバフの色変化を適用(要求された時のみ有効なバージョン).
        /// </summary>
        /// <param name="color"></param>
        /// <param name="duration"></param>
        /// <param name="isAdditional"></param>
        protected virtual void SetModelBuffColor(UnityEngine.Color color, float duration, bool isAdditional)
        {
        }

        /// <summary>
        /// バフ・デバフ文字を表示.
        /// </summary>
        /// <param name="text"></param>
        /// <param name="color"></param>
        public virtual void ShowBuffText(string text, UnityEngine.Color color)
        {
        }

        /// <summary>
        /// 無敵状態点滅エフェクトの開始.
        /// </summary>
        public virtual void PlayBlinkOfInvincible()
        {
        }

        /// <summary>
        /// 無敵状態点滅エフェクトの終了.
        /// </summary>
        public virtual void StopBlinkOfInvincible()
        {
        }

        /// <summary>
        /// ヒットエフェクト・バフ・デバフエフェクトのスケーリング.
        /// </summary>
        /// <param name="scale"></param>
        public void SetHitAndBuffEffectScale(float scale)
        {
            // ヒットエフェクトは半分のスケール(最小1).
            this.buffEffectScale = scale;
            // Buff effects use the scale as given, hit effects half of it but never below 1: scale
            // 4 gives hit 2, scale 1.5 gives max(0.75, 1) = 1.
            this.hitEffectScale = UnityEngine.Mathf.Max(scale / 2.0f, 1.0f);
        }

        /// <summary>
        /// ヒットエフェクトのスケーリングを取得.
        /// </summary>
        /// <returns></returns>
        public float GetHitEffectScale()
        {
            return this.hitEffectScale;
        }

        /// <summary>
        /// バフ・デバフエフェクトのスケーリングを取得.
        /// </summary>
        /// <returns></returns>
        public float GetBuffEffectScale()
        {
            return this.buffEffectScale;
        }

        /// <summary>
        /// 再生中パラメーターの記憶
        /// </summary>
        /// <param name="hpDiff"></param>
        /// <param name="anime"></param>
        /// <param name="effect"></param>
        public void SetStoredParameters(uint hpDiff, uint anime, ulong effect)
        {
            // These values stay until the next call; UpdateStateEffect reads the effect bits each
            // time it runs and the animation queries read the anime bits, so a set bit keeps
            // acting on every call until it is replaced.
            storedHpDiff = hpDiff;
            animationTriggerHistroy = anime;
            effectTriggerHistroy = effect;
        }

        /// <summary>
        /// バフ・デバフ、状態異常変化のための初期化.
        /// </summary>
        protected void InitStateEffect()
        {
            // 各キャッシュの初期化
            attackBuffCache.Clear();
            defenseBuffCache.Clear();
            supportBuffCache.Clear();
            attackDebuffCache.Clear();
            defenseDebuffCache.Clear();
            supportDebuffCache.Clear();
            regeneCache.Clear();
            stunCache.Clear();
            fearCache.Clear();
            weaknessCache.Clear();
            slowCache.Clear();
            confusitionCache.Clear();
            poisonCache.Clear();
            burningCache.Clear();

            // The order fixes the 1-based condition numbers used by AddCondition, RemoveCondition
            // and PlayOneShotBuffEffect: 1 to 6 are attack, defense and support up then down, 7
            // regen, 8 stun, 9 fear, 10 weakness, 11 slow, 12 confusion, 13 poison, 14 burning.
            // The first six must be the buff/debuff entries because UpdateBuffDebuffBodyColor only
            // cycles indices 0 to 5. The length matches CONDITON_STATE_MAX, and the array holds
            // the same cache instances on each call.
            allConditionCaches = new FieldObject.ConditionCache[] {
                attackBuffCache,
                defenseBuffCache,
                supportBuffCache,
                attackDebuffCache,
                defenseDebuffCache,
                supportDebuffCache,
                regeneCache,
                stunCache,
                fearCache,
                weaknessCache,
                slowCache,
                confusitionCache,
                poisonCache,
                burningCache
            };

            buffDebuffPlayIndex = 0;

            buffFadeWaitDuration = 0.0f;

            // The stun anchors are built only on the first call and reused afterwards, so the
            // model's head part must exist by then; GetModel is called here.
            if (stunEffectParent == null)
            {
                stunEffectParent = new UnityEngine.GameObject("stunEffectParent");
                stunEffectParent.transform.SetParent(this.GetModel().GetPartsObject(
                    EffectParameter.PlayPartsId.Head).transform);
                // A zero local transform puts the parent on the head pivot so it follows the
                // head's movement, rotation and scale.
                stunEffectParent.transform.localPosition = UnityEngine.Vector3.zero;
                stunEffectParent.transform.localRotation = UnityEngine.Quaternion.identity;
                stunEffectParent.transform.localScale = UnityEngine.Vector3.one;

                // Five anchors sit at fixed offsets above and around the head; as children of the
                // parent they form the ring that UpdateStunEffectPosition turns.
                UnityEngine.GameObject stunEffectPoint1 = new UnityEngine.GameObject("stunEffectPoint1");
                stunEffectPoint1.transform.SetParent(stunEffectParent.transform);
                stunEffectPoint1.transform.localPosition = new UnityEngine.Vector3(0f, 0.7f, -0.6f);
                stunEffectPoint1.transform.localRotation = UnityEngine.Quaternion.identity;
                stunEffectPoint1.transform.localScale = UnityEngine.Vector3.one;

                UnityEngine.GameObject stunEffectPoint2 = new UnityEngine.GameObject("stunEffectPoint2");
                stunEffectPoint2.transform.SetParent(stunEffectParent.transform);
                stunEffectPoint2.transform.localPosition = new UnityEngine.Vector3(-0.3f, 0.75f, 0.4f);
                stunEffectPoint2.transform.localRotation = UnityEngine.Quaternion.identity;
                stunEffectPoint2.transform.localScale = UnityEngine.Vector3.one;

                UnityEngine.GameObject stunEffectPoint3 = new UnityEngine.GameObject("stunEffectPoint3");
                stunEffectPoint3.transform.SetParent(stunEffectParent.transform);
                stunEffectPoint3.transform.localPosition = new UnityEngine.Vector3(0.5f, 0.75f, -0.2f);
                stunEffectPoint3.transform.localRotation = UnityEngine.Quaternion.identity;
                stunEffectPoint3.transform.localScale = UnityEngine.Vector3.one;

                UnityEngine.GameObject stunEffectPoint4 = new UnityEngine.GameObject("stunEffectPoint4");
                stunEffectPoint4.transform.SetParent(stunEffectParent.transform);
                stunEffectPoint4.transform.localPosition = new UnityEngine.Vector3(-0.5f, 0.7f, -0.2f);
                stunEffectPoint4.transform.localRotation = UnityEngine.Quaternion.identity;
                stunEffectPoint4.transform.localScale = UnityEngine.Vector3.one;

                UnityEngine.GameObject stunEffectPoint5 = new UnityEngine.GameObject("stunEffectPoint5");
                stunEffectPoint5.transform.SetParent(stunEffectParent.transform);
                stunEffectPoint5.transform.localPosition = new UnityEngine.Vector3(0.3f, 0.7f, 0.4f);
                stunEffectPoint5.transform.localRotation = UnityEngine.Quaternion.identity;
                stunEffectPoint5.transform.localScale = UnityEngine.Vector3.one;

                // Keys 1 to 5 match the 1-based counters in PlayStunEffect, UpdateStunEffect and
                // StopStunEffect, so the n-th stun effect is parented to anchor n.
                this.stunEffectPoints = new Dictionary<int, UnityEngine.GameObject>();
                this.stunEffectPoints.Add(1, stunEffectPoint1);
                this.stunEffectPoints.Add(2, stunEffectPoint2);
                this.stunEffectPoints.Add(3, stunEffectPoint3);
                this.stunEffectPoints.Add(4, stunEffectPoint4);
                this.stunEffectPoints.Add(5, stunEffectPoint5);
            }
        }

        /// <summary>
        /// バフ・デバフ、状態異常変化の更新.
        /// </summary>
        protected void UpdateStateEffect()
        {
            // Order of work: one-shot effects from trigger bits, then the buff tint rotation, then
            // the stun ring spin, then the SP bonus hook that subclasses may override; both
            // trigger readers use the value last given to SetStoredParameters.
            this.UpdateConditionEffect(this.effectTriggerHistroy);

            this.UpdateBuffDebuffBodyColor();

            this.UpdateStunEffectPosition();

            this.UpdateSpBonus(this.effectTriggerHistroy);
        }

        /// <summary>
        /// トリガーに応じたエフェクトの更新.
        /// </summary>
        /// <param name="trigger"></param>
        private void UpdateConditionEffect(ulong trigger)
        {
            // Nothing happens unless the trigger has a bit inside this mask; of those bits only 0,
            // 1, 2 and 14 are acted on below.
            if (trigger != 0 && (trigger & 0x3FFFFFFFFFC007) != 0)
            {
                if ((trigger & (1UL << 0)) != 0)
                {
                    // Spawn and heal effects go through PlayOneShotFTMeshEffect, which plays
                    // nothing while the object is not visible.
                    PlayOneShotFTMeshEffect("eff_common_spawn");
                }

                if ((trigger & (1UL << 14)) != 0)
                {
                    PlayOneShotFTMeshEffect("eff_common_heal01");
                }

                // Soldier objects never blink; if bits 1 and 2 are both set, the blink is started
                // and then stopped within the same call.
                if (!this.isSoldier)
                {
                    if ((trigger & (1UL << 1)) != 0)
                    {
                        PlayBlinkOfInvincible();
                    }

                    if ((trigger & (1UL << 2)) != 0)
                    {
                        StopBlinkOfInvincible();
                    }
                }
            }
        }

        /// <summary>
        /// 再生中のバフ・デバフの体色変化を順番に適用する.
        /// </summary>
        private void UpdateBuffDebuffBodyColor()
        {
            // For soldiers and hidden objects the countdown is not decremented, so it resumes from
            // the same value once the object is visible again.
            if (this.isSoldier || !this.isVisible)
            {
                return;
            }

            // The wait counts down by frame time; with no active buff it keeps going negative, and
            // any value at or below zero lets the scan below run.
            this.buffFadeWaitDuration -= UnityEngine.Time.deltaTime;

            if (this.buffFadeWaitDuration > 0.0f)
            {
                return;
            }

            // Scans at most one lap of indices 0 to 5 starting from the saved position;
            // allConditionCaches is empty until InitStateEffect fills it.
            int initIndex = this.buffDebuffPlayIndex;
            do
            {
                if (this.allConditionCaches[this.buffDebuffPlayIndex].IsPlaying() &&
                    this.allConditionCaches[this.buffDebuffPlayIndex].IsBuffDebuff())
                {
                    // The first active entry found sets the tint for 2.2 seconds; with attack up
                    // (index 0) and defense down (index 4) active and the index at 0, red is
                    // applied and the index becomes 1, then 2.2 seconds later indices 1 to 3 are
                    // skipped and green is applied at 4, so the two tints alternate.
                    this.SetModelBuffColor(
                        this.allConditionCaches[this.buffDebuffPlayIndex].targetColor, BUFF_WAIT_DURATION,
                        this.allConditionCaches[this.buffDebuffPlayIndex].isAdditional);

                    // The same 2.2 seconds is used as both the tint duration and the wait before
                    // the next scan, and the index moves past the shown entry so the next scan
                    // starts after it.
                    this.buffFadeWaitDuration = BUFF_WAIT_DURATION;
                    this.buffDebuffPlayIndex++;
                    if (this.buffDebuffPlayIndex >= BUFF_DEBUFF_MAX)
                    {
                        this.buffDebuffPlayIndex = 0;
                    }
                    break;
                }
                else
                {
                    // Inactive entries are skipped; if the lap ends without a match the index is
                    // back where it started and the wait stays at or below zero, so the next call
                    // scans again.
                    this.buffDebuffPlayIndex++;
                    if (this.buffDebuffPlayIndex >= BUFF_DEBUFF_MAX)
                    {
                        this.buffDebuffPlayIndex = 0;
                    }
                }
            } while (this.buffDebuffPlayIndex != initIndex);
        }

        /// <summary>
        /// スタン位置の調整
        /// </summary>
        private void UpdateStunEffectPosition()
        {
            // Soldiers and hidden objects do not spin the ring.
            if (this.isSoldier || !this.isVisible)
            {
                return;
            }

            // DisappearStunEffect deactivates the parent, so the ring only turns while it is
            // shown.
            if (this.stunEffectParent != null && this.stunEffectParent.activeSelf)
            {
                // Turns the ring 6 degrees per call, not scaled by frame time, so at 60 calls per
                // second it makes a full turn in one second; the modulo keeps the y angle inside
                // 360.
                this.stunEffectParent.transform.localEulerAngles = new UnityEngine.Vector3(
                    this.stunEffectParent.transform.localEulerAngles.x,
                    (this.stunEffectParent.transform.localEulerAngles.y - 6.0f) % 360.0f,
                    this.stunEffectParent.transform.localEulerAngles.z);
            }
        }

        /// <summary>
        /// SPボーナス表示の更新.
        /// </summary>
        /// <param name="trigger"></param>
        protected virtual void UpdateSpBonus(ulong trigger)
        {
        }

        /// <summary>
        /// 状態異常の付与を行う.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="remainTime">スタンの時のみ参照</param>
        public void AddCondition(int number, float remainTime)
        {
            // Soldiers take no conditions at all, so none of their caches ever become active.
            if (this.isSoldier)
            {
                return;
            }

            // Numbers are 1-based: 8 becomes index 7, the stun entry; 0 or 15 falls outside 0 to
            // 13 and is logged and ignored.
            number--;

            if (number < 0 || CONDITON_STATE_MAX <= number)
            {
                Debug.LogError("Out of range condition effect id.  Error id is " + (number + 1) + ". Max id is " + CONDITON_STATE_MAX);
                return;
            }

            // Only the first application starts visuals; buff/debuff entries start nothing here,
            // since their visuals come from PlayOneShotBuffEffect and the body tint.
            if (!this.allConditionCaches[number].IsPlaying())
            {
                // 新規のみ、ループ再生を開始
                if (!this.allConditionCaches[number].IsBuffDebuff())
                {
                    // Stun is matched by reference; its effects live in stunEffectIds, so the stun
                    // cache's own effectId stays -1 and TryGetPlayingEffectId skips it elsewhere.
                    if (this.allConditionCaches[number] == this.stunCache)
                    {
                        PlayStunEffect(remainTime);
                    }
                    else
                    {
                        int effectId;
                        if (TryPlayLoopConditionEffect(this.allConditionCaches[number].effectName, out effectId))
                        {
                            // The stored ID lets RemoveCondition stop the effect and
                            // Appear/DisappearStateEffects show or hide it.
                            this.allConditionCaches[number].SetPlayingEffectId(effectId);
                        }
                    }
                }

                // Marked as playing for buff entries too, which is what the tint rotation checks.
                this.allConditionCaches[number].Play();
            }
            else
            {
                // Re-applying an active condition only matters for stun, where remainTime resizes
                // the ring; for every other number it does nothing.
                if (this.allConditionCaches[number] == this.stunCache)
                {
                    UpdateStunEffect(remainTime);
                }
            }
        }

        /// <summary>
        /// 状態異常の削除を行う.
        /// </summary>
        /// <param name="number"></param>
        public void RemoveCondition(int number)
        {
            // Soldiers never hold conditions, so there is nothing to remove.
            if (this.isSoldier)
            {
                return;
            }

            number--;

            // An out-of-range number is ignored silently here, whereas AddCondition logs it.
            if (number < 0 || CONDITON_STATE_MAX <= number)
            {
                return;
            }

            // Only active status conditions have effects to stop; buff entries are just cleared
            // below.
            if (this.allConditionCaches[number].IsPlaying() &&
                !this.allConditionCaches[number].IsBuffDebuff())
            {
                if (this.allConditionCaches[number] == this.stunCache)
                {
                    StopStunEffect();
                }
                else
                {
                    int effectId;
                    if (this.allConditionCaches[number].TryGetPlayingEffectId(out effectId))
                    {
                        StopLoopConditionEffect(effectId);
                    }
                }
            }

            // Cleared whether or not it was active, so AddCondition can start the entry again
            // later.
            this.allConditionCaches[number].Clear();
        }

        /// <summary>
        /// スタンエフェクトを再生する.
        /// </summary>
        /// <param name="remainTime"></param>
        public void PlayStunEffect(float remainTime)
        {
            // The count is remainTime rounded up, capped at 5: 2.3 gives three effects on anchors
            // 1 to 3, 7.0 gives five, and zero or less gives none.
            int stunEffectCount = UnityEngine.Mathf.Min(UnityEngine.Mathf.CeilToInt(remainTime), 5);
            for (int i = 1; i <= stunEffectCount; i++)
            {
                int effectId = this.GetEffectPlayer().PlayEffect(this.stunCache.effectName, false, this.buffEffectScale);
                this.stunEffectIds.Add(effectId);

                // Effects created while off the map start hidden; AppearStunEffect shows them
                // later by ID.
                if (!this.isVisible)
                {
                    this.GetEffectPlayer().HideEffect(effectId);
                }

                // The loop counter picks the anchor, so the effects fill anchors from 1 upward.
                SetParentOfStunEffect(effectId, i);
            }
        }

        /// <summary>
        /// EffectのTransform親設定
        /// </summary>
        /// <param name="effectId"></param>
        /// <param name="i"></param>
        private void SetParentOfStunEffect(int effectId, int i)
        {
            Effect effectObject;
            UnityEngine.GameObject pointObject;

            // The effect is reparented only if the effect player still holds it and an anchor
            // exists for i; i outside 1 to 5 leaves it where it is. stunEffectPoints is built by
            // InitStateEffect, which must have run first.
            if(this.GetEffectPlayer().TryGetPlayingEffect(effectId, out effectObject) &&
                this.stunEffectPoints.TryGetValue(i, out pointObject) )
            {
                // Zeroing the local transform snaps the effect onto its anchor so it moves with
                // the spinning ring.
                effectObject.transform.SetParent(pointObject.transform);
                effectObject.transform.localPosition = UnityEngine.Vector3.zero;
                effectObject.transform.localRotation = UnityEngine.Quaternion.identity;
                effectObject.transform.localScale = UnityEngine.Vector3.one;
            }
        }

        /// <summary>
        /// スタンエフェクトの更新.
        /// </summary>
        /// <param name="remainTime"></param>
        public void UpdateStunEffect(float remainTime)
        {
            // remainTime rounded up is the wanted count; it is compared with how many stun effects
            // are tracked now.
            int stunEffectNewCount = UnityEngine.Mathf.CeilToInt(remainTime);
            int stunEffetcOldCount = this.stunEffectIds.Count;

            // 新しい方が大きい場合は新たに作成
            if (stunEffectNewCount > stunEffetcOldCount)
            {
                // Growing continues from the next free anchor: with 2 tracked and remainTime 4.1
                // the target is 5, so anchors 3, 4 and 5 get new effects; because of the cap of 5,
                // a target of 7 with 5 tracked adds nothing.
                int startIndex = this.stunEffectIds.Count + 1;
                int stunEffectIterateCount = UnityEngine.Mathf.Min(stunEffectNewCount, 5);
                for (int i = startIndex; i <= stunEffectIterateCount; i++)
                {
                    int effectId = this.GetEffectPlayer().PlayEffect(this.stunCache.effectName, false, this.buffEffectScale);
                    this.stunEffectIds.Add(effectId);

                    if (!this.isVisible)
                    {
                        this.GetEffectPlayer().HideEffect(effectId);
                    }

                    SetParentOfStunEffect(effectId, i);
                }
            }
            else if (stunEffectNewCount < stunEffetcOldCount)
            {
                // Shrinking always keeps at least one: with 5 tracked and remainTime 1.5 the
                // target is 2, so entries 5, 4 and 3 are removed; remainTime 0 still leaves one.
                int stunEffectIterateCount = UnityEngine.Mathf.Max(stunEffectNewCount, 1);
                int stunEffectMaxCount = this.stunEffectIds.Count;

                for (int i = stunEffectMaxCount; i > stunEffectIterateCount; i--)
                {
                    string effectName = this.stunCache.effectName;
                    // Entries are taken from the end, so the remaining list positions and their
                    // anchor numbers stay lined up.
                    int removeEffectId = this.stunEffectIds[i - 1];

                    // 不要な既存エフェクトは削除.
                    this.GetEffectPlayer().StopEffect(removeEffectId);

                    if (this.isVisible)
                    {
                        // When visible, an "_end" variant plays on the same anchor as the removed
                        // effect; its ID is not tracked.
                        int clearEffectId = this.GetEffectPlayer().PlayEffect(effectName + "_end", false, this.buffEffectScale);

                        SetParentOfStunEffect(clearEffectId, i);
                    }

                    // Removes the stopped ID by value from the list.
                    this.stunEffectIds.Remove(removeEffectId);
                }
            }
        }

        /// <summary>
        /// スタンエフェクトを停止する.
        /// </summary>
        public void StopStunEffect()
        {
            // Each tracked effect is stopped and, when visible, replaced by an "_end" effect on
            // the same anchor; clearing the list afterwards makes the next PlayStunEffect start
            // again from anchor 1.
            for (int i = 1; i <= stunEffectIds.Count; i++)
            {
                string effectName = this.stunCache.effectName;

                this.GetEffectPlayer().StopEffect(this.stunEffectIds[i - 1]);

                if (this.isVisible)
                {
                    int clearEffectId = this.GetEffectPlayer().PlayEffect(effectName + "_end", false, this.buffEffectScale);

                    SetParentOfStunEffect(clearEffectId, i);
                }
            }

            this.stunEffectIds.Clear();
        }

        /// <summary>
        /// スタンエフェクトを表示
        /// </summary>
        private void AppearStunEffect()
        {
            // Reactivating the parent brings back the spinning ring before each tracked effect is
            // shown again by ID.
            if (this.stunEffectParent != null && !this.stunEffectParent.activeSelf)
            {
                this.stunEffectParent.SetActive(true);
            }

            foreach (int effectId in this.stunEffectIds)
            {
                this.GetEffectPlayer().ShowEffect(effectId);
            }
        }

        /// <summary>
        /// スタンエフェクトを非表示
        /// </summary>
        private void DisappearStunEffect()
        {
            // Deactivating the parent also stops UpdateStunEffectPosition from turning it.
            if (this.stunEffectParent != null && this.stunEffectParent.activeSelf)
            {
                this.stunEffectParent.SetActive(false);
            }

            foreach (int effectId in this.stunEffectIds)
            {
                this.GetEffectPlayer().HideEffect(effectId);
            }
        }

        /// <summary>
        /// ループタイプのエフェクト再生.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="effectId"></param>
        /// <returns></returns>
        private bool TryPlayLoopConditionEffect(string name, out int effectId)
        {
            // Started hidden when off the map so AppearStateEffects can show it later by its
            // stored ID.
            effectId = this.GetEffectPlayer().PlayEffect(name, false, this.buffEffectScale);

            if (!this.isVisible)
            {
                this.GetEffectPlayer().HideEffect(effectId);
            }

            // Returns true in every case, so AddCondition stores every ID it gets back.
            return true;
        }

        /// <summary>
        /// ループタイプのエフェクト停止 .
        /// </summary>
        /// <param name="effectId"></param>
        private void StopLoopConditionEffect(int effectId)
        {
            // Used by RemoveCondition with the ID stored when the condition began.
            this.GetEffectPlayer().StopEffect(effectId);
        }

        /// <summary>
        /// ワンショットのバフ・デバフエフェクト再生。
        /// </summary>
        /// <param name="number"></param>
        public void PlayOneShotBuffEffect(int number)
        {
            // Nothing is played while off the map, so no ID is stored then.
            if (!this.isVisible)
            {
                return;
            }

            number--;

            if (number < 0 || CONDITON_STATE_MAX <= number)
            {
                return;
            }

            // Non-buff numbers are ignored here; the stored ID lets DisappearStateEffects stop the
            // one-shot effect.
            if (this.allConditionCaches[number].IsBuffDebuff())
            {
                int effectId = this.GetEffectPlayer().PlayEffect(this.allConditionCaches[number].effectName, false, this.buffEffectScale);
                this.allConditionCaches[number].SetPlayingEffectId(effectId);
            }
        }

        /// <summary>
        /// 単発再生のエフェクト.
        /// </summary>
        /// <param name="name"></param>
        private int PlayOneShotFTMeshEffect(string name)
        {
            // Returns -1 when not visible; the callers in this class ignore the return value.
            if (!this.isVisible)
            {
                return -1;
            }

            int effectId = -1;

            effectId = this.GetEffectPlayer().PlayFTMeshEffect(name, this.buffEffectScale, false);

            return effectId;
        }

        /// <summary>
        /// 状態異常エフェクトを表示する.
        /// </summary>
        public void AppearStateEffects()
        {
            // Soldiers have no condition effects to show.
            if (this.isSoldier)
            {
                return;
            }

            // Only status conditions with a stored ID above zero are shown again; buff one-shots
            // are skipped because they were stopped, not hidden, on disappear, and stun is handled
            // by AppearStunEffect.
            for (int i = this.allConditionCaches.Length - 1; i >= 0; i--)
            {
                int effectId;
                if (!this.allConditionCaches[i].IsBuffDebuff() && this.allConditionCaches[i].TryGetPlayingEffectId(out effectId))
                {
                    this.GetEffectPlayer().ShowEffect(effectId);
                }
            }

            AppearStunEffect();
        }

        /// <summary>
        /// バフ・デバフ、状態異常エフェクトを非表示にする.
        /// </summary>
        public void DisappearStateEffects()
        {
            if (this.isSoldier)
            {
                return;
            }

            for (int i = this.allConditionCaches.Length - 1; i >= 0; i--)
            {
                int effectId;
                if (this.allConditionCaches[i].TryGetPlayingEffectId(out effectId))
                {
                    // Buff entries only have an ID when PlayOneShotBuffEffect stored one.
                    if (this.allConditionCaches[i].IsBuffDebuff())
                    {
                        // バフ・デバフにのときの再生はワンショットを想定のため、停止に移行.
                        this.GetEffectPlayer().StopEffect(effectId);
                    }
                    else
                    {
                        // Looping status effects are hidden rather than stopped so
                        // AppearStateEffects can show them again.
                        this.GetEffectPlayer().HideEffect(effectId);
                    }
                }
            }

            DisappearStunEffect();
        }

        /// <summary>
        /// 巻き戻しスキップ.
        /// </summary>
        /// <returns></returns>
        public bool IsSkipBackAnimation()
        {
            // With a stored value of 5 (bits 0 and 2), skip-back and resume are true and pause is
            // false.
            return ((this.animationTriggerHistroy & BIT_ANIME_SKIP_BACK) != 0);
        }

        /// <summary>
        /// 停止.
        /// </summary>
        /// <returns></returns>
        public bool IsPauseAnimation()
        {
            return ((this.animationTriggerHistroy & BIT_ANIME_STOP) != 0);
        }

        /// <summary>
        /// 再開.
        /// </summary>
        /// <returns></returns>
        public bool IsResumeAnimation()
        {
            return ((this.animationTriggerHistroy & BIT_ANIME_RESUME) != 0);
        }

        /// <summary>
        /// モーション再生速度の倍率を変更.
        /// </summary>
        /// <param name="ratio"></param>
        public virtual void ChangeMotionSpeedRatio(float ratio)
        {
        }

        /// <summary>
        /// モーション再生速度の倍率を再設定.
        /// </summary>
        public virtual void ResetMotionSpeedRatio()
        {
        }

        /// <summary>
        /// 巨大ボスかどうか.
        /// </summary>
        /// <returns></returns>
        public virtual bool IsHugeBoss()
        {
            return false;
        }

        /// <summary>
        /// モデルの点滅.
        /// </summary>
        /// <param name="color"></param>
        public virtual void FlashModel(UnityEngine.Color color)
        {
        }

        /// <summary>
        /// 状態異常状態の取得.
        /// </summary>
        /// <returns></returns>
        public ulong GetConditionState()
        {
            // Returns the raw effect trigger bits as last stored, not the playing flags of the
            // caches.
            return this.effectTriggerHistroy;
        }

        /// <summary>
        /// 混乱状態かどうか.
        /// </summary>
        public bool EnableConfuse()
        {
            // Both queries are false while the object is not visible, even if the condition is
            // still active.
            return this.isVisible && this.confusitionCache.IsPlaying();
        }

        /// <summary>
        /// 恐怖状態かどうか.
        /// </summary>
        public bool IsFear()
        {
            return this.isVisible && this.fearCache.IsPlaying();
        }

        /// <summary>
        /// 状態異常状態へ付与の状態.
        /// </summary>
        public class ConditionCache
        {
            // エフェクトの名称
            public string effectName;

            // Buff Debuffのカラー設定
            public UnityEngine.Color targetColor;

            // Buff Debuffの色を加算で適用するか
            public bool isAdditional;

            // Buff Debuff状態判別用フラグ
            private bool isBuffDebuff;

            // 再生中かどうか
            private bool isPlay;

            // 再生中のエフェクトのID
            public int effectId = -1;

            /// <summary>
            /// 状態異常用の初期化.
            /// </summary>
            /// <param name="eName"></param>
            public ConditionCache(string eName)
            {
                // Status entries keep the default color and a false additive flag; the tint
                // rotation never reads them because it only looks at buff/debuff entries.
                this.effectName = eName;
                this.isBuffDebuff = false;
            }

            /// <summary>
            /// BuffDebuff状態のエフェクトを初期化する.
            /// </summary>
            /// <param name="eName"></param>
            /// <param name="targetCol"></param>
            /// <param name="additional"></param>
            public ConditionCache(string eName, UnityEngine.Color targetCol, bool additional)
            {
                // Only this constructor marks an entry as buff/debuff, which decides whether it
                // gets a tint or a looping effect.
                this.effectName = eName;
                this.targetColor = targetCol;
                this.isAdditional = additional;
                this.isBuffDebuff = true;
            }

            /// <summary>
            /// Buff・Debuff状態定義の取得.
            /// </summary>
            /// <returns></returns>
            public bool IsBuffDebuff()
            {
                return this.isBuffDebuff;
            }

            /// <summary>
            /// 再生中IDを設定する.
            /// </summary>
            /// <param name="id"></param>
            public void SetPlayingEffectId(int id)
            {
                // Overwrites any earlier ID without stopping it.
                this.effectId = id;
            }

            /// <summary>
            /// 再生中IDを返却する.
            /// </summary>
            /// <param name="id"></param>
            public bool TryGetPlayingEffectId(out int id)
            {
                // Any ID at or below zero counts as none, so the -1 set by Clear and the field
                // initializer reads as no effect; an ID of 0 would also be treated as none.
                id = this.effectId;
                return id > 0;
            }

            /// <summary>
            /// 再生中か返却する.
            /// </summary>
            public bool IsPlaying()
            {
                return this.isPlay;
            }

            /// <summary>
            /// 再生実施.
            /// </summary>
            public void Play()
            {
                // Only sets the flag; the effect itself is started by the caller.
                this.isPlay = true;
            }

            /// <summary>
            /// 停止する（Buff・Debuffは自然消滅でStopはなし）.
            /// </summary>
            public void Clear()
            {
                // Resets only the flags; no effect is stopped here, so RemoveCondition stops the
                // effect before calling this.
                this.isPlay = false;
                this.effectId = -1;
            }
        }

        /// <summary>
        /// ゲームオブジェクト削除
        /// </summary>
        /// <param name="obj"></param>
        public static void GameObjectDestroy(Jalsato.Ville.FTMesh obj)
        {
            // A null argument is ignored.
            if (obj != null)
            {
                obj.Destroy();
            }
        }

        /// <summary>
        /// グリッド座標と対象のグリッド座標から角度を取得.
        /// </summary>
        /// <param name="gridPosition"></param>
        /// <param name="gridTargetPosition"></param>
        /// <returns></returns>
        public static float GetAngleByGridPosition(UnityEngine.Vector3 gridPosition, UnityEngine.Vector3 gridTargetPosition)
        {
            var diff = gridTargetPosition - gridPosition;
            // Atan2 of the grid difference in degrees lies in (-180, 180]: a difference of (1, 0)
            // gives 0, (0, -1) gives -90, (-1, -1) gives -135.
            float target = UnityEngine.Mathf.Atan2(diff.y, diff.x) * (180.0f / UnityEngine.Mathf.PI);

            // 135度ずらし、負の角度は0～360度に収める.
            var result = target + 135.0f;
            // Adding 135 gives at least -45, so the loop runs at most once and the result lies in
            // [0, 360): (1, 0) gives 135, (0, -1) gives 45, (-1, -1) gives 0, (-1, 0) gives 315.
            while (result < 0.0f)
            {
                result += 360.0f;
            }
            return result;
        }

        /// <summary>
        /// フィールドオブジェクトの現在座標と対象フィールドオブジェクトの座標から角度を取得.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public static float GetAngleByWorldPosition(UnityEngine.Vector3 position, UnityEngine.Vector3 target)
        {
            // Angles are measured from the -y direction in the x-y plane; z is ignored.
            var unityForward = new UnityEngine.Vector2(0, -1);
            var targetVec = new UnityEngine.Vector2(target.x - position.x, target.y - position.y);

            var angle = UnityEngine.Vector2.Angle(unityForward, targetVec);
            // Vector2.Angle returns an unsigned 0 to 180, and the cross product's z equals
            // targetVec.x, so its sign picks the side: a target at +x gives 90, at -x gives 360 -
            // 90 = 270, at +y gives 180.
            var cross = UnityEngine.Vector3.Cross(
                new UnityEngine.Vector3(unityForward.x, unityForward.y, 0),
                new UnityEngine.Vector3(targetVec.x, targetVec.y, 0));
            if (cross.z < 0) angle = 360 - angle;
            return angle;
        }
    }
}
