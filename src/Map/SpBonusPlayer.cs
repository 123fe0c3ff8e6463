/*
 * Drives the bonus pickup effect. Each spawned effect is launched upward from a point and bounces
 * under gravity. It is then drawn into the controlled character and rides on it briefly before
 * being stopped. This is a plain class, so its owner must call Update every frame with the
 * character. Play spawns effects through GlobalEffectPlayer and tracks each one in effectsInfo
 * under the returned id. Update moves each tracked effect through the Showing, Absorbing and
 * Arrived states, flashes the character and plays a sound on arrival, and removes finished entries
 * after the loop. playingCount counts live effects and thins out new bursts when many are already
 * playing.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Ville;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// SPボーナスエフェクト再生クラス
    /// </summary>
    public class SpBonusPlayer
    {
        #region 定数群
        private static readonly Color flashAddColor = new Color(0.39f, 0.19f, 0.0f, 1.0f);  // フラッシュ色
        private static readonly Vector3 acceleration = new Vector3(0, -25, 0);      // 加速度
        /// <summary>
        /// Each effect's absorption is timed to end about this many seconds after spawn;
        /// durationList spreads this in 0.1 s steps.
        /// </summary>
        private const float DURATION_BASE = 1.8f;       // キャラ取得までの時間
        private const float DURATION_OFFSET1 = 0.1f;    // キャラ取得までの時間オフセット
        /// <summary>
        /// Besides its timing role, this 0.2 is also the bounce speed at or below which an effect
        /// stops bouncing.
        /// </summary>
        private const float DURATION_OFFSET2 = 0.2f;    // キャラ取得までの時間オフセット２
        private const int THRESHOLD_NUMBER1 = 20;       // 同時発生数閾値１：以下の場合は2回目以降はほぼ同じ位置になるよう調整する
        private const int THRESHOLD_NUMBER2 = 40;       // 同時発生数閾値２：以下の場合は2回目以降はほぼ同じ位置になるよう調整する
        private const int THRESHOLD_NUMBER1_SAVE = 10;       // 同時発生数閾値１：以下の場合は2回目以降はほぼ同じ位置になるよう調整する
        private const int THRESHOLD_NUMBER2_SAVE = 20;       // 同時発生数閾値２：以下の場合は2回目以降はほぼ同じ位置になるよう調整する
        private const int SAVE_DROP_MAX_NUMBER = 3;       // 同時ドロップ上限数
        private const float COEF_OF_RESTITUTION = 0.35f;    // 反発係数
        private const float SCATTER_LIMIT_TIME = 1.45f;     // 散らばりが収まる時間
        private const float STAY_TIME = 1.5f;               // 停滞時間
        private const float ARRIVED_OFFSET_Y = 0.45f;       // 氷描画位置調整値（y）
        private const float SCATTED_OFFSET_Y = 0.6f;        // 氷飛び散り見た目位置調整値（y）
        #endregion
        #region プロパティ
        private int playingCount;                               // 再生中数
        private Vector3 controlPlayerPosition;                  // 操作キャラ位置
        /// <summary>
        /// Keyed by the id from GlobalEffectPlayer.PlayEffect; entries are added in Play and
        /// removed only in Update after the Arrived stay.
        /// </summary>
        private Dictionary<int, SpBonusEffectInfo> effectsInfo = new Dictionary<int, SpBonusEffectInfo>(); // エフェクト情報
        private float[] durationList;                           // 到達時間リスト
        private int setCount = 5;
        #endregion

        #region メソッド
        public SpBonusPlayer()
        {
            // Target times 1.8, 1.7, 1.9, 1.6 and 2.0 s, used in turn by the effects of one burst
            // so that they arrive slightly apart.
            this.durationList = new float[]
            {
                DURATION_BASE,
                DURATION_BASE - DURATION_OFFSET1,
                DURATION_BASE + DURATION_OFFSET1,
                DURATION_BASE - DURATION_OFFSET1 * 2,
                DURATION_BASE + DURATION_OFFSET1 * 2,
            };
            this.setCount = this.durationList.Length;
            this.playingCount = 0;
        }
        /// <summary>
        /// 廃棄処理
        /// </summary>
        public void Destroy()
        {
            if (this.effectsInfo == null || this.effectsInfo.Count <= 0)
            { return; }
            // Only stops the effects; the dictionary entries and playingCount are left as they
            // are.
            foreach (var info in this.effectsInfo)
            {
                GlobalEffectPlayer.SharedInstance().StopEffect(info.Key);
            }
        }
        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update(FieldObject player)
        {
            // While paused no elapsed time is added, so every effect freezes in place.
            if (OverallEffect.SharedInstance().IsPause())
            {
                return;
            }
            if (player != null)
            {
                var pos = player.GetGameObject().transform.position;
                // The target is 0.45 above the character's transform; with a null player, the last
                // known target is kept (zero before any).
                pos.y += SpBonusPlayer.ARRIVED_OFFSET_Y;
                this.controlPlayerPosition = pos;
            }
            // Finished ids are collected and removed after the loop, because removing from a
            // Dictionary while enumerating it throws.
            HashSet<int> deletedIDSet = new HashSet<int>();
            var delta = Time.deltaTime;
            foreach (var info in this.effectsInfo)
            {
                info.Value.elapsedTime += delta;
                info.Value.globalElapsedTime += delta;
                switch (info.Value.state)
                {
                    case State.Showing:
                        {
                            // 位置更新
                            var offset = info.Value.initialVelocity * info.Value.elapsedTime + 0.5f * acceleration * info.Value.elapsedTime * info.Value.elapsedTime;
                            // Ground is reached when the effect falls back to its bounce start
                            // height; the first launch starts 0.6 above the spawn point, and later
                            // bounces start from y = 0.
                            if (offset.y <= 0)
                            {
                                // 地面と接触
                                var velocity_y = info.Value.initialVelocity.y * COEF_OF_RESTITUTION;
                                info.Value.initialVelocity = new Vector3(info.Value.initialVelocity.x, velocity_y, info.Value.initialVelocity.z);
                                info.Value.from += offset;
                                // The landing point snaps to world y = 0, and the next bounce
                                // starts from there with elapsedTime reset.
                                info.Value.from.y = 0;
                                offset = Vector3.zero;
                                info.Value.elapsedTime = 0;
                                if (velocity_y <= DURATION_OFFSET2 || info.Value.globalElapsedTime >= SCATTER_LIMIT_TIME)
                                {
                                    InitAbsorbing(info.Value);
                                }
                            }
                            info.Value.effect.transform.position = info.Value.from + offset;
                        }
                        break;
                    case State.Absorbing:
                        {
                            // 吸い込み中
                            var ratio = Mathf.Clamp01(info.Value.elapsedTime / info.Value.abortTime);
                            // Because the start is the previous frame's position, each frame eases
                            // from where the effect is toward where the character is now, so it
                            // follows a moving character and lands exactly on it at ratio 1.
                            var pos = InExp(info.Value.prevPosition, this.controlPlayerPosition, ratio);
                            info.Value.effect.transform.position = pos;
                            info.Value.prevPosition = pos;
                            if (ratio >= 1)
                            {
                                // コントローラーキャラに到着
                                if (player != null)
                                {
                                    player.FlashModel(SpBonusPlayer.flashAddColor);
                                    // Only the first effect of each Play burst carries the sound
                                    // flag, so a burst plays the sound once.
                                    if (info.Value.isPlaySound)
                                    {
                                        NoranecoSoundEngine.GetInstance().Play("se_battle_sp_bonus_drain", false, 0.5f);
                                    }
                                }
                                InitArrived(info.Value);
                            }
                        }
                        break;
                    case State.Arrived:
                        {
                            // 氷の停滞時間
                            info.Value.effect.transform.position = this.controlPlayerPosition;
                            if (info.Value.elapsedTime >= SpBonusPlayer.STAY_TIME)
                            {
                                // エフェクトを削除リストに登録
                                GlobalEffectPlayer.SharedInstance().StopEffect(info.Key);
                                deletedIDSet.Add(info.Key);
                                --this.playingCount;
                            }
                        }
                        break;
                }
            }
            // 削除リストにあるエフェクトを削除する
            foreach (var id in deletedIDSet)
            {
                if (this.effectsInfo.ContainsKey(id))
                {
                    this.effectsInfo.Remove(id);
                }
            }
        }
        /// <summary>
        /// ボーナスエフェクト再生
        /// </summary>
        public void Play(Vector3 pos, int num, bool fixedNumber)
        {
            // Burst size limits; energy saving or a small-memory device lowers them to 10 and 20
            // and caps the request at 3 effects.
            int THRESHOLD1 = THRESHOLD_NUMBER1;
            int THRESHOLD2 = THRESHOLD_NUMBER2;
            if(Settings.SharedInstance().AllowedEnegySave() || ClientCapability.IsMemorySizeSmall())
            {
                THRESHOLD1 = THRESHOLD_NUMBER1_SAVE;
                THRESHOLD2 = THRESHOLD_NUMBER2_SAVE;
                num = Mathf.Min(num, SAVE_DROP_MAX_NUMBER);
            }

            // fixedNumber skips only the load-based thinning below, not the energy-saving cap.
            // With normal limits and 25 effects playing, a request for 5 becomes 2; at 40 or more
            // playing it becomes 1.
            if (fixedNumber == false)
            {
                if (this.playingCount >= THRESHOLD2)
                {
                    num = 1;
                }
                else if (this.playingCount >= THRESHOLD1)
                {
                    num = 2;
                }
            }
            for (var i = 0; i < num; i++)
            {
                // Effects past the fifth reuse the target times cyclically; a num of zero or less
                // spawns nothing.
                this.Play(pos, this.durationList[i % this.setCount], i == 0);
            }
        }
        private void Play(Vector3 pos, float abortEndTime, bool playSound)
        {
            var id = GlobalEffectPlayer.SharedInstance().PlayEffect("eff_a_skill_bonus");
            Effect effect;
            // If the effect is not found as playing, nothing is tracked and playingCount stays
            // unchanged.
            if (GlobalEffectPlayer.SharedInstance().TryGetPlayingEffect(id, out effect))
            {
                SpBonusEffectInfo info = new SpBonusEffectInfo();
                info.effect = effect.gameObject;

                pos.y += SpBonusPlayer.SCATTED_OFFSET_Y;
                info.from = pos;

                float max_w = 1.50f;
                float max_h = 11.0f;
                var w_x = Random.Range(-1 * max_w, max_w);
                // Launch speed is 8 to 11 upward and up to ±1.5 sideways on x and z.
                var h_y = Random.Range(max_h - 3.0f, max_h);
                var w_z = Random.Range(-1 * max_w, max_w);
                info.initialVelocity = new Vector3(w_x, h_y, w_z);
                info.elapsedTime = 0.0f;
                info.globalElapsedTime = 0.0f;
                info.abortEndTime = abortEndTime;
                info.state = State.Showing;
                info.isPlaySound = playSound;

                this.effectsInfo[id] = info;
                ++this.playingCount;
            }
        }
        private void InitAbsorbing(SpBonusEffectInfo info)
        {
            info.prevPosition = info.effect.transform.position;
            info.elapsedTime = 0.0f;
            // This is an absolute difference, so an effect still bouncing past its target time
            // still gets a positive span; stopping at the 1.45 s limit with a target of 1.8 gives
            // 0.35 s to reach the character.
            info.abortTime = Mathf.Abs(info.abortEndTime - info.globalElapsedTime);
            info.state = State.Absorbing;
        }
        private void InitArrived(SpBonusEffectInfo info)
        {
            info.elapsedTime = 0.0f;
            info.state = State.Arrived;
        }
        private Vector3 InExp(Vector3 start, Vector3 end, float val)
        {
            // Ease-in: start + (end − start)·2^(10(val − 1)); val 0.5 covers 2^-5, about 3% of the
            // gap, and val 0 gives about 0.001 rather than exactly 0.
            return (end - start) * Mathf.Pow(2, 10 * (val / 1 - 1)) + start;
        }
        private Vector3 OutExp(Vector3 start, Vector3 end, float val)
        {
            return (end - start) * (-Mathf.Pow(2, -10 * val / 1) + 1) + start;
        }
        #endregion

        public enum State
        {
            Showing = 0,    // 散らばり中
            Absorbing = 1,  // 吸い込み中
            Arrived = 2,    // 吸い込み終了（停滞時間）
        }

        /// <summary>
        /// One record per spawned effect; because it is a class, Update can change its fields
        /// through info.Value while enumerating the dictionary.
        /// </summary>
        public class SpBonusEffectInfo
        {
            #region スコープ/インスタンス
            public GameObject effect;       // 対象
            public State state;             // 状態
            public float globalElapsedTime; // 再生開始からの経過時間
            public float elapsedTime;       // 状態スタートからの経過時間
            public Vector3 initialVelocity; // 初速度（Showingで使用）
            public Vector3 from;            // 開始位置
            public float abortTime;         // 吸い込み時間
            public Vector3 prevPosition;    // 直前の位置
            public Vector3 abortPosition;   // 吸い込み位置
            /// <summary>
            /// Target time since spawn at which absorption should end, taken from durationList.
            /// </summary>
            public float abortEndTime;      // 吸い込み Show の最終時間
            public bool isPlaySound;        // 同時に音を鳴らすか
            #endregion
        }
    }
}
