/*
 * Runs one reusable map effect. Init reads its parameter set and, once per object, attaches the
 * animator, particle, billboard and alpha-mesh helpers. Play places and scales the effect, starts
 * it and arms its timers. Update counts those timers down in speed-scaled time, firing screen
 * shakes, flashes, slow motion, camera moves and the sound, and ends the effect after its duration
 * or fade-out. Pause, Resume, ChangeSpeed, Show and Hide are forwarded to the EffectAnimator and
 * EffectParticle children when they exist. StopExe hides the effect, clears the play state and
 * reports the ID to Play's callback. Refresh sets initialized back to false so Update does nothing
 * until Init runs again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// エフェクト
    /// </summary>
    public class Effect : MonoBehaviour
    {
        /// <summary>
        /// エフェクトID
        /// </summary>
        private int id;

        /// <summary>
        /// 初期化フラグ
        /// </summary>
        private bool initialized = false;

        /// <summary>
        /// アニメーション終了イベント
        /// </summary>
        private System.Action<int> animationEndFunc = null;
        /// <summary>
        /// パラメータ
        /// </summary>
        public EffectParameter Param { get; private set; }

        /// <summary>
        /// ポーズ中フラグ
        /// </summary>
        private bool isPause = false;

        /// <summary>
        //再生中か
        /// </summary>
        private bool isPlay = false;

        // 持続時間カウント用
        private bool isWaitDuration = false;
        /// <summary>
        /// 再生時間
        /// </summary>
        private float waitDuration;

        /// <summary>
        /// ゲームオブジェクト
        /// </summary>
        public GameObject gObj { get; private set; }

        /// <summary>
        /// エフェクトアニメーション操作クラス
        /// </summary>
        private EffectAnimator effectAnimator;

        /// <summary>
        /// エフェクトパーティクル操作クラス
        /// </summary>
        private EffectParticle effectParticle;

        /// <summary>
        /// Set by ChangeRange and consumed by the next Update, which rescales the object once and
        /// clears the flag; changeRangeValue holds the requested radius.
        /// </summary>
        private bool isChangeRange = false;

        private float changeRangeValue = 0.0f;

        /// <summary>
        /// Multiplier on Time.deltaTime for the timers in Update; 1 means real time. ChangeSpeed
        /// sets it, and Init, ResetSpeed and Refresh put it back to 1.
        /// </summary>
        private float effectSpeedRatio = 1.0f;

        // フェードアウト用フラグ
        private bool isPlayingFadeOut = false;

        /// <summary>
        /// Seconds left of the fade-out; counted only while isPlayingFadeOut is set, and StopExe
        /// runs when it reaches zero.
        /// </summary>
        private float waitFadeOutDuration;

        /// <summary>
        /// ビルボード対象のエフェクト
        /// </summary>
        private List<EffectBillboard> billboards = new List<EffectBillboard>();

        // エフェクトによって画面を揺らす処理
        private bool isWaitingShakeDelay;
        /// <summary>
        /// Seconds until ShakeLists[playShakeIndex] fires; each later entry's Delay is counted from
        /// the moment the previous entry fired.
        /// </summary>
        private float waitShakeDelay;
        /// <summary>
        /// Index of the next ShakeLists entry to fire; Play resets it to 0.
        /// </summary>
        private int playShakeIndex = 0;
        // フラッシュ
        private bool isWaitingFlashDelay;
        /// <summary>
        /// Same delay-and-index scheme as the shake fields, applied to FlashLists.
        /// </summary>
        private float waitFlashDelay;
        private int playFlashIndex;
        // 演出マネージャースロー
        private bool isWaitingSlowDelay;
        /// <summary>
        /// Same scheme again, applied to SlowLists.
        /// </summary>
        private float waitSlowDelay;
        private int playSlowIndex;
        // 演出マネージャーカメラ
        private bool isWaitingCameraDelay;
        /// <summary>
        /// Same scheme again, applied to CameraOffsetLists; Play arms it only for an owner that is
        /// the player's model.
        /// </summary>
        private float waitCameraDelay;
        private int playCameraIndex;
        /// <summary>
        /// Seconds before the sound starts; Update plays it once, on the frame this drops from
        /// above zero to zero or below.
        /// </summary>
        private float waitSoundDelay;

        // 何のエフェクトモデルから再生されたか
        private IHasEffectModel ownerModel = null;

        /// <summary>
        /// Set by Destroy and OnDestroy; after that, Destroy and Refresh return at once.
        /// </summary>
        private bool destroied = false;

        /// <summary>
        /// Handle returned by NoranecoSoundEngine.Play; Stop only asks the engine to stop a sound
        /// when this is above zero.
        /// </summary>
        private int soundId = 0;

        /// <summary>
        /// Guards OneTimeInit so the helper components are added only once, even when Init runs
        /// again on a reused object.
        /// </summary>
        private bool isInitOneTime;

        /// <summary>
        /// Filled by OneTimeInit from Param.HasSillhouetteModelList; stays null when no listed
        /// child is found, and Play then skips the colour step.
        /// </summary>
        private List<Renderer> hasSillhouetteRenderers = null; //!< 選択時にシルエットが表示されるレンダラー配列

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="prefabName"></param>
        /// <param name="param"></param>
        public void Init(string prefabName, EffectParameter param)
        {
            // Param must be assigned before OneTimeInit, which reads it throughout.
            this.Param = param;
            if (this.Param == null)
            {
                // パラメータデータ無し
                Debug.LogError("Not found param file. " + prefabName + "_param");
                // Returning here leaves initialized false, so Update does nothing until a later
                // Init succeeds.
                return;
            }

            soundId = 0;
            // OneTimeInit runs first so that the Hide call below reaches the animator and particle
            // helpers it has just added.
            OneTimeInit();
            ClearPlayFlag();
            // The effect starts hidden; only Play shows it.
            Hide();
            effectSpeedRatio = 1.0f;

            initialized = true;
        }

        /// <summary>
        /// 作成時に一回だけ呼ばれる初期化処理
        /// </summary>
        private void OneTimeInit()
        {
            if (!isInitOneTime)
            {
                // FindChild looks for a direct child named "animator"; without one there is no
                // EffectAnimator, and every call forwarded to it is skipped.
                Transform animator = this.transform.FindChild("animator");
                if (animator != null)
                {
                    effectAnimator = animator.gameObject.AddComponent<EffectAnimator>();
                    // Alpha meshes are cached in EffectPool under this GameObject's name, so every
                    // effect object with the same name shares one dictionary instead of building
                    // its own.
                    if ((Param.AlphaMeshes != null) && (Param.AlphaMeshes.Count > 0) && (EffectPool.GetInstance() != null))
                    {
                        // key : prefabName , value : AlphaMesh list(key : alpha , value : mesh)
                        Dictionary<string, Dictionary<float, Mesh>> meshList = null;
                        // On a miss the dictionary is built from Param and looked up again; if it
                        // is still missing, meshList stays null and EffectAnimator.Init is not
                        // called.
                        if (EffectPool.GetInstance().TryGetAlphaMeshes(gameObject.name, out meshList) == false)
                        {
                            // 見つからなかった場合作る
                            EffectPool.GetInstance().BuildAlphaMeshesDictionary(gameObject.name, Param);
                            EffectPool.GetInstance().TryGetAlphaMeshes(gameObject.name, out meshList);
                        }

                        // 透明メッシュセット処理を追加
                        if (meshList != null)
                        {
                            effectAnimator.Init(meshList, Param.AlphaMeshGradation);
                        }
                    }
                }
                Transform particle = this.transform.FindChild("particle");
                if (particle != null)
                {
                    effectParticle = particle.gameObject.AddComponent<EffectParticle>();
                }

                // GetComponentsInChildren includes this object itself, so the root can also be a
                // billboard. A name in BillboardChildren uses the mode that rotates child
                // renderers (Init(true)); a name found only in BillboardTarget rotates that
                // transform itself (Init(false)); a name in both lists gets only the first mode.
                // gObj was set in Awake, which runs before Init.
                if ((Param.BillboardChildren.Count > 0) || (Param.BillboardTarget.Count > 0))
                {
                    Transform[] allChildren = gObj.GetComponentsInChildren<Transform>();
                    for (int i = 0; i < allChildren.Length; i++)
                    {
                        if ((Param.BillboardChildren.Count > 0) && (Param.BillboardChildren.Contains(allChildren[i].name) == true))
                        {
                            // ビルボード対象の子オブジェクトにコンポーネントを付ける
                            EffectBillboard comp = allChildren[i].gameObject.AddComponent<EffectBillboard>();
                            comp.Init(true);
                            billboards.Add(comp);
                        }
                        else if ((Param.BillboardTarget.Count > 0) && (Param.BillboardTarget.Contains(allChildren[i].name) == true))
                        {
                            // 特定のオブジェクトがビルボード対象？
                            EffectBillboard comp = allChildren[i].gameObject.AddComponent<EffectBillboard>();
                            comp.Init(false);
                            billboards.Add(comp);
                        }
                    }
                }

                // シルエットレンダラー取得処理
                if ((Param.HasSillhouetteModelList != null) && (Param.HasSillhouetteModelList.Count > 0))
                {
                    // Empty names are skipped and each name is looked up as a direct child; the
                    // renderers found receive the ally or enemy silhouette colour in Play.
                    for (int i = Param.HasSillhouetteModelList.Count - 1; i >= 0; --i)
                    {
                        if (string.IsNullOrEmpty(Param.HasSillhouetteModelList[i]))
                        {
                            // 空文字ならスキップ
                            continue;
                        }
                        Transform trans = transform.FindChild(Param.HasSillhouetteModelList[i]);
                        if ((trans == null) && ((trans == null) || (trans.gameObject.GetComponent<Renderer>() == null)))
                        {
                            // 見つからなければスキップ
                            continue;
                        }
                        if (hasSillhouetteRenderers == null)
                        {
                            hasSillhouetteRenderers = new List<Renderer>();
                        }
                        hasSillhouetteRenderers.Add(trans.gameObject.GetComponent<Renderer>());
                    }
                }

                isInitOneTime = true;
            }
        }

        /// <summary>
        /// 再生フラグ類をクリアする初期化処理
        /// </summary>
        private void ClearPlayFlag()
        {
            // Timer values and list indexes are left as they are because Play rewrites them.
            // Clearing isWaitingCameraDelay together with ownerModel keeps Update away from the
            // camera call, which dereferences the owner.
            isWaitDuration = false;
            isWaitingShakeDelay = false;
            isWaitingFlashDelay = false;
            isWaitingSlowDelay = false;
            isWaitingCameraDelay = false;

            isPlayingFadeOut = false;

            isPause = false;
            isPlay = false;
            ownerModel = null;
        }

        /// <summary>
        /// Update
        /// </summary>
        void Update()
        {
            if (initialized == false)
            {
                return;
            }

            // The range change is applied even when the effect is not playing. The scale is the
            // requested range divided by DefaultRange on all axes; radius 3 with DefaultRange 1.5
            // gives scale 2.
            if (isChangeRange == true)
            {
                float bairitsu = changeRangeValue / this.Param.DefaultRange;
                transform.localScale = new Vector3(bairitsu, bairitsu, bairitsu);

                isChangeRange = false;
            }

            if ((isPlay == true) && (isPause == false))
            {
                // All play timers below run in effect time: at ratio 2, a 0.016 s frame counts as
                // 0.032 s, so a Duration of 1 s ends after 0.5 s of real time. None of this block
                // runs while paused, so paused time never counts.
                float deltaTime = Time.deltaTime * effectSpeedRatio;

                // Only non-looping effects arm this timer (see ChildEffectPlay); when it runs out,
                // the effect either starts its fade-out or stops at once.
                if (isWaitDuration == true)
                {
                    waitDuration -= deltaTime;
                    if (waitDuration <= 0)
                    {
                        isWaitDuration = false;
                        if (Param.HasFadeOut == true)
                        {
                            StartFadeOut();
                        }
                        else
                        {
                            // 終了
                            StopExe();
                        }
                    }
                }
                // When the fade time has elapsed, StopExe hides the effect and fires the end
                // callback; a FadeOutDuration of 0 ends the effect on the next playing frame.
                if ((isPlayingFadeOut == true) && (0 <= waitFadeOutDuration))
                {
                    waitFadeOutDuration -= deltaTime;
                    if (waitFadeOutDuration <= 0)
                    {
                        // 終了
                        StopExe();
                    }
                }

                // The shake, flash, slow and camera timers are frozen while no OverallEffect
                // exists or while it is playing a battle performance. They resume counting
                // afterwards, so pending entries fire late instead of being skipped.
                if (OverallEffect.ExistsInstance() && !OverallEffect.SharedInstance().IsPlayingBattlePerformance)
                {

                    if (isWaitingShakeDelay == true)
                    {
                        waitShakeDelay -= deltaTime;
                        if (waitShakeDelay <= 0)
                        {
                            // 画面を揺らす
                            OverallEffect.SharedInstance().PlayShake(Param.ShakeLists[playShakeIndex].Value,
                                Param.ShakeLists[playShakeIndex].Duration,
                                Param.ShakeLists[playShakeIndex].Type);

                            // 次の待ちへ
                            this.playShakeIndex++;
                            // Delays chain: first-entry Delay 0.5 and second-entry Delay 0.3 fire
                            // at 0.5 s and 0.8 s of effect time. If the next entry's Duration is 0
                            // or less, the chain stops there and no later entry fires.
                            if (Param.ShakeLists.Count > playShakeIndex)
                            {
                                isWaitingShakeDelay = Param.ShakeLists[playShakeIndex].Duration > 0;
                                waitShakeDelay = Param.ShakeLists[playShakeIndex].Delay;
                            }
                            else
                            {
                                isWaitingShakeDelay = false;
                            }
                        }
                    }

                    if (isWaitingFlashDelay == true)
                    {
                        waitFlashDelay -= deltaTime;
                        if (waitFlashDelay <= 0)
                        {
                            // フラッシュ
                            OverallEffect.SharedInstance().PlayFlash(Param.FlashLists[playFlashIndex].Values,
                                Param.FlashLists[playFlashIndex].Duration,
                                Param.FlashLists[playFlashIndex].FlashColor, false);

                            // 次の待ちへ
                            this.playFlashIndex++;
                            // Flash entries chain by the same delay and Duration rule as shakes.
                            if (Param.FlashLists.Count > playFlashIndex)
                            {
                                isWaitingFlashDelay = Param.FlashLists[playFlashIndex].Duration > 0;
                                waitFlashDelay = Param.FlashLists[playFlashIndex].Delay;
                            }
                            else
                            {
                                isWaitingFlashDelay = false;
                            }
                        }
                    }

                    if (isWaitingSlowDelay == true)
                    {
                        waitSlowDelay -= deltaTime;
                        if (waitSlowDelay <= 0)
                        {
                            // スロー
                            OverallEffect.SharedInstance().PlaySlow(Param.SlowLists[playSlowIndex].Value,
                                Param.SlowLists[playSlowIndex].Duration, false);

                            // 次の待ちへ
                            this.playSlowIndex++;
                            // Slow entries chain by the same delay and Duration rule as shakes.
                            if (Param.SlowLists.Count > playSlowIndex)
                            {
                                isWaitingSlowDelay = Param.SlowLists[playSlowIndex].Duration > 0;
                                waitSlowDelay = Param.SlowLists[playSlowIndex].Delay;
                            }
                            else
                            {
                                isWaitingSlowDelay = false;
                            }
                        }
                    }

                    // Play arms this only for an owner whose IsPlayersModel is true, so ownerModel
                    // is set whenever this block runs; the rotation is read from the owner's
                    // effect player at the moment of firing.
                    if (isWaitingCameraDelay == true)
                    {
                        waitCameraDelay -= deltaTime;
                        if (waitCameraDelay <= 0)
                        {
                            OverallEffect.SharedInstance().PlayMoveCamera(Param.CameraOffsetLists[playCameraIndex].right,
                                Param.CameraOffsetLists[playCameraIndex].up,
                                Param.CameraOffsetLists[playCameraIndex].front,
                                Param.CameraOffsetLists[playCameraIndex].zoom,
                                ownerModel.GetEffectPlayer().GetParentObjectQuaternion(),
                                Param.CameraOffsetLists[playCameraIndex].Duration);

                            // 次の待ちへ
                            this.playCameraIndex++;
                            if (Param.CameraOffsetLists.Count > playCameraIndex)
                            {
                                isWaitingCameraDelay = Param.CameraOffsetLists[playCameraIndex].Duration > 0;
                                waitCameraDelay = Param.CameraOffsetLists[playCameraIndex].Delay;
                            }
                            else
                            {
                                isWaitingCameraDelay = false;
                            }
                        }
                    }
                }

                // Unlike the other timers, the sound delay counts unscaled Time.deltaTime and is
                // not frozen by OverallEffect; it still stops while the effect is paused or not
                // playing.
                if ((Param.SoundName != null) && (Param.SoundName != string.Empty))
                {
                    // ディレイが終わって鳴らしていないなら音を鳴らす
                    if (0 < waitSoundDelay)
                    {
                        waitSoundDelay -= Time.deltaTime;
                        // The sound fires only on the frame the delay crosses zero; afterwards
                        // waitSoundDelay is no longer above zero, so the sound is not replayed. A
                        // delay of 0 or less was already handled in Play.
                        if (waitSoundDelay <= 0)
                        {
                            soundId = NoranecoSoundEngine.GetInstance().Play(Param.SoundName, false, 0.5F);
                        }
                    }
                }

                // Param.Billboard turns the whole effect: its forward axis is set opposite to the
                // camera's forward, so it lines up with the camera plane rather than pointing at
                // the camera position.
                if (Param.Billboard && (MapCamera.Instance != null))
                {
                    transform.LookAt(transform.position - MapCamera.Instance.transform.forward);
                }

                // Child billboards set up in OneTimeInit are turned on every playing frame as
                // well.
                foreach (EffectBillboard billboard in billboards)
                {
                    billboard.Billboard();
                }
            }
        }

        /// <summary>
        /// 再生
        /// </summary>
        /// <param name="effectId">エフェクトID</param>
        /// <param name="radius">範囲</param>
        /// <param name="judgeCollision">コリジョンを判定する？</param>
        public void Play(int effectId, float radius, bool judgeCollision, System.Action<int> endFunc,
            float speed, IHasEffectModel owner)
        {
            // Stored so StopExe can hand it back to endFunc.
            id = effectId;

            // 範囲にサイズを変更する
            this.ChangeRange(radius);

            // 待ちに入る
            this.isWaitDuration = false;
            // ChildEffectPlay at the end of Play sets waitDuration again and arms the timer only
            // for non-looping effects.
            this.waitDuration = Param.Duration;

            isPlayingFadeOut = false;
            waitFadeOutDuration = 0f;

            animationEndFunc = endFunc;

            ownerModel = owner;

            playShakeIndex = 0;
            isWaitingShakeDelay = false;
            waitShakeDelay = 0f;
            // A list arms only its first entry, and only when that entry's Duration is above 0.
            // With a null or empty list, or a first Duration of 0, none of that list's entries
            // fire during this play.
            if ((Param.ShakeLists != null) && (Param.ShakeLists.Count > 0))
            {
                isWaitingShakeDelay = (Param.ShakeLists[playShakeIndex].Duration > 0);
                waitShakeDelay = Param.ShakeLists[playShakeIndex].Delay;
            }

            playFlashIndex = 0;
            isWaitingFlashDelay = false;
            waitFlashDelay = 0;
            if ((Param.FlashLists != null) && (Param.FlashLists.Count > 0))
            {
                isWaitingFlashDelay = (Param.FlashLists[playFlashIndex].Duration > 0);
                waitFlashDelay = Param.FlashLists[playFlashIndex].Delay;
            }

            playSlowIndex = 0;
            isWaitingSlowDelay = false;
            waitSlowDelay = 0;
            if ((Param.SlowLists != null) && (Param.SlowLists.Count > 0))
            {
                isWaitingSlowDelay = (Param.SlowLists[playSlowIndex].Duration > 0);
                waitSlowDelay = Param.SlowLists[playSlowIndex].Delay;
            }

            playCameraIndex = 0;
            isWaitingCameraDelay = false;
            waitCameraDelay = 0;
            // Camera moves need an owner that IsPlayersModel; otherwise they stay disarmed for
            // this play.
            if (ownerModel != null)
            {
                if (ownerModel.IsPlayersModel() && (Param.CameraOffsetLists != null) && (Param.CameraOffsetLists.Count > 0))
                {
                    isWaitingCameraDelay = (Param.CameraOffsetLists[playCameraIndex].Duration > 0);
                    waitCameraDelay = Param.CameraOffsetLists[playCameraIndex].Delay;
                }
            }

            // 空文字じゃ無ければ鳴らす
            if ((Param.SoundName != null) && (Param.SoundName != string.Empty))
            {
                waitSoundDelay = Param.SoundDelay;
                // A delay of zero or less plays the sound now; a positive delay is left for Update
                // to count down.
                if (waitSoundDelay <= 0f)
                {
                    soundId = NoranecoSoundEngine.GetInstance().Play(Param.SoundName, false, 0.5F);
                }
            }

            // 敵キャラと味方キャラによって表示物体の位置を変更する
            if (ownerModel != null)
            {
                // Placement changes only for owners with a collider. ShowFront snaps the effect
                // onto the owner's surface toward the camera; otherwise the collision point is
                // used only when judgeCollision is true. In every other case the position is left
                // as the caller set it.
                if (ownerModel.HasCollider() == true)
                {
                    if (Param.ShowFront == true)
                    {
                        // エフェクトをキャラの前に表示
                        ShowingFront();
                    }
                    else
                    {
                        if (judgeCollision == true)
                        {
                            // 衝突地点にエフェクト表示
                            ShowingFrontOfCollision();
                        }
                    }
                }
                // 配列の中身に値が入っていれば、該当するレンダラーのシルエット色を設定する。
                if (hasSillhouetteRenderers != null)
                {
                    // Renderer.material gives each renderer its own material instance before the
                    // colour is written; renderers whose shared material lacks _BaseColor are left
                    // alone.
                    for (int i = hasSillhouetteRenderers.Count - 1; i >= 0; --i)
                    {
                        if ((hasSillhouetteRenderers[i] != null) &&
                            (hasSillhouetteRenderers[i].sharedMaterial != null) &&
                            hasSillhouetteRenderers[i].sharedMaterial.HasProperty("_BaseColor"))
                        {
                            if (ownerModel.IsPlayersModel())
                            {
                                hasSillhouetteRenderers[i].material.SetColor("_BaseColor", //!< 味方のシルエット色に変更
                                    HumanModel.ALLY_SILHOUETTE_COLOR);
                            }
                            else
                            {
                                hasSillhouetteRenderers[i].material.SetColor("_BaseColor", //!< 敵のシルエット色に変更
                                    HumanModel.ENEMY_SILHOUETTE_COLOR);
                            }
                        }
                    }
                }
            }
            // エフェクト再生
            this.ChildEffectPlay();

            // The children start first, then become visible. The speed argument goes only to the
            // animator; effectSpeedRatio and the particle speed keep the values set through
            // ChangeSpeed. isPlay is set last, so Update starts counting only once everything is
            // running.
            this.Show();

            // アニメーション速度を変更
            if (effectAnimator != null)
            {
                effectAnimator.ChangeSpeed(speed);
            }

            this.isPlay = true;
        }

        /// <summary>
        /// ポーズ
        /// </summary>
        public void Pause()
        {
            // ポーズフラグを立てる。
            this.ChildEffectPause();

            // isPause stops every Update timer, the billboarding and the sound countdown, while
            // isPlay stays set.
            isPause = true;
        }

        /// <summary>
        /// ポーズ解除
        /// </summary>
        public void Resume()
        {
            // ポーズフラグを消す。
            this.ChildEffectResume();

            isPause = false;
        }

        /// <summary>
        /// 停止アニメーション
        /// <remarks>外から呼ばれる場合用の処理</remarks>
        /// </summary>
        public void Stop()
        {
            // The sound is stopped only on this path, not when the duration or fade-out ends the
            // effect inside Update.
            if (soundId > 0)
            {
                NoranecoSoundEngine.GetInstance().Stop(soundId);
            }

            isWaitDuration = false;
            // With HasFadeOut, the effect keeps playing until the fade time runs out, and the end
            // callback fires then rather than now.
            if (Param.HasFadeOut == true)
            {
                StartFadeOut();
            }
            else
            {
                StopExe();
            }
        }

        /// <summary>
        /// 停止アニメーション実行
        /// </summary>
        private void StopExe()
        {
            // The callback is invoked last, so it sees the effect already stopped, hidden and with
            // its flags cleared.
            this.ChildEffectStop();

            ClearPlayFlag();

            Hide();

            if (animationEndFunc != null)
            {
                animationEndFunc(this.id);
            }
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Show();
            }
            if (effectParticle != null)
            {
                effectParticle.Show();
            }
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Hide();
            }
            if (effectParticle != null)
            {
                effectParticle.Hide();
            }
        }

        /// <summary>
        /// 速度を変更する
        /// </summary>
        /// <param name="ratio"></param>
        public void ChangeSpeed(float ratio)
        {
            // The same ratio scales Update's timers and goes to both helpers; a ratio of 0 freezes
            // all scaled timers here.
            effectSpeedRatio = ratio;
            if (effectAnimator != null)
            {
                effectAnimator.ChangeSpeed(ratio);
            }
            if (effectParticle != null)
            {
                effectParticle.ChangeSpeed(ratio);
            }
        }
        /// <summary>
        /// 速度をデフォルトに戻す
        /// </summary>
        public void ResetSpeed()
        {
            effectSpeedRatio = 1.0f;
            if (effectAnimator != null)
            {
                effectAnimator.ResetSpeed();
            }
            if (effectParticle != null)
            {
                effectParticle.ResetSpeed();
            }
        }
        /// <summary>
        /// フェードアウト演出を開始する
        /// </summary>
        private void StartFadeOut()
        {
            if (effectAnimator != null)
            {
                // The fade wait always uses Param.FadeOutDuration, whatever the helpers do with
                // that value.
                effectAnimator.FadeOut(Param.FadeOutDuration);
            }
            if (effectParticle != null)
            {
                effectParticle.FadeOut();
            }
            waitFadeOutDuration = Param.FadeOutDuration;
            isPlayingFadeOut = true;
        }

        /// <summary>
        /// 範囲を変更する
        /// </summary>
        private void ChangeRange(float range)
        {
            // Non-positive ranges, and effects without CanChangeRange, keep their current scale;
            // the change itself is applied by Update.
            if ((Param.CanChangeRange == true) && (0 < range))
            {
                changeRangeValue = range;
                isChangeRange = true;
            }
        }

        /// <summary>
        /// エフェクト再生
        /// </summary>
        private void ChildEffectPlay()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Play();
            }
            if (effectParticle != null)
            {
                effectParticle.Play();
            }

            // Looping effects never arm the duration timer, so they end only through Stop.
            waitDuration = Param.Duration;
            isWaitDuration = (Param.Looping == false);
        }

        /// <summary>
        /// エフェクトポーズ
        /// </summary>
        private void ChildEffectPause()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Pause();
            }
            if (effectParticle != null)
            {
                effectParticle.Pause();
            }
        }

        /// <summary>
        /// エフェクトポーズ解除
        /// </summary>
        private void ChildEffectResume()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Resume();
            }
            if (effectParticle != null)
            {
                effectParticle.Resume();
            }
        }

        /// <summary>
        /// エフェクト停止
        /// </summary>
        private void ChildEffectStop()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Stop();
            }
            if (effectParticle != null)
            {
                effectParticle.Stop();
            }
        }

        /// <summary>
        /// エフェクト再構築
        /// </summary>
        private void ChildEffectRefresh()
        {
            if (effectAnimator != null)
            {
                effectAnimator.Refresh();
            }
            if (effectParticle != null)
            {
                effectParticle.Refresh();
            }
        }

        /// <summary>
        /// エフェクト破棄
        /// </summary>
        public void Destroy()
        {
            // A second call, or a call after OnDestroy, returns at once; otherwise the helpers
            // release their resources before the GameObject itself is destroyed.
            if (destroied == true)
            {
                return;
            }
            destroied = true;
            if (effectAnimator != null)
            {
                effectAnimator.Destroy();
            }
            if (effectParticle != null)
            {
                effectParticle.Destroy();
            }
            if (gObj != null)
            {
                UnityEngine.Object.Destroy(gObj);
            }
        }

        public void Refresh()
        {
            if (destroied == true)
            {
                return;
            }
            // Clearing initialized parks Update until Init runs again. The end callback is dropped
            // so a reused effect does not report to its previous caller.
            initialized = false;
            effectSpeedRatio = 1.0f;

            ClearPlayFlag();

            Hide();

            ChildEffectRefresh();

            animationEndFunc = null;

            if (this.enabled == false)
            {
                this.enabled = true;
            }
        }

        /// <summary>
        /// エフェクトを手前に表示
        /// </summary>
        private void ShowingFront()
        {
            // エフェクトを手前に出す時は座標を補正する
            Vector3 point = transform.position;
            // The ray starts 2 units back toward the camera and is cast along the camera's forward
            // exactly as far as the current position. The effect moves to the first owner-collider
            // hit found while scanning the hits from last to first; if none is found, it stays
            // where it is.
            point -= MapCamera.Instance.transform.forward.normalized * 2f;
            float dis = Vector3.Distance(transform.position, point);
            RaycastHit[] hits = Physics.RaycastAll(point, MapCamera.Instance.transform.forward.normalized, dis);
            if (hits != null)
            {
                for (int i = hits.Length - 1; 0 <= i; --i)
                {
                    if (ownerModel.HasThisCollider(hits[i].collider) == true)
                    {
                        // ownerのコライダーに当たっていたらその位置へ移動する
                        transform.position = hits[i].point;
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// 衝突位置にエフェクトを表示
        /// </summary>
        private void ShowingFrontOfCollision()
        {
            // 衝突位置にエフェクトを表示
            Vector3 goalPos;
            // The position is left unchanged when the owner reports no collision position.
            if (ownerModel.TryGetCollidePosition(out goalPos))
            {
                transform.position = goalPos;
            }
        }

        /// <summary>
        /// ループするか
        /// </summary>
        public bool IsLooping()
        {
            // An effect without parameters counts as not looping.
            if (Param != null)
            {
                return Param.Looping;
            }
            return false;
        }

        /// <summary>
        /// エフェクト破棄(最後の念押し)
        /// </summary>
        public void OnDestroy()
        {
            // Setting destroied here makes any later Destroy or Refresh call a no-op once Unity
            // has destroyed the component.
            if (hasSillhouetteRenderers != null)
            {
                hasSillhouetteRenderers.Clear();
                hasSillhouetteRenderers = null;
            }
            destroied = true;
        }

        private void Awake()
        {
            // Captured here because OneTimeInit, run later from Init, searches gObj's child
            // transforms.
            gObj = gameObject;
        }

    }
}
