/*
 * Stages the cinematic side of a battle. Game events from the engine become voice lines, on-screen
 * messages, BGM changes and prefab-based performances for boss appearances and victories, and
 * story dialogue is played for battle start, performances and wins. The constructor registers HP
 * callbacks with the BattleController and caches the story collection and skit id; Play is the
 * per-event entry point and Win chooses a victory performance. Each performance instantiates a
 * loaded prefab, adds a BattlePerformance component, wires end, destroyed and skip callbacks, and
 * hides the battle UI, while a destroyed callback later restores it. WaitTimeOfPerformance is set
 * by end-of-battle branches and counted down by Update using the frame delta time.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Sound;
using Jalsato.Service.Noraneco.Master;
using GameEvent = Jalsato.Service.Noraneco.NoranecoPlugin.GameEvent;
using GameEventObject = Jalsato.Service.Noraneco.NoranecoPlugin.GameEventObject;
using SearchType = Jalsato.Service.Noraneco.NoranecoPlugin.SearchType;
using Jalsato.Service.Noraneco.Map;
using System.Collections.Generic;
using System;
using Jalsato.Service.Obsafen.Map;

namespace Jalsato.Service.Noraneco.Map
{
    /// <summary>
    /// バトルパフォーマンスを管理するクラス
    /// </summary>
    public class BattlePerformer
    {
        /// <summary>
        /// BattleCntroller
        /// </summary>
        private BattleController battleController;

        /// <summary>
        /// スキップ機能管理クラス
        /// </summary>
        private SkipPerformerController skipController;

        /// <summary>
        /// BGMのフェード時間
        /// </summary>
        private const float FADE_OUT_DURATION = 2f;

        /// <summary>
        /// BGMを下げるデシベル
        /// </summary>
        private const float OFFSET_VOLUME = -20f;

        /// <summary>
        /// メタデータ
        /// </summary>
        StoryCollection storyCollection;

        /// <summary>
        /// バトルのパフォーマンスを実行しているか
        /// </summary>
        public bool IsShowingBattleStartDialogue { get; private set; }

        /// <summary>
        /// バトルの情報
        /// </summary>
        BattleInfo battleInfo;

        /// <summary>
        /// スキットのID
        /// </summary>
        private int skitId = -1;

        /// <summary>
        /// プレイヤーが勝利した時に呼ばれるコールバック
        /// </summary>
        Action playerWinCallback;

        /// <summary>
        /// プレイヤーが敗北した時に呼ばれるコールバック
        /// </summary>
        Action playerLoseCallback;

        /// <summary>
        /// パフォーマンスの待ち時間
        /// </summary>
        public float WaitTimeOfPerformance { get; private set; }

        /// <summary>
        /// ピンチのセリフを喋ったキャラクターのデッキインデックスを保存するリスト
        /// </summary>
        private HashSet<int> spokenPinchCommentIds = new HashSet<int>();

        static Action bcp;

        /// <summary>
        /// Takes the collaborators and the two result callbacks. info is dereferenced without a
        /// check, so it must not be null. controller may be null, and then no HP callbacks are
        /// registered.
        /// </summary>
        public BattlePerformer(BattleController controller, BattleInfo info, SkipPerformerController skipper, Action winCallback, Action loseCallback)
        {
            // Starts at zero so Update does nothing until BossKilled, DefeatConditionsDied or a
            // guild battle win sets a wait time.
            WaitTimeOfPerformance = 0;
            battleController = controller;
            if (battleController != null)
            {
                // The three delegates share spokenPinchCommentIds: OnPlayerPinched records a deck
                // index, WasAlreadyPinch reports whether it was recorded, and OnPlayerKilled
                // forwards to PlayerKilled.
                battleController.SetCallbacksOfChangeHpOfPlayer(OnPlayerKilled, OnPlayerPinched, WasAlreadyPinch);
            }
            battleInfo = info;
            storyCollection = battleInfo.GetStoryCollection();
            skipController = skipper;
            playerWinCallback = winCallback;
            playerLoseCallback = loseCallback;
            // skitId stays -1 when the battle has no story collection. ShowBattleStartDialogue,
            // ShowDialogueOfPerformance and ShowDialogueOfWin treat any negative value as "no
            // skit" and play no dialogue.
            skitId = -1;
            if (storyCollection != null)
            {
                skitId = storyCollection.skitId;
            }
        }

        /// <summary>
        /// パフォーマンスの更新をする
        /// </summary>
        public void Update()
        {
            // Counts down only while positive and may end slightly below zero: 2.0 with 0.7 s
            // frames goes 1.3, 0.6, -0.1 and then stops changing.
            if (WaitTimeOfPerformance > 0)
            {
                WaitTimeOfPerformance -= UnityEngine.Time.deltaTime;
            }
        }

        /// <summary>
        /// [外部から呼び出し]NoranecoEngineから呼ばれる、イベントを引数であたえるとパフォーマンスを行ってくれる。
        /// </summary>
        /// <param name='currentDeckIndex'>
        /// Current deck index.
        /// </param>
        /// <param name='currentDeckMapObjectId'>
        /// Current deck map object identifier.
        /// </param>
        /// <param name='eventObject'>
        /// Event object.
        /// </param>
        public void Play(int currentDeckIndex, int currentDeckMapObjectId, ref GameEventObject eventObject)
        {
            // Dispatches one engine event. Cases that touch battleController assume the
            // constructor received a non-null controller.
            switch (eventObject.gameEvent)
            {
                case GameEvent.KillCount:
                    {
                        // The line message is queued first; the counter's num is set before
                        // OnShowAnimation so the animation shows the new kill count.
                        ShowEventLineMessage(GameEvent.KillCount, eventObject.value1);
                        battleController.battleAnnouncementCounter.num = eventObject.value1;
                        battleController.battleAnnouncementCounter.OnShowAnimation();
                        break;
                    }
                case GameEvent.PlayerFoundByOfficer:
                case GameEvent.PlayerFoundByBoss:
                    {
                        // The found voice comes from the map object named in the event (the
                        // finder), not the current deck member. It plays only for assets with a
                        // non-empty name that are not gacha characters and that have a registered
                        // voice player.
                        var refName = MasterAsset.GetAssetNameById(eventObject.assetId);
                        VoicePlayer voicePlayer;
                        if (!string.IsNullOrEmpty(refName)
                            && !CharacterModel.IsGachaCharacter(refName)
                            && MapEngine.SharedInstance().TryGetVoicePlayer(eventObject.mapObjectId, out voicePlayer))
                        {
                            voicePlayer.PlayFind();
                        }
                        break;
                    }
                case GameEvent.EnemyOfficerKilled:
                    {
                        VoicePlayer voice_player;
                        // Only kills of CHARACTER-type assets trigger a voice, and it is the
                        // current deck member's voice that plays.
                        if (MasterAsset.GetObjectTypeById(eventObject.assetId) == Asset.Type.CHARACTER
                            && MapEngine.SharedInstance().TryGetVoicePlayer(currentDeckMapObjectId, out voice_player))
                        {
                            voice_player.PlayKill();
                        }
                        break;
                    }
                case GameEvent.GateOpend:
                    {
                        VoicePlayer voicePlayer;
                        // The voice is optional, but the gate message below is always queued with
                        // value 0.
                        if (MapEngine.SharedInstance().TryGetVoicePlayer(currentDeckMapObjectId, out voicePlayer))
                        {
                            voicePlayer.PlayGate();
                        }
                        ShowEventLineMessage(GameEvent.GateOpend, 0);
                        break;
                    }
                case GameEvent.BossGateClose:
                    {
                        // The boss appearance performance is chosen by whether the battle has a
                        // huge boss; the huge boss path is called without an end callback.
                        if (battleInfo.ExistsHugeBoss())
                        {
                            HugeBossAppears();
                        }
                        else
                        {
                            NormalBossAppears();
                        }
                        break;
                    }
                // BossRoadIn and BossRoadBack are handled as no-ops.
                case GameEvent.BossRoadIn:
                    {
                        break;
                    }
                case GameEvent.BossRoadBack:
                    {
                        break;
                    }
                // Losing the defense target and losing the player share one path, which locks the
                // controller and sets the lose wait time.
                case GameEvent.DefenseTargetKilled:
                case GameEvent.PlayerKilled:
                    {
                        DefeatConditionsDied();
                        break;
                    }
                case GameEvent.LastBossKilled:
                    {
                        // The sound starts before BossKilled locks the controller; its fade
                        // argument is FADE_OUT_DURATION / 4, which is 0.5 with the current
                        // constant.
                        NoranecoSoundEngine.GetInstance().Play("se_battle_gekiha",false,FADE_OUT_DURATION / 4);
                        BossKilled();
                        break;
                    }
                case GameEvent.PlayerWin:
                    {
                        // The callback is cleared after its first call, so a repeated PlayerWin
                        // event cannot fire it twice.
                        if (playerWinCallback != null)
                        {
                            playerWinCallback();
                            playerWinCallback = null;
                        }

                        // In guild battles a win also sets a wait of FADE_OUT_DURATION (2 s) and
                        // plays the time-up announcement.
                        if (battleInfo.IsGuildBattle())
                        {
                            WaitTimeOfPerformance = FADE_OUT_DURATION;
                            battleController.timeCountAnnouncement.OnTimeUp();
                        }
                        break;
                    }
                case GameEvent.PlayerLose:
                    {
                        // Cleared after use for the same reason as the win callback: duplicate
                        // PlayerLose events invoke it once.
                        if (playerLoseCallback != null)
                        {
                            playerLoseCallback();
                            playerLoseCallback = null;
                        }
                        break;
                    }
                case GameEvent.TutorialTips:
                    {
                        // The battle is paused before the tips event is queued and resumed by its
                        // finish callback. The tips id is copied into a local so the completion
                        // callback reports the id of this event.
                        OverallEffect.SharedInstance().PauseBattle();
                        TutorialTipsEvent tutorialTipsEvent = new TutorialTipsEvent(8, eventObject.value1);
                        var id = eventObject.value1;
                        tutorialTipsEvent.SetOnFinish(() => { OverallEffect.SharedInstance().ResumeBattle(); });
                        tutorialTipsEvent.SetOnComplete(() => { battleController.OnTutorialTipsComplete(id); });
                        SingletonMonoBehaviour<UIEventManager>.Instance.Add(tutorialTipsEvent);
                        break;
                    }
                case GameEvent.DefenseTargetAttacked:
                case GameEvent.ShowRemainingTime:
                    {
                        // Both events show the generic line message with the event value. In guild
                        // battles a serif key is also built from quest id and value; for example,
                        // quest 3 and value 1 give "game_minievent_guild_battle_last3_1".
                        ShowEventLineMessage(eventObject.gameEvent, eventObject.value1);
                        if (battleInfo.IsGuildBattle())
                        {
                            var an = "game_minievent_guild_battle_last" + battleInfo.GetQuestId() + "_" + eventObject.value1;
                            battleController.charaSerif.ShowGameEvent(an, ref eventObject);
                        }
                        break;
                    }
                case GameEvent.ActiveSkillEnd:
                    {
                        // Only forwards the end of an active skill to the controller.
                        battleController.OnActiveSkillEnd();
                        break;
                    }
                default:
                    {
                        // ミニイベントのセリフ
                        if (500 <= (int)eventObject.gameEvent && (int)eventObject.gameEvent <= 1199)
                        {
                            // Event codes 500 through 1199 inclusive go to the serif display; any
                            // other unhandled code is ignored.
                            battleController.charaSerif.ShowGameEvent(ref eventObject);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// BGMの音量を下げるフェードを行う
        /// </summary>
        private void FadeOutBGMVolume()
        {
            // Lowers the BGM mixer category by OFFSET_VOLUME (-20) over FADE_OUT_DURATION (2 s).
            NoranecoSoundEngine.GetInstance().ChangeMixerVolumeAtFade(SoundParameter.Category.BGM, OFFSET_VOLUME, FADE_OUT_DURATION);
        }

        /// <summary>
        /// BGMの音量を元に戻すフェードを行う
        /// </summary>
        private void RestoreBGMVolumeAtFade()
        {
            // Fades the BGM mixer back to its stored level over the same 2 s.
            NoranecoSoundEngine.GetInstance().RestoreMixerVolumeAtFade(SoundParameter.Category.BGM, FADE_OUT_DURATION);
        }

        /// <summary>
        /// パフォーマンスの終了でBGMを元に戻す
        /// </summary>
        private void RestoreBGMVolume()
        {
            // Restores the BGM mixer level at once, without a fade.
            NoranecoSoundEngine.GetInstance().RestoreMixerVolume(SoundParameter.Category.BGM);
        }

        /// <summary>
        /// BGMを変更する
        /// </summary>
        private void ChangeBossBGM()
        {
            // Loops the battle's boss BGM with a 0.5 argument for the fade.
            NoranecoSoundEngine.GetInstance().Play(battleInfo.bossBGM, true, 0.5f);
        }

        /// <summary>
        /// ボス出現演出をはじめる
        /// </summary>
        private void NormalBossAppears()
        {
            // The BGM switches before the prefab lookup, so a missing prefab still leaves the boss
            // BGM playing.
            ChangeBossBGM();
            var baseName = "appear_normal";
            var bundleName = BattlePerformance.GetBundleName(baseName);
            var tObject = AssetLoader.GetLoadedAsset<GameObject>(bundleName, baseName);
            // On a missing prefab this returns before the pause and UI hiding at the end of the
            // method, so the battle simply continues.
            if (tObject == null)
            {
                Debug.LogError("Not found performance prefab. " + baseName);
                return;
            }

            var pObject = GameObject.Instantiate(tObject) as GameObject;
            // Unity names instantiated copies with a "(Clone)" suffix; removing it makes the
            // object name match the prefab name.
            pObject.name = pObject.name.Replace("(Clone)", string.Empty);
            var performance = pObject.AddComponent<BattlePerformance>();

            // Undoes the setup at the end of this method: battle UI shown, skip button hidden,
            // field UI shown, camera movement cancelled, battle resumed.
            Action destroiedCallback = () =>
            {
                battleController.Shown();
                skipController.Hide();
                if (FieldObjectUIContainer.GetInstance() != null)
                {
                    FieldObjectUIContainer.GetInstance().ShowAll();
                }
                MapCamera.Instance.CancelMove();
                OverallEffect.SharedInstance().ResumeBattle();
            };

            // Any queued battle dialogue is cancelled before the appearance so it cannot overlap
            // the performance.
            CancelEventDialogues();
            if (HasDialogueOfPerformance())
            {
                // Shared by the dialogue-end and skip closures so whichever runs first does the
                // teardown and the other does not repeat it.
                bool battlePerformanceIsDestroied = false;

                // The Storyboard view is added now and hidden at once; both teardown paths remove
                // it again.
                var view = UIManager.instance.AddView("Storyboard") as StoryboardController;
                // When the prefab's performance ends, the performance dialogue plays, and teardown
                // happens only after that dialogue finishes.
                Action endOfPerformenceCallback = () =>
                {
                    ShowDialogueOfPerformance(() =>
                    {
                        destroiedCallback();
                        UIManager.instance.RemoveView("Storyboard");
                        performance.DestroyPerformance();
                        battlePerformanceIsDestroied = true;
                    });

                };
                // Skipping cancels dialogue and performs the same teardown as the dialogue-end
                // path, guarded by the shared flag.
                skipController.SetCallback(() =>
                {
                    CancelEventDialogues();
                    if (!battlePerformanceIsDestroied) {
                        destroiedCallback();
                        UIManager.instance.RemoveView("Storyboard");
                        performance.DestroyPerformance();
                        battlePerformanceIsDestroied = true;
                    }
                });
                
                view.Hide();
                PreProcessOfBattlePerformance();
                // Unlike the branch below, this passes the dialogue-chaining end callback and true
                // as the last argument.
                performance.Init(true, endOfPerformenceCallback, destroiedCallback, true);
            }
            else
            {
                // Without dialogue, skipping only destroys the performance; restoring the UI is
                // left to the destroyed callback given to Init.
                skipController.SetCallback(() =>
                {
                    if (performance != null)
                    {
                        performance.DestroyPerformance();
                    }
                });
                PreProcessOfBattlePerformance();
                performance.Init(true, null, destroiedCallback, false);
            }

            // Reads the parameter asset from the same bundle as the prefab; this must follow Init,
            // as in every performance here.
            SetPerformanceParameter(performance, baseName);

            // A missing player asset or weapon id is logged and the player is not created, but the
            // performance still runs.
            int playerAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.PlayingPlayerCharacter, out playerAssetId))
            {
                Debug.LogError("Can not get asset id of player for plugin.");
            }
            else
            {
                int weaponId;
                if (!NoranecoPlugin.TryGetWeaponId(SearchType.PlayingPlayerCharacter, out weaponId))
                {
                    Debug.LogError("Can not get asset id of player weapon for plugin.");
                }
                else
                {
                    var playerName = BaseModel.GetAssetName(playerAssetId);
                    var playerRefName = BaseModel.GetReferenceName(playerAssetId);
                    var playerWeaponName = string.Empty;
                    playerWeaponName = WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);
                    performance.TryCreatePlayer(playerName, playerWeaponName, 0, playerRefName);
                }
            }

            // A weapon is looked up only when the boss is a character; other bosses get an empty
            // weapon name.
            int bossAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.Boss, out bossAssetId))
            {
                Debug.LogError("Can not get asset id of boss for plugin.");
            }
            else
            {
                var bossName = BaseModel.GetAssetName(bossAssetId);
                var weaponName = string.Empty;
                if (MasterAsset.IsCharacter(bossAssetId))
                {
                    int bossWeaponId;
                    if (!NoranecoPlugin.TryGetWeaponId(SearchType.Boss, out bossWeaponId))
                    {
                        Debug.LogError("Can not get asset id of boss weapon for plugin.");
                    }
                    else
                    {
                        weaponName = WeaponModel.GetWeaponAssetNameByWeaponId(bossWeaponId);
                    }
                }
                performance.TryCreateEnemy(bossName, weaponName, 0);
            }

            // The boss gate is created in slot 0 when its asset id is found.
            int gateAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.BossGate, out gateAssetId))
            {
                Debug.LogError("Can not get asset id of gate for plugin.");
            }
            else
            {
                var gateName = BaseModel.GetAssetName(gateAssetId);
                performance.TryCreateGate(gateName, 0);
            }

            // Setup finishes here: camera movement stops, the battle pauses, the skip button shows
            // and battle and field UI hide until destroiedCallback runs.
            MapCamera.Instance.CancelMove();
            OverallEffect.SharedInstance().PauseBattle();
            skipController.Show();
            battleController.Hidden();
            if (FieldObjectUIContainer.GetInstance() != null)
            {
                FieldObjectUIContainer.GetInstance().HideAll();
            }
        }
        /// <summary>
        /// ボス出現演出をはじめる(ep2専用版)
        /// </summary>
        public void HugeBossAppearsForEp2()
        {
            // The tutorial-episode variant of the huge boss appearance, started from
            // ShowBattleStartDialogue; the battle BGM switches to the boss BGM first.
            ChangeBossBGM();

            int hugeBossAssetId;
            // Each failure path still applies the huge boss battle zoom so the camera matches the
            // fight that follows.
            if (!NoranecoPlugin.TryGetAssetId(SearchType.HugeBoss, out hugeBossAssetId))
            {
                Debug.LogError("Can not get asset id of huge boss for plugin.");
                // 巨大ボスがいない場合は戦闘演出用のカメラズームにしておく
                MapCamera.Instance.SetZoomForHugeBossBattle1();
                return;
            }
            var hugeBossModelName = BaseModel.GetAssetName(hugeBossAssetId);
            var baseName = "opening_bird";
            var bundleName = BattlePerformance.GetBundleName(baseName);
            var tObject = AssetLoader.GetLoadedAsset<GameObject>(bundleName, baseName);
            if (tObject == null)
            {
                Debug.LogError("Not found performance prefab. " + baseName);
                // ボス演出が失敗した場合は戦闘演出用のカメラズームにしておく
                MapCamera.Instance.SetZoomForHugeBossBattle1();
                return;
            }

            var pObject = GameObject.Instantiate(tObject) as GameObject;
            // Copying the template's name gives the same result as stripping "(Clone)" in the
            // other methods.
            pObject.name = tObject.name;

            // Shared by the end, storyboard-completion and skip closures to keep teardown from
            // running twice.
            bool battlePerformanceIsDestroied = false;

            var storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
            var performance = pObject.AddComponent<BattlePerformance>();

            // Destroys the performance, marks it destroyed and clears
            // IsShowingBattleStartDialogue.
            Action endOfPerformenceCallback = () =>
            {
                performance.DestroyPerformance();
                battlePerformanceIsDestroied = true;
                IsShowingBattleStartDialogue = false;
            };

            // Restores UI, camera zoom and battle, then runs endOfPerformenceCallback, so
            // destroying through this callback also destroys the performance and sets the flag
            // before hiding the storyboard.
            Action destroiedCallback = () =>
            {
                skipController.Hide();
                battleController.Shown();
                if (FieldObjectUIContainer.GetInstance() != null)
                {
                    FieldObjectUIContainer.GetInstance().ShowAll();
                }
                MapCamera.Instance.CancelMove();
                MapCamera.Instance.SetZoomForHugeBossBattle1();
                OverallEffect.SharedInstance().ResumeBattle();

                IsShowingBattleStartDialogue = false;

                if (endOfPerformenceCallback != null)
                {
                    endOfPerformenceCallback();
                }

                storyboardController.Hide();
            };

            storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
            // The storyboard plays the InBattlePerformance story. Its completion callback tears
            // down only when neither end nor skip already did, and it always clears the
            // start-dialogue flag.
            storyboardController.Setup(battleInfo.GetStoryCollection(), StoryCommands.DialogueType.InBattlePerformance, false, ()=>{
                if (!battlePerformanceIsDestroied)
                {
                    destroiedCallback();
                    UIManager.instance.RemoveView("Storyboard");
                    performance.DestroyPerformance();
                    battlePerformanceIsDestroied = true;
                }
                IsShowingBattleStartDialogue = false;
            });

            // Skipping tears down if the performance still exists and clears the start-dialogue
            // flag either way.
            skipController.SetCallback(() =>
            {
                if (!battlePerformanceIsDestroied)
                {
                    destroiedCallback();
                    UIManager.instance.RemoveView("Storyboard");
                    performance.DestroyPerformance();
                }
                IsShowingBattleStartDialogue = false;
            });

            // The view stays hidden while the prefab performance plays; lightning flash is not
            // cleared for this performance.
            storyboardController.Hide();
            PreProcessOfBattlePerformance(false);
            performance.Init(true, endOfPerformenceCallback, destroiedCallback, true);

            SetPerformanceParameter(performance, baseName);

            // The huge boss model goes into slot 0; no player, enemy or gate objects are created
            // in this variant.
            performance.TryCreateSuperBoss(hugeBossModelName, 0);

            MapCamera.Instance.CancelMove();
            // The battle stays paused until destroiedCallback resumes it.
            OverallEffect.SharedInstance().PauseBattle();

            NoranecoPlugin.instance.SetVisibleRadius(24); // 出撃時のズームバトル用の視界範囲

            skipController.Show();
            battleController.Hidden();
            // The container's result is used directly as the condition here, where the other
            // methods compare it with null.
            if (FieldObjectUIContainer.GetInstance())
            {
                FieldObjectUIContainer.GetInstance().HideAll();
            }
        }


        /// <summary>
        /// 大ボス出現演出をはじめる(終了時のコールバック付き)
        /// </summary>
        /// <param name="endCallback"></param>
        public void HugeBossAppears(Action endCallback = null)
        {
            // Public entry for the huge boss appearance. The BGM switches before any lookup, and
            // endCallback runs on success (from the destroyed callback) or at once on failure.
            ChangeBossBGM();
            
            int hugeBossAssetId;
            // With no huge boss id, endCallback is invoked and the first huge boss zoom is
            // applied, so callers are never left waiting.
            if(!NoranecoPlugin.TryGetAssetId(SearchType.HugeBoss, out hugeBossAssetId))
            {
                Debug.LogError("Can not get asset id of huge boss for plugin.");
                if (endCallback != null)
                {
                    endCallback();
                }
                MapCamera.Instance.SetZoomForHugeBossBattle1();
                return;
            }

            // The asset type chooses the prefab via GetBaseNameOfAppearHugeBoss and later the zoom
            // level applied in destroiedCallback.
            var type = MasterAsset.GetObjectTypeById(hugeBossAssetId);
            var hugeBossModelName = BaseModel.GetAssetName(hugeBossAssetId);
            var fileName = BattlePerformance.GetBaseNameOfAppearHugeBoss(type);
            HugeBossAppears(fileName: fileName, hugeBossModelName: hugeBossModelName, assetType : type, endCallback: endCallback);
        }

        /// <summary>
        /// 大ボス出現演出をはじめる
        /// </summary>
        private void HugeBossAppears(string fileName, string hugeBossModelName, Asset.Type assetType, Action endCallback)
        {
            // Shared by the public overload; fileName names both the prefab and, through
            // SetPerformanceParameter, its parameter asset.
            var baseName = fileName;
            var bundleName = BattlePerformance.GetBundleName(baseName);
            var tObject = AssetLoader.GetLoadedAsset<GameObject>(bundleName, baseName);
            // Same fallback as the caller: endCallback first, then the default huge boss zoom.
            if (tObject == null)
            {
                Debug.LogError("Not found performance prefab. " + baseName);
                if (endCallback != null)
                {
                    endCallback();
                }
                MapCamera.Instance.SetZoomForHugeBossBattle1();
                return;
            }

            var pObject = GameObject.Instantiate(tObject) as GameObject;
            pObject.name = pObject.name.Replace("(Clone)", string.Empty);
            var performance = pObject.AddComponent<BattlePerformance>();

            // Restores UI and battle and picks the zoom by asset type before finally calling
            // endCallback.
            Action destroiedCallback = () =>
            {
                skipController.Hide();
                battleController.Shown();
                if (FieldObjectUIContainer.GetInstance() != null)
                {
                    FieldObjectUIContainer.GetInstance().ShowAll();
                }
                MapCamera.Instance.CancelMove();
                
                switch (assetType)
                {
                    case Asset.Type.HUGE_BOSS_GORILLA:
                        // ゴリラのボスはカメラで見たとき大きさが適正でないため2つ目の値に変更する
                        MapCamera.Instance.SetZoomForHugeBossBattle2();
                        break;
                    default:
                        // Every huge boss type other than HUGE_BOSS_GORILLA uses the first zoom
                        // setting.
                        MapCamera.Instance.SetZoomForHugeBossBattle1();
                        break;
                }

                OverallEffect.SharedInstance().ResumeBattle();
                // endCallback runs last, after the battle has resumed.
                if (endCallback != null)
                {
                    endCallback();
                }
            };

            // Stays null without performance dialogue, so Init gets no end-of-performance chain in
            // that case.
            Action endOfPerformenceCallback = null;
            if (HasDialogueOfPerformance())
            {
                var view = UIManager.instance.AddView("Storyboard") as StoryboardController;
                // Guards the skip path so teardown does not repeat after the dialogue has already
                // finished.
                bool battlePerformanceIsDestroied = false;
                endOfPerformenceCallback = () =>
                {
                    // After the prefab performance ends, the dialogue plays and the teardown
                    // follows it.
                    ShowDialogueOfPerformance(() =>
                    {
                        destroiedCallback();
                        performance.DestroyPerformance();
                        battlePerformanceIsDestroied = true;

                        UIManager.instance.RemoveView("Storyboard");
                    });
                };

                // Skipping cancels dialogue and tears down once, but does not set the flag.
                skipController.SetCallback(() =>
                {
                    CancelEventDialogues();
                    if (!battlePerformanceIsDestroied)
                    {
                        destroiedCallback();

                        UIManager.instance.RemoveView("Storyboard");

                        performance.DestroyPerformance();
                    }
                });

                view.Hide();
            }
            else
            {
                // Without dialogue, skipping only destroys the performance and leaves restoration
                // to destroiedCallback passed to Init.
                skipController.SetCallback(() =>
                {
                    if (performance != null)
                    {
                        performance.DestroyPerformance();
                    }
                });
            }
            PreProcessOfBattlePerformance(false);
            // The last argument is re-evaluated with HasDialogueOfPerformance and matches the
            // branch taken above, since nothing between changes the story state.
            performance.Init(true, endOfPerformenceCallback, destroiedCallback, HasDialogueOfPerformance());
            SetPerformanceParameter(performance, fileName);

            int playerAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.PlayingPlayerCharacter, out playerAssetId))
            {
                Debug.LogError("Can not get asset id of player for plugin.");
            }
            else
            {
                int weaponId;
                if (!NoranecoPlugin.TryGetWeaponId(SearchType.PlayingPlayerCharacter, out weaponId))
                {
                    Debug.LogError("Can not get asset id of player weapon for plugin.");
                }
                else
                {
                    var playerName = BaseModel.GetAssetName(playerAssetId);
                    var playerRefName = BaseModel.GetReferenceName(playerAssetId);
                    var playerWeaponName = string.Empty;
                    playerWeaponName = WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);
                    performance.TryCreatePlayer(playerName, playerWeaponName, 0, playerRefName);
                }
            }

            // Unlike the normal boss appearance, no boss weapon or gate is created; the huge boss
            // model fills slot 0.
            performance.TryCreateSuperBoss(hugeBossModelName, 0);

            MapCamera.Instance.CancelMove();
            // Pauses the battle only after all objects are created; destroiedCallback resumes it.
            OverallEffect.SharedInstance().PauseBattle();
            NoranecoPlugin.instance.SetVisibleRadius(24); //出撃時のズームバトル用の視界範囲
            skipController.Show();
            battleController.Hidden();
            if (FieldObjectUIContainer.GetInstance())
            {
                FieldObjectUIContainer.GetInstance().HideAll();
            }
        }

        /// <summary>
        /// 自然現象をクリアする
        /// </summary>
        /// <param name = 'isClearingFlash'>
        /// true なら 雷フラッシュをクリアする
        /// </param>
        private void PreProcessOfBattlePerformance(bool isClearingFlash = true)
        {
            // Does nothing when no OverallEffect instance exists. Ambient colour and camera
            // effects are always reset; flash is reset only when requested, which by default is
            // the normal boss appearance.
            if (OverallEffect.ExistsInstance())
            {
                OverallEffect.SharedInstance().ResetAmbientColor();
                OverallEffect.SharedInstance().ResetCameraPerformance();

                if (isClearingFlash)
                {
                    OverallEffect.SharedInstance().ResetFlash();
                }
            }
        }

        /// <summary>
        /// ボス撃破
        /// </summary>
        private void BossKilled()
        {
            // Locks input, starts the boss-killed effect with no callback and waits for the win
            // end duration, counted down by Update.
            battleController.LockController();
            OverallEffect.SharedInstance().BossKilled(null);
            WaitTimeOfPerformance = OverallEffect.SharedInstance().BattleEndDurationOfWin;
        }

        /// <summary>
        /// プレイヤー撃破時
        /// </summary>
        private void PlayerKilled(int currentDeckIndex)
        {
        }

        /// <summary>
        /// デッキメンバー撃破
        /// </summary>
        private void DefeatConditionsDied()
        {
            // Locks input; the unlock callback checks battleController again because it runs
            // later, after the lose effect.
            battleController.LockController();
            OverallEffect.SharedInstance().LastPlayerKilled(() => {
                if (battleController != null)
                {
                    battleController.UnlockController();
                }
            });
            // The lose wait duration is counted down by Update like the win duration.
            WaitTimeOfPerformance = OverallEffect.SharedInstance().BattleEndDurationOfLose;
        }

        /// <summary>
        /// 勝利演出をはじめる
        /// </summary>
        public void Win(Action callBack)
        {
            // A null callback is only logged; execution continues into the branches below.
            if (callBack == null)
            {
                Debug.LogError("win callback is null");
            }

            // Branch order matters: guild battles skip any performance, huge boss battles split on
            // the tutorial episode id, tutorial stages skip the performance, and everything else
            // plays the normal win.
            if (battleInfo.IsGuildBattle())
            {
                callBack();
            }
            else if (battleInfo.ExistsHugeBoss())
            {
                // ゲームにとって致命的変更となるがやむなし
                if (battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_002", 0))
                {
                    // The tutorial episode id is read from a master parameter on each call and
                    // compared with the current episode.
                    OpeningWinToHugeBoss(callBack);
                }
                else
                {
                    WinToHugeBoss(callBack);
                }
            }
            else
            {
                // Tutorial stages without a huge boss finish at once with no win performance.
                if (Singleton<TutorialManager>.Instance.IsTutorialStage(battleInfo.masterStoryEpisode.id))
                {
                    callBack();
                }
                else
                {
                    WinToNormalBattle(callBack);
                }
            }
        }

        /// <summary>
        /// 通常の戦闘に勝利する
        /// </summary>
        private void WinToNormalBattle(Action callBack)
        {
            // The win prefab and its parameter asset share this base name.
            var baseName = "win_normal";
            var bundleName = BattlePerformance.GetBundleName(baseName);
            var tObject = AssetLoader.GetLoadedAsset<GameObject>(bundleName, baseName);
            // Without the prefab the win callback runs at once so the battle still ends.
            if (tObject == null)
            {
                Debug.LogError("Not found performance prefab. " + baseName);
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }

            var pObject = GameObject.Instantiate(tObject) as GameObject;
            pObject.name = pObject.name.Replace("(Clone)", string.Empty);
            var performance = pObject.AddComponent<BattlePerformance>();

            // Called before Init with false so lightning flash stays active during the win.
            PreProcessOfBattlePerformance(false);
            Action endOfPerformenceCallback = null;

            // With win dialogue, a hidden storyboard is added now and the dialogue plays after the
            // performance; its end removes the view and destroys the performance.
            if (HasDialogueOfWin())
            {
                var storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
                endOfPerformenceCallback = () =>
                {
                    ShowDialogueOfWin(() =>
                    {
                        UIManager.instance.RemoveView("Storyboard");
                        performance.DestroyPerformance();
                    });
                };
                storyboardController.Hide();
            }

            // The destroyed callback stops the camera and then hands control back through the win
            // callback.
            performance.Init(false, endOfPerformenceCallback,
                () =>
                {
                    MapCamera.Instance.CancelMove();
                    if (callBack != null)
                    {
                        callBack();
                    }
                }, false);

            SetPerformanceParameter(performance, baseName);

            int playerAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.PlayingPlayerCharacter, out playerAssetId))
            {
                Debug.LogError("Can not get asset id of player for plugin.");
            }
            else
            {
                int weaponId;
                if (!NoranecoPlugin.TryGetWeaponId(SearchType.PlayingPlayerCharacter, out weaponId))
                {
                    Debug.LogError("Can not get asset id of player weapon for plugin.");
                }
                else
                {
                    var playerName = BaseModel.GetAssetName(playerAssetId);
                    var playerRefName = BaseModel.GetReferenceName(playerAssetId);
                    var playerWeaponName = string.Empty;
                    playerWeaponName = WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);
                    performance.TryCreatePlayer(playerName, playerWeaponName, 0, playerRefName);
                }
            }

            // The last enemy defaults to the soldier reference name. A found character uses its
            // asset name and weapon, a soldier uses its reference name, a non-strong enemy takes
            // the first soldier in the battle list, and a strong enemy keeps its asset name.
            int lastEnemyAssetId;
            var soldierRefName = "cha_500_000";
            string enemyName = soldierRefName;
            string enemyWeaponName = string.Empty;
            if (NoranecoPlugin.TryGetAssetId(SearchType.LastEnemy, out lastEnemyAssetId))
            {
                enemyName = BaseModel.GetAssetName(lastEnemyAssetId);
                if (MasterAsset.IsCharacter(lastEnemyAssetId))
                {
                    int bossWeaponId;
                    if (!NoranecoPlugin.TryGetWeaponId(SearchType.LastEnemy, out bossWeaponId))
                    {
                        Debug.LogError("Can not get asset id of boss weapon for plugin.");
                    }
                    else
                    {
                        enemyWeaponName = WeaponModel.GetWeaponAssetNameByWeaponId(bossWeaponId);
                    }
                }
				else if (MasterAsset.IsSoldier(lastEnemyAssetId))
				{
					enemyName = MasterAsset.GetReferenceNameById(lastEnemyAssetId);
				}
                else if (!MasterAsset.IsStrongEnemy(lastEnemyAssetId))
                {
                    enemyName = soldierRefName;
                    // The loop exits after the first element; with an empty list the default
                    // reference name assigned above stays.
                    foreach (var id in BattleAssetManager.SharedInstance().GetSoldierList())
                    {
						enemyName = MasterAsset.GetReferenceNameById(id);
						break;
                    }
                }
            }

			// The last enemy always takes slot 0, even when no id was found.
			performance.TryCreateEnemy(enemyName, enemyWeaponName, 0);

            // Slots 1 to 14 get soldiers, so 14 extra enemies are created. An empty list fills
            // them all with the default reference name.
            var soldierIds = new List<int>(BattleAssetManager.SharedInstance().GetSoldierList());
            if (soldierIds.Count <= 0)
            {
                for (int i = 1; i < 15; i++)
                {
                    performance.TryCreateEnemy(soldierRefName, null, i);
                }
            }
            else
            {
                var soldierLength = soldierIds.Count;
                for (int i = 1; i < 15; i++)
                {
                    // ランダムで設定する
                    var random = UnityEngine.Random.Range(0, soldierLength);
                    performance.TryCreateEnemy(MasterAsset.GetReferenceNameById(soldierIds[random]), null, i);
                }
            }

            // Unlike the appearance performances, the battle is not paused and no skip button is
            // shown here.
            MapCamera.Instance.CancelMove();
            battleController.Hidden();
        }

        /// <summary>
        /// パフォーマンスのパラメータを設定する
        /// </summary>
        private void SetPerformanceParameter(BattlePerformance battlePerformance, string baseName)
        {
            // The parameter asset sits in the same bundle as the prefab under a name derived by
            // GetParamName.
            var parameter = AssetLoader.GetLoadedAsset<BattlePerformanceParameter>(
                bundleName: BattlePerformance.GetBundleName(baseName),
                assetName: BattlePerformance.GetParamName(baseName));

            if (parameter == null)
            {
                Debug.LogError("Not found parameter file. " + baseName);
                return;
            }

            // 1 is used when no OverallEffect instance exists; otherwise the current weather
            // number is passed on.
            int weather = 1;
            if (OverallEffect.ExistsInstance())
            {
                weather = OverallEffect.SharedInstance().GetWeatherNumber();
            }
            battlePerformance.FetchParameter(parameter, weather);
        }

        /// <summary>
        /// チュートリアル2をクリアしたときの戦闘演出
        /// </summary>
        private void OpeningWinToHugeBoss(Action callBack)
        {
            // 仕様から逸脱しているがやむを得ない
            Singleton<TutorialManager>.Instance.SaveKPILog(TutorialManager.KPI_LOG_ID_BATTLE2_END_DEMO, true);

            // The KPI log above is saved before this lookup, so it is recorded even when the demo
            // cannot play.
            int hugeBossAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.HugeBoss, out hugeBossAssetId))
            {
                Debug.LogError("Can not get asset id of huge boss for plugin.");
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            var hugeBossModelName = BaseModel.GetAssetName(hugeBossAssetId);

            var baseName = "opening_win";
            var bundleName = BattlePerformance.GetBundleName(baseName);
            var tObject = AssetLoader.GetLoadedAsset<GameObject>(bundleName, baseName);
            // Missing prefab: the callback runs at once so the tutorial still proceeds.
            if (tObject == null)
            {
                Debug.LogError("Not found performance prefab. " + baseName);
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }

            var pObject = GameObject.Instantiate(tObject) as GameObject;
            // Copying the template name keeps the object name equal to the prefab name.
            pObject.name = tObject.name;
            var battlePerformance = pObject.AddComponent<BattlePerformance>();

            // The storyboard plays the InBattleEnd story; when it completes, the performance is
            // destroyed and the view removed.
            var storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
            PreProcessOfBattlePerformance(false);
            storyboardController.Setup(battleInfo.GetStoryCollection(), StoryCommands.DialogueType.InBattleEnd, false, ()=>{
                battlePerformance.DestroyPerformance();
                UIManager.instance.RemoveView("Storyboard");
            });
            storyboardController.Hide();
            // No end-of-performance callback is passed; the storyboard drives the end, and the
            // destroyed callback returns control through callBack.
            battlePerformance.Init(false, null, () =>
            {
                MapCamera.Instance.CancelMove();
                if (callBack != null)
                {
                    callBack();
                }
            }, false);
            // Skipping only calls OnStoryEnd on the storyboard; teardown is left to the
            // storyboard's completion handling.
            skipController.SetCallback(() =>
            {
                storyboardController.OnStoryEnd();
            });
            SetPerformanceParameter(battlePerformance, baseName);

            // The same huge boss model is placed in slots 0 through 9, ten copies in all.
            for (int i = 0; i < 10; i++)
            {
                battlePerformance.TryCreateSuperBoss(hugeBossModelName, i);
            }

            MapCamera.Instance.CancelMove();
            skipController.Show();
            // Hides the battle UI; the battle is not paused in this win performance.
            battleController.Hidden();
        }

        /// <summary>
        /// ボスに勝利
        /// </summary>
        private void WinToHugeBoss(Action callBack)
        {
            // Without a huge boss id the callback runs at once and no performance plays.
            int hugeBossAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.HugeBoss, out hugeBossAssetId))
            {
                Debug.LogError("Can not get asset id of huge boss for plugin.");
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            var hugeBossModelName = BaseModel.GetAssetName(hugeBossAssetId);

            var type = MasterAsset.GetObjectTypeById(hugeBossAssetId);
            // The win prefab is chosen by the huge boss's asset type.
            var baseName = BattlePerformance.GetBaseNameOfWinToHugeBoss(type);
            var bundleName = BattlePerformance.GetBundleName(baseName);
            var tObject = AssetLoader.GetLoadedAsset<GameObject>(bundleName, baseName);
            if (tObject == null)
            {
                Debug.LogError("Not found performance prefab. " + baseName);
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }

            var pObject = GameObject.Instantiate(tObject) as GameObject;
            pObject.name = pObject.name.Replace("(Clone)", string.Empty);
            var performance = pObject.AddComponent<BattlePerformance>();

            PreProcessOfBattlePerformance(false);
            Action endOfPerformenceCallback = null;

            // Unlike the normal win, this end callback shows the storyboard view before playing
            // the win dialogue.
            if (HasDialogueOfWin())
            {
                var storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
                endOfPerformenceCallback = () =>
                {
                    storyboardController.Show();
                    ShowDialogueOfWin(() =>
                    {
                        UIManager.instance.RemoveView("Storyboard");
                        performance.DestroyPerformance();
                    });
                };
                storyboardController.Hide();
            }
            // false matches the other win performances; the destroyed callback returns control
            // through callBack.
            performance.Init(
                false,
                endOfPerformenceCallback,
                () =>
                {
                    MapCamera.Instance.CancelMove();
                    if (callBack != null)
                    {
                        callBack();
                    }
                },
                false);

            SetPerformanceParameter(performance, baseName);

            int playerAssetId;
            if (!NoranecoPlugin.TryGetAssetId(SearchType.PlayingPlayerCharacter, out playerAssetId))
            {
                Debug.LogError("Can not get asset id of player1 for plugin.");
            }
            else
            {
                int weaponId;
                if (!NoranecoPlugin.TryGetWeaponId(SearchType.PlayingPlayerCharacter, out weaponId))
                {
                    Debug.LogError("Can not get asset id of player1 weapon for plugin.");
                }
                else
                {
                    var playerName = BaseModel.GetAssetName(playerAssetId);
                    var playerRefName = BaseModel.GetReferenceName(playerAssetId);
                    var playerWeaponName = string.Empty;
                    playerWeaponName = WeaponModel.GetWeaponAssetNameByWeaponId(weaponId);
                    performance.TryCreatePlayer(playerName, playerWeaponName, 0, playerRefName);
                }
            }

            // The huge boss model takes slot 0; no extra enemies are created for this win.
            performance.TryCreateSuperBoss(hugeBossModelName, 0);

            MapCamera.Instance.CancelMove();
            // The battle UI hides and the battle is not paused, as in the normal win.
            battleController.Hidden();
        }

        /// <summary>
        /// デッキメンバーが手下を倒したときのセリフをだす
        /// </summary>
        /// <param name="currentDeckIndex">Current deck index.</param>
        /// <param name="killCount">Kill count.</param>
        private void ShowKillingDialogue(int currentDeckIndex, int killCount)
        {
            // Shows a kill-count line and a serif from a random living teammate; when no teammate
            // is alive nothing is shown.
            MapEngine.FieldObjectStatus status;
            if (TryGetAliveSubMemberStatusAtRandom(currentDeckIndex, out status))
            {
                var subMemberPlayerId = status.id;
                ShowEventLineMessage(GameEvent.KillCount, killCount);
                ShowEventSerif(characterId: subMemberPlayerId, message: MasterCharacterDialogue.GetKillingText(subMemberPlayerId, killCount));
            }
        }

        /// <summary>
        /// デッキメンバーがサブボスを倒したときのセリフをだす
        /// </summary>
        /// <param name="currentDeckIndex">Current deck index.</param>
        private void ShowKillingSubBossDialogue(int currentDeckIndex, ref GameEventObject eventObject)
        {
            // Nothing is shown unless the current deck member's status is found; the gate line
            // message is reused with value 0.
            MapEngine.FieldObjectStatus playingPlayerStatus;
            if (MapEngine.SharedInstance().TryGetPlayerCharacterStatusByDeckIndex(currentDeckIndex, out playingPlayerStatus))
            {
                ShowEventLineMessage(GameEvent.GateOpend, 0);
                MapEngine.FieldObjectStatus notPlayingPlayerStatus;
                // A sub line and main line pair needs a living teammate and a player character
                // count above 1; otherwise the current member speaks a solo line.
                if (TryGetAliveSubMemberStatusAtRandom(currentDeckIndex, out notPlayingPlayerStatus) && GetAliveMemberNum() > 1)
                {
                    // The teammate's line is queued before the main member's reply.
                    ShowEventSerif(characterId: notPlayingPlayerStatus.id, message: MasterCharacterDialogue.GetKillingSubBossSubText(notPlayingPlayerStatus.id));
                    ShowEventSerif(characterId: playingPlayerStatus.id, message: MasterCharacterDialogue.GetKillingSubBossMainText(playingPlayerStatus.id));
                }
                else
                {
                    ShowEventSerif(characterId: playingPlayerStatus.id, message: MasterCharacterDialogue.GetKillingSubBossSoloText(playingPlayerStatus.id));
                }
            }
        }

        /// <summary>
        /// デッキメンバーの体力がピンチ以下になったときのセリフをだす
        /// </summary>
        /// <param name="currentDeckIndex">Current deck index.</param>
        private void ShowPinchDialogue(int currentDeckIndex)
        {
            // Same choice as the sub-boss dialogue: a pair of lines with a living teammate and
            // more than one player character, otherwise a solo pinch line.
            MapEngine.FieldObjectStatus playerStatus;
            if (MapEngine.SharedInstance().TryGetPlayerCharacterStatusByDeckIndex(currentDeckIndex, out playerStatus))
            {
                MapEngine.FieldObjectStatus subMemberPlayerStatus;
                if (TryGetAliveSubMemberStatusAtRandom(currentDeckIndex, out subMemberPlayerStatus) && GetAliveMemberNum() > 1)
                {
                    ShowEventSerif(characterId: subMemberPlayerStatus.id, message: MasterCharacterDialogue.GetPinchSubText(subMemberPlayerStatus.id));
                    ShowEventSerif(characterId: playerStatus.id, message: MasterCharacterDialogue.GetPinchMainText(playerStatus.id));
                }
                else
                {
                    ShowEventSerif(characterId: playerStatus.id, message: MasterCharacterDialogue.GetPinchSoloText(playerStatus.id));
                }
            }
        }

        /// <summary>
        /// 戦闘開始時の演奏を再生
        /// </summary>
        public void ShowBattleStartDialogue()
        {
            // Returns before the flag reset, so with skipStory the flag keeps its previous value.
            if (battleInfo.skipStory)
            {
                return;
            }

            IsShowingBattleStartDialogue = false;
            // A negative skitId means no story collection was found, so there is no start
            // dialogue.
            if (skitId < 0)
            {
                return;
            }

            // タップ時用
            skipController.SetCallback(() =>
            {
                // Tapping skip clears the flag. Dialogue is cancelled except in the tutorial
                // episode, whose storyboard handles its own ending.
                IsShowingBattleStartDialogue = false;
                if (battleInfo.masterStoryEpisode.id != MasterParameter.GetValue<int>("tutorial_episode_002", 0))
                {
                    CancelEventDialogues();
                }
            });
            // The skip button shows before the dialogue or tutorial performance starts.
            skipController.Show();

            // ゲームにとって致命的変更となるがやむなし
            if (battleInfo.masterStoryEpisode.id == MasterParameter.GetValue<int>("tutorial_episode_002", 0))
            {
                // The flag is set before the tutorial performance; its end, storyboard-completion
                // and skip callbacks clear it.
                IsShowingBattleStartDialogue = true;
                HugeBossAppearsForEp2();
            }
            else if (TryShowDialogue(StoryCommands.DialogueType.InBattleStart, () =>
            {
                // Cleared when the start dialogue finishes.
                IsShowingBattleStartDialogue = false;
            }))
            {
                // Normal BGM starts and the flag is set only when a start dialogue was actually
                // queued.
                NoranecoSoundEngine.GetInstance().Play(battleInfo.normalBGM, true, 0.5f);
                IsShowingBattleStartDialogue = true;
            }
        }

        /// <summary>
        /// 戦闘演出中のセリフが存在するか
        /// </summary>
        /// <returns><c>true</c> if has dialogue of performance; otherwise, <c>false</c>.</returns>
        public bool HasDialogueOfPerformance()
        {
            // True only when stories are not skipped and the collection holds an
            // InBattlePerformance piece with a non-empty timeline.
            if (battleInfo.skipStory)
            {
                return false;
            }

            if (storyCollection == null || !storyCollection.ContainsDialogue(StoryCommands.DialogueType.InBattlePerformance))
            {
                return false;
            }
            
            var storyPiece = storyCollection.GetStoryPiece(StoryCommands.DialogueType.InBattlePerformance);
            if (storyPiece != null && storyPiece.timeline.Count > 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// 戦闘演出中のセリフを再生
        /// </summary>
        /// <param name="endCallback">If set to <c>true</c> end call back.</param>
        public void ShowDialogueOfPerformance(Action endCallback)
        {
            // With no skit the callback runs at once, so the caller's teardown still happens.
            if (skitId < 0)
            {
                if (endCallback != null)
                {
                    endCallback();
                }
                return;
            }

            // When no piece with a non-empty timeline exists, TryShowDialogue returns false and
            // endCallback is not called here.
            TryShowDialogue(StoryCommands.DialogueType.InBattlePerformance, endCallback);
        }

        /// <summary>
        /// 戦闘後に表示するセリフが存在するか
        /// </summary>
        /// <returns><c>true</c> if has dialogue of win; otherwise, <c>false</c>.</returns>
        public bool HasDialogueOfWin()
        {
            // Same three checks as HasDialogueOfPerformance, for the InBattleEnd dialogue type.
            if (battleInfo.skipStory)
            {
                return false;
            }

            if (storyCollection == null || !storyCollection.ContainsDialogue(StoryCommands.DialogueType.InBattleEnd))
            {
                return false;
            }

            var storyPiece = storyCollection.GetStoryPiece(StoryCommands.DialogueType.InBattleEnd);
            if (storyPiece != null && storyPiece.timeline.Count > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 戦闘後に表示するセリフを再生
        /// </summary>
        public void ShowDialogueOfWin(Action endCallback)
        {
            // With no skit the callback runs at once, so the win performance is still destroyed.
            if (skitId < 0)
            {
                if (endCallback != null)
                {
                    endCallback();
                }
                return;
            }

            TryShowDialogue(StoryCommands.DialogueType.InBattleEnd, endCallback);
        }

        /// <summary>
        /// EventViewでセリフをだす
        /// </summary>
        /// <returns><c>true</c>, if show dialogue was tryed, <c>false</c> otherwise.</returns>
        /// <param name="dialogueType">Dialogue type.</param>
        /// <param name="endCallback">End callback.</param>
        public bool TryShowDialogue(StoryCommands.DialogueType dialogueType, Action endCallback = null)
        {
            // A missing collection or an empty timeline returns false without queuing anything or
            // calling endCallback.
            if (storyCollection == null)
            {
                return false;
            }

            var storyPiece = storyCollection.GetStoryPiece(dialogueType);
            if (storyPiece != null && storyPiece.timeline.Count > 0)
            {
                // Queuing first cancels any cancellable battle UI events, so a new dialogue
                // replaces pending ones.
                ShowEventDialogues(dialogues: dialogueType, onFinishDialogues: endCallback);
                return true;
            }

            return false;
        }

        /// <summary>
        /// 汎用メッセージを表示する
        /// </summary>
        private void ShowEventLineMessage(GameEvent gameEvent, int gameEventValue = 0)
        {
            // Each line message plays the count sound effect before the message event is queued.
            NoranecoSoundEngine.GetInstance().Play("se_battle_toubatsu_count",false,0.5f);
            SingletonMonoBehaviour<UIEventManager>.Instance.Add(new BattleLineMessageEvent(gameEvent, gameEventValue));
        }

        /// <summary>
        /// セリフを表示する
        /// </summary>
        private void ShowEventSerif(int characterId, string message)
        {
            // Queues a serif event; calls made one after another queue lines in that order.
            SingletonMonoBehaviour<UIEventManager>.Instance.Add(new BattleSerifEvent(characterId, message));
        }

        /// <summary>
        /// 会話を表示する
        /// </summary>
        private void ShowEventDialogues(StoryCommands.DialogueType dialogues, Action onFinishDialogues)
        {
            // Only cancellable battle events are dropped here, whereas CancelEventDialogues drops
            // every battle event.
            SingletonMonoBehaviour<UIEventManager>.Instance.Cancel(SceneType.Battle, UIEventManager.CancelType.Cancellable);
            SingletonMonoBehaviour<UIEventManager>.Instance.Add(new BattleDialogueEvent(storyCollection, dialogues, onFinishDialogues, battleInfo.isFirstTime));
        }

        /// <summary>
        /// 会話のキャンセル
        /// </summary>
        private void CancelEventDialogues()
        {
            // Clears all battle UI events of the battle scene, including non-cancellable ones.
            SingletonMonoBehaviour<UIEventManager>.Instance.Cancel(SceneType.Battle, UIEventManager.CancelType.All);
        }
        #region 戦闘画面からのコールバック

        /// <summary>
        /// プレイヤーの体力が0になった
        /// </summary>
        public void OnPlayerKilled(int deckIndex)
        {
            // Forwards the engine's HP-zero notification to PlayerKilled.
            PlayerKilled(deckIndex);
        }

        /// <summary>
        /// プレイヤーの体力がピンチを切った
        /// </summary>
        /// <param name="deckIndex"></param>
        public void OnPlayerPinched(int deckIndex)
        {
            // A deck index is recorded once; later pinch notifications for it change nothing.
            if (!spokenPinchCommentIds.Contains(deckIndex))
            {
                spokenPinchCommentIds.Add(deckIndex);
            }
        }

        /// <summary>
        /// プレイヤーは既にピンチの状態だったか
        /// </summary>
        /// <param name="deckIndex"></param>
        public bool WasAlreadyPinch(int deckIndex)
        {
            // The controller uses this to tell whether a deck member had already entered a pinch
            // before.
            return spokenPinchCommentIds.Contains(deckIndex);
        }

        #endregion

        /// <summary>
        /// Checks deck indices 0, 1 and 2, skipping the current one and any member with hpPercent
        /// of 0 or less. With current index 1 and index 2 at zero HP, index 0 is returned.
        /// </summary>
        private bool TryGetAliveSubMemberStatusAtRandom(int currentDeckIndex, out MapEngine.FieldObjectStatus status)
        {
            status = null;
            var activeList = new List<MapEngine.FieldObjectStatus>();
            for (int i = 0; i < 3; i++)
            {
                if (i == currentDeckIndex)
                {
                    continue;
                }
				MapEngine.FieldObjectStatus fieldObjectStatus;
				if (MapEngine.SharedInstance().TryGetPlayerCharacterStatusByDeckIndex(i, out fieldObjectStatus) 
					&& fieldObjectStatus.hpPercent > 0) 
				{
					activeList.Add (fieldObjectStatus);
				}
            }
            if (activeList.Count > 0)
            {
                // The integer Random.Range excludes the upper bound, so every living candidate has
                // an equal chance.
                var index = UnityEngine.Random.Range(0, activeList.Count);
                status = activeList[index];
                return true;
            }
            return false;
        }

        private int GetAliveMemberNum()
        {
            // Returns the engine's player character count, without filtering on HP.
            return MapEngine.SharedInstance().GetPlayerCharacterCount();
        }
    }
}
