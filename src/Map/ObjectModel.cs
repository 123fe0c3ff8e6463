/*
 * Base for map objects that carry an EffectPlayer and react to events embedded in motions.
 * TriggerPlay receives a command text, and PlayFunc splits it into "/"-separated segments and
 * dispatches each by its key. Particle, target-particle and bullet requests are only queued in
 * triggerPlayQueue and run later when UpdateTriggerAction drains the queue, while shake, fade,
 * flash and performance effects run at once and sound, voice and afterimage go to virtual hooks
 * that are empty here. The disableMotionEffectEvent flag is checked when a trigger enters and
 * again by the queued Play methods when they run. The IHasEffectModel members supply defaults: no
 * collider, the object itself as every part, the map root as root, and unit scale.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    public class ObjectModel : BaseModel, IHasEffectModel
    {
        /// <summary>
        /// May be null; every use in this class checks it first, so calls on an object without a
        /// player do nothing.
        /// </summary>
        protected EffectPlayer                  effectPlayer;                   // エフェクト
        protected bool isPlayersModel;

        /// <summary>
        /// Pairs of (action, argument) filled by TriggerPlayEffect, TriggerPlayTargetEffect and
        /// TriggerPlayBullet, and emptied in order by UpdateTriggerAction.
        /// </summary>
        protected Queue<Tuple<System.Action<string>, string>> triggerPlayQueue = new Queue<Tuple<System.Action<string>, string>>();

        //--------------------------------------------------
        #region モーションエフェクトのイベント
        //--------------------------------------------------
        protected bool disableMotionEffectEvent { get; private set; }

        /// <summary>
        /// モーションエフェクトを止める
        /// </summary>
        protected void StopMotionEffect()
        {
            if (effectPlayer != null)
            {
                effectPlayer.StopMotionEffect();
            }
        }
        /// <summary>
        /// モーション以外のモーション関連エフェクトのイベントを発生するようにする
        /// </summary>
        public virtual void EnableMotionEvent()
        {
            // The base version only toggles the effect events; subclasses can override it to
            // toggle more.
            EnableMotionEffectEvent();
        }
        /// <summary>
        /// モーション以外のモーション関連エフェクトのイベントを発生しないようにする
        /// </summary>
        public virtual void DisableMotionEvent()
        {
            DisableMotionEffectEvent();
        }
        /// <summary>
        /// モーションエフェクトのイベントを発生するようにする
        /// </summary>
        public void EnableMotionEffectEvent()
        {
            // The flag and the EffectPlayer's own trigger-play switch are changed together so that
            // both stay in step.
            disableMotionEffectEvent = false;

            if (effectPlayer != null)
            {
                effectPlayer.EnableTriggerPlay();
            }
        }
        /// <summary>
        /// モーションエフェクトのイベントを発生しないようにする。
        /// </summary>
        public void DisableMotionEffectEvent()
        {
            disableMotionEffectEvent = true;

            if (effectPlayer != null)
            {
                effectPlayer.DisableTriggerPlay();
            }
        }
        /// <summary>
        /// 全てのエフェクトを一時停止させる
        /// </summary>
        public virtual void PauseAllEffect()
        {
            if (effectPlayer != null)
            {
                effectPlayer.PauseAllEffects();
            }
        }
        /// <summary>
        /// 全てのエフェクトを再開させる
        /// </summary>
        public virtual void ResumeAllEffect()
        {
            if (effectPlayer != null)
            {
                effectPlayer.ResumeAllEffects();
            }
        }
        /// <summary>
        /// モーションエフェクトを一時停止させる
        /// </summary>
        public virtual void PauseMotionEffect()
        {
            if (effectPlayer != null)
            {
                effectPlayer.PauseMotionEffects();
            }
        }
        /// <summary>
        /// モーションエフェクトを再開させる
        /// </summary>
        public virtual void ResumeMotionEffect()
        {
            if (effectPlayer != null)
            {
                effectPlayer.ResumeMotionEffects();
            }
        }
        /// <summary>
        /// TriggerPlayでエフェクトを再生する
        /// </summary>
        public void UpdateTriggerAction()
        {
            // Runs everything queued since the last call, in the order it was added.
            if (triggerPlayQueue != null && triggerPlayQueue.Count > 0)
            {
                while (triggerPlayQueue.Count > 0)
                {
                    // Queueにsetされている関数をpopで取得し順時実行していく(ここでアニメーションのフレームは飛ばない)
                    Tuple<System.Action<string>, string> t = triggerPlayQueue.Dequeue();
                    // An entry with no action or an empty argument is still removed from the
                    // queue, but it is not run.
                    if (t.Item1 != null && !string.IsNullOrEmpty(t.Item2))
                    {
                        // The queued Play methods check the destroyed and disabled state again
                        // here, so disabling between queueing and draining drops the request.
                        t.Item1(t.Item2);
                    }
                }
            }
        }
        #endregion

        //--------------------------------------------------
        #region モーションに埋め込まれている再生
        //--------------------------------------------------
        /// <summary>
        /// モーションに埋め込んでいるエフェクトを呼び出す処理
        /// </summary>
        /// <param name="value">"[略称]:[詳細]"形式のテキスト。複数の場合は"/"区切りで繋げて書く</param>
        public virtual void TriggerPlay(string value)
        {
            // While events are disabled the whole command text is ignored, and none of its
            // segments is parsed.
            if (disableMotionEffectEvent)
            {
                return;
            }

            PlayFunc(value);
        }
        /// <summary>
        /// モーションに埋め込んでいるパーティクル再生処理
        /// </summary>
        /// <param name="assetName">アセット名</param>
        public void TriggerPlayEffect(string assetName)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }

            // Nothing plays yet; the effect starts only when UpdateTriggerAction next drains the
            // queue.
            triggerPlayQueue.Enqueue(new Tuple<System.Action<string>, string>(PlayEffect, assetName));
        }
        /// <summary>
        /// モーションに埋め込んでいるターゲットパーティクル再生処理
        /// </summary>
        /// <param name="assetName">アセット名</param>
        public void TriggerPlayTargetEffect(string assetName)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }

            triggerPlayQueue.Enqueue(new Tuple<System.Action<string>, string>(PlayTargetEffect, assetName));
        }
        /// <summary>
        /// モーションに埋め込んでいる弾発射処理
        /// </summary>
        /// <param name="assetName">アセット名</param>
        public void TriggerPlayBullet(string assetName)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }

            triggerPlayQueue.Enqueue(new Tuple<System.Action<string>, string>(PlayBullet, assetName));
        }
        /// <summary>
        /// モーションに埋め込んでいる画面揺れ
        /// </summary>
        /// <param name="type">揺れの種類</param>
        public void TriggerPlayShake(int type)
        {
            if (disableMotionEffectEvent)
            {
                return;
            }

            // PlayShake only logs a warning, so screen-shake commands have no visible result.
            PlayShake(type);
        }
        /// <summary>
        /// フェードアウト
        /// </summary>
        public void TriggerFadeOut()
        {
            if (disableMotionEffectEvent)
            {
                return;
            }

            FadeOutColor();
        }
        /// <summary>
        /// 色変更
        /// </summary>
        public void TriggerFlash()
        {
            if (disableMotionEffectEvent)
            {
                return;
            }

            FlashColor();
        }
        /// <summary>
        /// 演出エフェクトを再生
        /// </summary>
        /// <param name="assetName">アセット名</param>
        public void TriggerPlayPerformanceEffect(string assetName)
        {
            // The disable flag is not checked in this method; a direct call runs even while events
            // are disabled, and only calls that come through TriggerPlay are gated.
            if (string.IsNullOrEmpty(assetName))
            {
                return;
            }

            // アセット名から末尾の「_posX_posY」を除いたものを取得
            int lastIndex = assetName.LastIndexOf("_");
            // The second-to-last underscore is found, so the two trailing parts are cut off. For
            // "sef_abc_10_20" the last "_" is at 10 and the previous one at 7. A name with fewer
            // than two underscores after its first character gives -1 and is ignored.
            lastIndex = lastIndex > 0 ? assetName.LastIndexOf('_', lastIndex - 1) : -1;
            if (lastIndex < 0)
            {
                return;
            }

            // Continuing the example, Remove(7) leaves "sef_abc" and the Replace gives the bundle
            // key "abc". Every "sef_" occurrence is removed, not only a leading one.
            string bundleName = assetName.Remove(lastIndex).Replace("sef_", string.Empty);
            // The asset is looked up by its full name, "sef_abc_10_20" in the example, and only
            // among bundles that are already loaded; if it is not found the method returns
            // quietly.
            GameObject loadedObj = AssetLoader.GetLoadedAsset<GameObject>(BattlePerformance.GetBundleName(bundleName), assetName);
            if (loadedObj == null)
            {
                return;
            }

            // The instance becomes a child of this object with an identity local transform, so it
            // follows the model. This class keeps no reference to it and never destroys it.
            GameObject instantiatedObj = GameObject.Instantiate(loadedObj);
            instantiatedObj.transform.SetParent(this.transform);
            instantiatedObj.transform.localPosition = Vector3.zero;
            instantiatedObj.transform.localRotation = Quaternion.identity;
            instantiatedObj.transform.localScale = Vector3.one;
        }
        /// <summary>
        /// モーションに仕込んでいる残像再生(指定したフレーム間隔)
        /// </summary>
        /// <param name="number">出現する数</param>
        /// <param name="delay">出現間隔</param>
        /// <param name="aliveDuration">消えるまでの時間</param>
        public virtual void TriggerPlayAfterimageDelay(int number, int delay, float aliveDuration) { }
        /// <summary>
        /// モーションに仕込んでいる残像再生(追従)
        /// </summary>
        /// <param name="forward">キャラクターの前から何個分ずらすか</param>
        /// <param name="left">キャラクターの横から何個分ずらすか</param>
        /// <param name="up">キャラクターの上から何個分づらすか</param>
        /// <param name="angle">キャラクターの向いている方向から何度分ずらすか</param>
        /// <param name="aliveDuration">消えるまでの時間</param>
        public virtual void TriggerPlayAfterimageSync(float forward, float left, float up, float angle, float aliveDuration) { }
        /// <summary>
        /// モーションに仕込んでいる残像再生(疑似ヒットストップ)
        /// </summary>
        /// <param name="aliveDuration">消えるまでの時間</param>
        public virtual void TriggerPlayAfterimageFreeze(float aliveDuration) { }
        /// <summary>
        /// モーションに仕込んでいる効果音再生
        /// </summary>
        /// <param name="assetName">アセット名</param>
        public virtual void TriggerPlaySound(string assetName) { }
        /// <summary>
        /// モーションに仕込んでいる通常攻撃ボイス再生
        /// </summary>
        public virtual void TriggerPlayAttackVoice() { }
        /// <summary>
        /// モーションに仕込んでいるフィニッシュ攻撃ボイス再生
        /// </summary>
        public virtual void TriggerPlayFinishAttackVoice() { }
        /// <summary>
        /// 重攻撃ボイス再生
        /// </summary>
        /// <param name="index">再生するボイスのインデックス</param>
        public virtual void TriggerPlayHeavyAttackVoice(int index) { }
        /// <summary>
        /// 歩行・走行アニメーションのカリングモードを一時的に変更する
        /// </summary>
        public virtual void TriggerChangingAnimationCullingMode() { }
        #endregion



        //--------------------------------------------------
        // モーションに埋め込まれている処理
        //--------------------------------------------------
        /// <summary>
        /// モーションの中身の処理
        /// </summary>
        /// <param name="value">"[略称]:[詳細]"形式のテキスト</param>
        protected void PlayFunc(string value)
        {
            // Returns at once when isDestroied is set, so commands that arrive after teardown are
            // ignored.
            if (isDestroied)
            {
                return;
            }

            string key             = string.Empty;
            string detailText      = string.Empty;
            // "EF:a/AV/SH:2" becomes three segments that are dispatched in order; a segment with
            // an unknown key does not stop the segments after it.
            string[] playFuncArray = value.Split('/');

            for (int i = 0; i < playFuncArray.Length; ++i)
            {
                if(playFuncArray[i].Contains(":"))
                {
                    // Only the text between the first and second colon is used as detail, so for
                    // "EF:a:b" the detail is "a".
                    string[] data = playFuncArray[i].Split(':');
                    // Only the key is uppercased, so "ef:a" matches EF while the asset name keeps
                    // its case.
                    key           = data[0].ToUpper();

                    if (data.Length >= 2)
                    {
                        detailText = data[1];
                    }
                }
                else
                {
                    // A segment without a colon is a bare key with an empty detail, as the voice,
                    // fade, flash and culling keys expect.
                    key            = playFuncArray[i].ToUpper();
                    detailText     = string.Empty;
                }

                // Unknown keys land in default and are ignored.
                switch (key)
                {
                    case "EF": // パーティクル
                        TriggerPlayEffect(detailText);
                        break;
                    case "TA": // ターゲットパーティクル
                        TriggerPlayTargetEffect(detailText);
                        break;
                    case "AD": // 残像(間隔指定)
                        {
                            string[] param = detailText.Split(',');
                            int number;
                            int delay;
                            float aliveDuration;
                            // All numbers must parse, otherwise the command is skipped with no
                            // error. The duration is parsed with the invariant culture.
                            if (param.Length >= 3 && int.TryParse(param[0], out number) && int.TryParse(param[1], out delay) && float.TryParse(param[2], NumberStyles.Float, CultureInfo.InvariantCulture, out aliveDuration))
                            {
                                TriggerPlayAfterimageDelay(number, delay, aliveDuration);
                            }
                        }
                        break;
                    case "AS": // 残像(追従)
                        {
                            // Needs five comma-separated floats, such as "1,0,0.5,30,0.2" for
                            // forward, left, up, angle and duration. The invariant culture means
                            // the decimal point is always "."; if any value fails, the whole
                            // segment is skipped.
                            string[] param = detailText.Split(',');
                            float forward;
                            float left;
                            float up;
                            float angle;
                            float aliveDuration;
                            if (param.Length >= 5 && float.TryParse(param[0], NumberStyles.Float, CultureInfo.InvariantCulture, out forward) && float.TryParse(param[1], NumberStyles.Float, CultureInfo.InvariantCulture, out left) && float.TryParse(param[2], NumberStyles.Float, CultureInfo.InvariantCulture, out up) && float.TryParse(param[3], NumberStyles.Float, CultureInfo.InvariantCulture, out angle) && float.TryParse(param[4], NumberStyles.Float, CultureInfo.InvariantCulture, out aliveDuration))
                            {
                                TriggerPlayAfterimageSync(forward, left, up, angle, aliveDuration);
                            }
                        }
                        break;
                    case "AF": // 残像(疑似ヒットストップ)
                        {
                            float aliveDuration;
                            // Takes a single float, parsed the same way as the durations above;
                            // text that is not a number is ignored.
                            if (float.TryParse(detailText, NumberStyles.Float, CultureInfo.InvariantCulture, out aliveDuration))
                            {
                                TriggerPlayAfterimageFreeze(aliveDuration);
                            }
                        }
                        break;
                    case "BU": // 弾
                        TriggerPlayBullet(detailText);
                        break;
                    case "SE": // 効果音
                        TriggerPlaySound(detailText);
                        break;
                    case "SH": // 画面効果
                        {
                            int type;

                            // The type must be a whole number; anything else skips the shake.
                            if (int.TryParse(detailText, out type))
                            {
                                TriggerPlayShake(type);
                            }
                        }
                        break;
                    case "AV": // 攻撃ボイス
                        TriggerPlayAttackVoice();
                        break;
                    case "FV": // フィニッシュ攻撃ボイス
                        TriggerPlayFinishAttackVoice();
                        break;
                    case "HV": // 重攻撃ボイス
                        {
                            int index;
                            // The voice index must be a whole number; anything else skips the
                            // segment.
                            if (int.TryParse(detailText, out index))
                            {
                                TriggerPlayHeavyAttackVoice(index);
                            }
                        }
                        break;
                    case "FA": // フェードアウト
                        TriggerFadeOut();
                        break;
                    case "FL": // 色変更
                        TriggerFlash();
                        break;
                    case "AN": // アニメーションカリング
                        TriggerChangingAnimationCullingMode();
                        break;
					case "PE": // 演出エフェクト
						// The full detail, including its trailing position parts, is passed on,
						// because TriggerPlayPerformanceEffect needs it as the asset name.
						TriggerPlayPerformanceEffect(detailText);
                        break;
                    default:
                        break;
                }
            }
        }
        /// <summary>
        /// モーションに埋め込んでいるパーティクルを再生
        /// </summary>
        /// <param name="assetName">アセット名</param>
        protected void PlayEffect(string assetName)
        {
            // This runs later from the queue, so the state is checked again here rather than
            // trusting the check made when the request was queued.
            if (isDestroied || disableMotionEffectEvent || effectPlayer == null)
            {
                return;
            }

            effectPlayer.CallEffect(assetName);
        }
        /// <summary>
        /// モーションに埋め込んでいるターゲットパーティクルを再生
        /// </summary>
        /// <param name="assetName">アセット名</param>
        protected void PlayTargetEffect(string assetName)
        {
            if (isDestroied || disableMotionEffectEvent || effectPlayer == null)
            {
                return;
            }

            effectPlayer.CallTargetEffect(assetName);
        }
        /// <summary>
        /// モーションに埋め込んでいる弾を発射
        /// </summary>
        /// <param name="assetName">アセット名</param>
        protected void PlayBullet(string assetName)
        {
            if (isDestroied || disableMotionEffectEvent || effectPlayer == null)
            {
                return;
            }

            effectPlayer.CallBullet(assetName);
        }
        /// <summary>
        /// モーションに埋め込んでいる画面揺れ
        /// </summary>
        /// <param name="type">揺れの種類</param>
        protected void PlayShake(int type)
        {
            if (isDestroied || disableMotionEffectEvent)
            {
                return;
            }

            // No shake is performed; the method only logs a warning.
            Debug.LogWarning("Camera shake cannot support.");
        }
        protected virtual void PlaySound(string assetName) { }

        #region IHasEffectModel
        //--------------------------------------------------
        // IHasEffectModel
        //--------------------------------------------------

        public virtual bool HasCollider()
        {
            // The base model reports no collider, and by default it matches no collider given to
            // HasThisCollider.
            return false;
        }

        public virtual bool HasThisCollider(Collider col)
        {
            return false;
        }

        public GameObject GetRootObject()
        {
            // Every object model shares the map root singleton as its effect root.
            return MapRootObject3D.Instance.gameObject;
        }

        public virtual GameObject GetPartsObject(EffectParameter.PlayPartsId partsId)
        {
            return this.gameObject;
        }

        public Vector3 GridToWorldPosition(Vector3 gridPosition)
        {
            // The grid coordinates are converted by the map root's static conversion, one axis at
            // a time.
            return MapRootObject3D.GridToWorldPosition(gridPosition.x, gridPosition.y, gridPosition.z);
        }

        public Vector3 GetEffectScale()
        {
            return Vector3.one;
        }

        public EffectPlayer GetEffectPlayer() { return effectPlayer; }

        public bool IsPlayersModel() { return isPlayersModel; }

        public virtual bool TryGetCollidePosition(out Vector3 position)
        {
            // The out value is set to zero even though no position is available, because the false
            // result tells the caller to ignore it.
            position = Vector3.zero;
            return false;
        }
        #endregion
    }
}
