/*
 * Runs the quest map screen in two modes, a story map and an expedition map, as a state machine
 * over State, with ChangeState as the only dispatcher. A Setup method picks initState before
 * loading. PreloadAssets and OnBeforeEnter then load bundles and wait for story data, expedition
 * data and assets. OnEnter chooses the first expedition screen from the expedition's status. Each
 * screen shows its controllers and pushes back-button callbacks that undo it, so pushes and pops
 * must stay paired as screens change. Fields such as battleInfo, originPart, cameraUI and the
 * controllers are shared by every state handler.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.Sound;
using System.Collections;
using System.Collections.Generic;
using Helper = Jalsato.Service.Noraneco.GameData.Helper;
using Weapon = Jalsato.Service.Noraneco.GameData.Weapon;

namespace Jalsato.Service.Noraneco
{

    /// <summary>
    /// The current screen lives in the state field. ChangeState writes it and then runs a handler,
    /// while a few back callbacks write it directly so that no handler runs again.
    /// </summary>
    public class QuestMapScene : BaseScene<QuestMapScene.State>
    {
        /// <summary>
        /// Screens the scene can show. initState is only StoryMap or ExpeditionMap, set by the
        /// Setup methods, and the other values are reached from inside the flows.
        /// </summary>
        public enum State
        {
            StoryMap,
            HelperList,
            BattleDeckSelect,
            CharaDetail,
            ExpeditionMap,
            ExpeditionMakeTeam,
            ExpeditionMain,
            ExpeditionRestart,
            ExpeditionDeckSelect,
            ExpeditionRestartTimeLeft
        }

        public enum QuestMapMode
        {
            Story,
            Expedition,
        }

        /// <summary>
        /// Key into player.expedition.parts for the part the expedition map shows.
        /// InitExpeditionMap reads it, and OnExpeditionRestart reads it again after fresh data
        /// arrives.
        /// </summary>
        private static int expeditionStoryPartId = 510001;

        /// <summary>
        /// Root part of the story map, passed to both the 2D and 3D map init calls as originPart.
        /// </summary>
        private static int initialStoryPartId = 10001;
        /// <summary>
        /// Episode where GetCurrentStoryEpisode starts walking forward along the chain of
        /// successors.
        /// </summary>
        private static int initialStoryEpisodeId = 110003;

        /// <summary>
        /// Cycle order for the difficulty selector. currentDifficultyIndex indexes it and wraps to
        /// 0 past the end, so index 0 is Normal and any other index is treated as hard when the
        /// stage list opens.
        /// </summary>
        private static List<StoryPart.QuestModeDifficulty> difficultyOrder = new List<StoryPart.QuestModeDifficulty> {
            StoryPart.QuestModeDifficulty.Normal,
            StoryPart.QuestModeDifficulty.Hard,
        };

        /// <summary>
        /// Controllers are created on first use by InitViewController or UIManager.AddView, then
        /// kept and reused across states. Null checks guard the ones a path may reach before they
        /// exist.
        /// </summary>
        private QuestMap3DController questMap3DController;
        private HelperListController helperListController;
        private BattleDeckSelectController battleDeckSelectController;
        private ExpeditionMap3DController expeditionMap3DController;
        private QuestMapController questMapController;
        private ExpeditionMapController expeditionMapController;
        private ExpeditionTeamListController teamListController;
        private ExpeditionTeamEditController teamEditController;
        private ExpeditionBattleDeckSelectController deckSelectController;
        private ExpeditionDeckListController expeditionDeckListController;
        private CharaDeckListController charaDeckListController;
        private ChangeEquipmentListController weaponListController;

        /// <summary>
        /// Episode handed in by SetupStoryMode or SetupExpeditionMode. It only goes to the 3D map's
        /// init call; battles are built from the stage the player taps.
        /// </summary>
        private StoryEpisode.Element selectedEpisode;
        /// <summary>
        /// Read by PreloadAssets, OnBeforeEnter and OnEnter to choose the mode. If no Setup method
        /// ran, it keeps the enum's first value, StoryMap.
        /// </summary>
        private State initState;
        /// <summary>
        /// Cleared by SetupExpeditionMode and set from the GetExpedition callback whatever its
        /// errorCode. OnBeforeEnter polls it only in expedition mode.
        /// </summary>
        private bool expeditionDataReady = false;
        public StoryEpisode.Element currentStoryEpisode;
        /// <summary>
        /// First episode of the last chapter tapped on the expedition map. The go-battle button on
        /// expedition deck select starts this episode.
        /// </summary>
        private int selectExpeditionEpisodeId;
        /// <summary>
        /// Built when a story stage is chosen, then carried through the helper list and deck select
        /// screens to GoBattle.
        /// </summary>
        private BattleInfo battleInfo;
        /// <summary>
        /// Part behind the current map: the story root part, or the expedition part, which is
        /// reloaded after an expedition restart.
        /// </summary>
        private Player.Part originPart;
        /// <summary>
        /// Index into difficultyOrder. It is persisted in player prefs under the story difficulty
        /// key and range-checked on load.
        /// </summary>
        private int currentDifficultyIndex;
        /// <summary>
        /// Camera filled in through ref by UIUtility.SetupCharaDetailCamera when a detail view
        /// opens. The setup helpers hide it, and OnAfterExit and Destroy destroy it and reset it to
        /// null.
        /// </summary>
        private UnityEngine.Camera cameraUI;

        /// <summary>
        /// The base receives SceneType.QuestScene, which later selects this scene's BGM through
        /// sceneType. Callers obtain instances through Create.
        /// </summary>
        protected QuestMapScene() : base(SceneType.QuestScene)
        {
        }

        public static QuestMapScene Create()
        {
            return new QuestMapScene();
        }

        /// <summary>
        /// Clears views and destroys the detail camera before base teardown. OnAfterExit does the
        /// same camera cleanup, and the null reset means whichever runs second finds nothing left
        /// to destroy.
        /// </summary>
        public override void Destroy()
        {
            sceneViews.Clear();
            if (cameraUI != null)
            {
                UnityEngine.Object.Destroy(cameraUI.gameObject);
                cameraUI = null;
            }
            base.Destroy();
        }

        public void SetupStoryMode(StoryEpisode.Element selectedStoryEpisode)
        {
            selectedEpisode = selectedStoryEpisode;
            initState = State.StoryMap;
        }

        /// <summary>
        /// Starts fetching the expedition right away so the request overlaps asset loading. The
        /// callback only flips expeditionDataReady, which lets OnBeforeEnter stop waiting.
        /// </summary>
        public void SetupExpeditionMode(StoryEpisode.Element selectedExpeditionEpisode)
        {
            selectedEpisode = selectedExpeditionEpisode;
            initState = State.ExpeditionMap;
            expeditionDataReady = false;
            GameDataManager.Instance.player.GetExpedition((ErrorCode errorCode, Expedition expedition) =>
            {
                expeditionDataReady = true;
            });
        }

        /// <summary>
        /// Queues the shared quest map image bundle plus the map bundle for the chosen mode, then
        /// yields once. It does not wait for the loads to finish; OnBeforeEnter does that by
        /// polling allAssetsReady.
        /// </summary>
        override protected IEnumerator PreloadAssets()
        {
            var requiredImageAssets = new List<string>(){ "ui/uiimage/questmap.unity3d" };
            if (initState == State.ExpeditionMap)
            {
                requiredImageAssets.Add(UIUtility.GetQuestMapAssetBundlePath("qmap_expedition_001"));
            }
            else
            {
                requiredImageAssets.Add(UIUtility.GetQuestMapAssetBundlePath("qmap_story_001"));
            }
            AssetLoader.LoadAssets(AssetLoader.noBattleAssetBundles, AssetLoader.AssetType.NoBattle);
            AssetLoader.LoadAssets(requiredImageAssets.ToArray(), AssetLoader.AssetType.None);
            yield return null;
        }

        /// <summary>
        /// Sets up the scene before it appears. Back goes home and the home 3D view is hidden. It
        /// then waits frame by frame for story data, expedition data in expedition mode, and every
        /// queued asset. Only after all three are ready does it set the frame and background and
        /// run the first state, so map controllers never initialise on missing data.
        /// </summary>
        public override IEnumerator OnBeforeEnter()
        {
            RegisterOnBack(() =>
            {
                SceneChangeUtility.ChangeHomeScene();
            });

            Home3DManager.Instance.Show(false);
            yield return base.OnBeforeEnter();

            UIUtility.LoadSceneBGM(sceneType);
            AssetLoader.LoadAssets(AssetLoader.noBattleAssetBundles, AssetLoader.AssetType.NoBattle);
            // Spins one frame at a time until story data is loaded, with no timeout.
            while (!(GameDataManager.Instance.player.story.isLoaded))
            {
                yield return null;
            }
            if (initState == State.ExpeditionMap)
            {
                while (!expeditionDataReady)
                {
                    yield return null;
                }
            }
            // Covers both the bundles queued in PreloadAssets and the ones queued just above.
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }

            // The common frame must exist before any state runs, because later handlers switch its
            // mode through commonFrameController.
            SetCommonFrame(null);
            commonFrameController.SetInventoryMode();

            // The shared temporary background starts hidden. CaptureFade and SetupCaptureBgCamera
            // show it again when a captured map image is needed.
            TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            background.gameObject.SetActive(false);

            // With no active expedition, the team list and team edit controllers are created here,
            // ahead of OnEnter, which moves straight to ExpeditionMakeTeam in that case.
            if (initState == State.ExpeditionMap)
            {
                Expedition expedition = GameDataManager.Instance.player.expedition;
                if (!expedition.IsActive())
                {
                    InitViewController<ExpeditionTeamListController>(ref teamListController, "expeditionTeamList", UICanvasSortOrder.ExpeditionTeamList, false);
                    InitViewController<ExpeditionTeamEditController>(ref teamEditController, "expeditionTeamEdit", UICanvasSortOrder.ExpeditionTeamEdit, false);
                }
            }

            // Runs InitStoryMap or InitExpeditionMap. For expeditions, the screen shown on top of
            // the map is chosen later in OnEnter.
            SetState(initState);
            yield return UIEventManager.Instance.Preload();
            // Story mode queues the header image for the chapter of the furthest playable episode,
            // which is the same episode the map opens on.
            if (initState == State.StoryMap)
            {
                Player.Episode episode = GetCurrentStoryEpisode();
                if (episode != null)
                {
                    PreloadQheader(episode.chapter.masterStoryChapter.questHeaderId);
                }
            }
        }

        /// <summary>
        /// Builds the bundle name from the id with three-digit zero padding: 7 gives qheader_007
        /// and 123 gives qheader_123, while longer ids keep all their digits. The load is queued,
        /// not awaited.
        /// </summary>
        void PreloadQheader(int qheaderId)
        {
            var loadAsset = string.Format("qheader_{0:000}", qheaderId);
            AssetLoader.LoadAssets(new string[]{
                UIUtility.GetQuestHeaderImageAssetBundlePath(loadAsset)
            }, AssetLoader.AssetType.None);
        }

        /// <summary>
        /// Enables UI events and plays BGM. In expedition mode it then picks the screen: no active
        /// expedition leads to team building, an active one whose team has no member with hp above
        /// 0 leads to the restart prompt, and otherwise the main map opens.
        /// </summary>
        override public IEnumerator OnEnter()
        {
            UIEventManager.Instance.shouldExecute = true;
            UIUtility.PlaySceneBGM(sceneType);
            if (initState == State.ExpeditionMap)
            {
                Expedition expedition = GameDataManager.Instance.player.expedition;
                if (!expedition.IsActive())
                {
                    SetState(State.ExpeditionMakeTeam);
                }
                else if (!IsExpeditionTeamAlive())
                {
                    SetState(State.ExpeditionRestartTimeLeft);
                }
                else
                {
                    SetState(State.ExpeditionMain);
                }
            }
            yield return base.OnEnter();
        }

        /// <summary>
        /// Undoes what OnEnter enabled. It hides deck select, destroys the detail camera, cancels
        /// this scene's cancellable UI events and stops UI event execution before base exit.
        /// </summary>
        override public IEnumerator OnAfterExit()
        {
            if (battleDeckSelectController != null)
            {
                battleDeckSelectController.gameObject.SetActive(false);
            }
            if (cameraUI != null)
            {
                UnityEngine.Object.Destroy(cameraUI.gameObject);
                cameraUI = null;
            }
            UIEventManager.Instance.Cancel(SceneType.QuestScene, UIEventManager.CancelType.Cancellable);
            UIEventManager.Instance.shouldExecute = false;
            yield return base.OnAfterExit();
        }

        /// <summary>
        /// The new value is written before the handler runs, so code inside a handler already sees
        /// the new state. A value with no case logs an error, and state still holds it.
        /// </summary>
        private void ChangeState(State nextState)
        {
            state = nextState;
            switch (state)
            {
            case State.StoryMap:
                InitStoryMap();
                break;
            case State.HelperList:
                OnHelperList();
                break;
            case State.BattleDeckSelect:
                OnBattleDeckSelect();
                break;
            case State.ExpeditionMap:
                InitExpeditionMap();
                break;
            case State.ExpeditionMakeTeam:
                OnExpeditionMakeTeam();
                break;
            case State.ExpeditionMain:
                OnExpeditionMain();
                break;
            case State.ExpeditionRestart:
                OnExpeditionRestart();
                break;
            case State.ExpeditionDeckSelect:
                OnExpeditionDeckSelect();
                break;
            case State.ExpeditionRestartTimeLeft:
                OnExpeditionRestartTimeLeft();
                break;
            default:
                Debug.LogError("invalid state:" + state);
                break;
            }
        }

        /// <summary>
        /// Blocks the escape key and all input for the whole delay so no tap or back press lands
        /// between screens. It switches state and then releases both.
        /// </summary>
        private IEnumerator ChangeStateCoroutine(State state, float delay)
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            yield return new UnityEngine.WaitForSeconds(delay);

            ChangeState(state);
            SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
        }

        /// <summary>
        /// A delay of zero or less switches immediately within the caller's call. A positive delay
        /// runs the switch on GameSceneManager's coroutine runner; for example, 0.1f waits 0.1
        /// seconds of scaled game time, because WaitForSeconds follows timeScale.
        /// </summary>
        private void SetState(State nextState, float delay = 0f)
        {
            if (delay > 0f)
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(ChangeStateCoroutine(nextState, delay));
            }
            else
            {
                ChangeState(nextState);
            }
        }

        /// <summary>
        /// Scans every episode for the one whose master from field equals the given id, meaning the
        /// episode that follows it. It returns the first match in the order Values yields, or null
        /// when nothing follows.
        /// </summary>
        private Player.Episode GetNextEpisode(int masterStoryEpisodeId)
        {
            foreach (Player.Episode episode in StoryUtility.Instance.GetAllEpisode().Values)
            {
                if (masterStoryEpisodeId == episode.masterStoryEpisode.from)
                {
                    return episode;
                }
            }
            return null;
        }

        /// <summary>
        /// Walks forward from initialStoryEpisodeId while the next episode exists and is playable,
        /// and returns the last episode reached. For a chain A→B→C where C is not playable, the
        /// result is B. Each step rescans all episodes.
        /// </summary>
        private Player.Episode GetCurrentStoryEpisode()
        {
            Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById(initialStoryEpisodeId);
            while (true)
            {
                Player.Episode nextEpisode = GetNextEpisode(episode.masterStoryEpisode.id);
                if (nextEpisode == null || !nextEpisode.IsPlayable()) break;
                episode = nextEpisode;
            }
            return episode;
        }

        /// <summary>
        /// Builds the story map. It restores the saved difficulty and creates the 2D map for the
        /// root part and current episode. The navigator line shows until that episode's part is
        /// done. It then creates the 3D map, whose stage-tap handler opens the stage list and, once
        /// a stage is picked, leads on to HelperList.
        /// </summary>
        private void InitStoryMap()
        {
            // 現在の難易度取得
            currentDifficultyIndex = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_DIFFICULTY_INDEX);
            // A stored index outside difficultyOrder, such as -1 or 5, falls back to 0, which is
            // Normal.
            if (currentDifficultyIndex < 0 || currentDifficultyIndex >= difficultyOrder.Count)
            {
                currentDifficultyIndex = 0;
            }
            originPart= StoryUtility.Instance.GetPartDataById(initialStoryPartId);

            questMapController = UIManager.instance.AddView("questMap") as QuestMapController;
            Player.Episode episode = GetCurrentStoryEpisode();
            questMapController.Init(originPart, episode);

            // The navigator line with the episode's dialogue shows only while the current
            // episode's part is unfinished. Once the part is done, the line is hidden.
            if (!episode.chapter.part.IsDone())
            {
                questMapController.singleTitleAndSerif.SetNaviText(
                    MasterText.Localize("ui_navi_chara_name_story"),
                    MasterText.Localize(episode.masterStoryEpisode.secretaryDialogue)
                );
            }
            else
            {
                questMapController.singleTitleAndSerif.HideNaviText();
            }
            questMapController.OnEntryAnimation();

            // The selector appears once the root part is done, or whenever a nonzero index was
            // saved, so a stored Hard choice can still be switched back.
            if (originPart.IsDone() || currentDifficultyIndex > 0)
            {
                // Each tap advances the index and wraps, so with two entries it goes 0→1→0. Both
                // the 2D and 3D maps get the new difficulty, and the index is saved right away.
                questMapController.ShowDefficultySelecter(difficultyOrder[currentDifficultyIndex], () => {
                        currentDifficultyIndex++;
                        if (currentDifficultyIndex >= difficultyOrder.Count)
                        {
                            currentDifficultyIndex = 0;
                        }
                        StoryPart.QuestModeDifficulty difficulty = difficultyOrder[currentDifficultyIndex];
                        questMapController.ChangeDifficulty(difficulty);
                        questMap3DController.ChangeDifficulty(difficulty);
                        UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_DIFFICULTY_INDEX,currentDifficultyIndex );
                    }
                );
            }

            // The 3D map is created after the selector callback is registered. The callback reads
            // questMap3DController only when tapped, and by then it has been assigned.
            questMap3DController = UIManager.instance.AddView("questMap3D") as QuestMap3DController;
            questMap3DController.InitForStory(questMapController, originPart, selectedEpisode, difficultyOrder[currentDifficultyIndex]);
            questMap3DController.OnEntryAnimation();
            
            // Each stage tap plays the selection animation, opens the stage list for that chapter
            // with the hard flag, and installs a tap-area handler and a back callback, both of
            // which close the list.
            questMap3DController.SetOnTapStageAction((Player.Chapter originChapter, Player.Chapter chapter) =>
            {
                // Any index other than 0 counts as hard.
                bool isHard = (currentDifficultyIndex != 0);
                questMap3DController.OnSelectStartAnimation(originChapter.masterStoryChapter.id);
                questMapController.ShowStageList(chapter, (int storyEpisodeId) =>
                {
                    // A capture of the 3D map fades in over 0.25 seconds to cover the switch. Only
                    // after the fade finishes is battleInfo built and HelperList entered.
                    CaptureFade(0.25f, () =>
                    {
                        questMapController.singleStageList.gameObject.SetActive(false);

                        TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
                        // Lowers the background from the sorting order CaptureFade gave it to the
                        // value SetupCaptureBgCamera also uses.
                        background.canvas.sortingOrder = 1501;

                        battleInfo = CreateBattleInfoOfSingleModeBattle(storyEpisodeId);
                        SetState(State.HelperList);
                    });
                }, isHard);
                
                // A tap outside first closes an open stage detail. Otherwise it closes the list
                // and pops the back callback pushed below, which keeps the back stack balanced.
                questMapController.tapArea.onUpAction = () =>
                {
                    if (questMapController.showStageDetail)
                    {
                        questMapController.HideStageDetail();
                    }
                    else
                    {
                        questMap3DController.OnSelectEndAnimation();
                        questMapController.HideStageList();
                        UIUtility.PopBackButtonCallback();
                    }
                };

                // Pushed once per stage tap. The tap-area path above pops it, and the back-button
                // path runs this closing code instead.
                UIUtility.PushBackButtonCallback(() =>
                {
                    questMap3DController.OnSelectEndAnimation();
                    questMapController.HideStageList();
                });
            });
        }

        /// <summary>
        /// Hides both maps, plus deck select when returning from it, and shows the helper list for
        /// battleInfo. Picking a helper pops this screen's back callback and moves to
        /// BattleDeckSelect after 0.1 seconds. Detail views swap in the detail camera, and closing
        /// them brings back the captured map background.
        /// </summary>
        private void OnHelperList()
        {
            if (battleDeckSelectController != null)
            {
                battleDeckSelectController.gameObject.SetActive(false);
            }
            questMapController.gameObject.SetActive(false);
            questMap3DController.gameObject.SetActive(false);

            InitViewController<HelperListController>(ref helperListController, "helperList", UICanvasSortOrder.QuestMapHelperList);
            commonFrameController.SetBattleDeckEditMode();
            helperListController.gameObject.SetActive(true);
            helperListController.Init(battleInfo, () =>
            {
                UIUtility.PopBackButtonCallback();
                SetState(State.BattleDeckSelect, 0.1f);
            }, (Jalsato.Service.Noraneco.GameData.Helper helper) =>
            {
                UIUtility.ShowHelperDetail(helper, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    helperListController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupCaptureBgCamera();
                    helperListController.gameObject.SetActive(true);
                });
            });

            // Back from the helper list returns to the existing story map without running
            // InitStoryMap again. It re-shows both maps, replays the 3D ShowStart animation from
            // its beginning, and fades the capture out over 0.25 seconds.
            UIUtility.PushBackButtonCallback(() =>
            {
                helperListController.gameObject.SetActive(false);
                questMapController.gameObject.SetActive(true);
                questMap3DController.gameObject.SetActive(true);
                questMap3DController.animator.Play("ShowStart", 0, 0.0f);
                questMap3DController.OnCloudHide();

                if (cameraUI != null)
                {
                    cameraUI.gameObject.SetActive(false);
                }

                TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
                // Puts the background back at the sorting order CaptureFade used before the
                // fade-out runs.
                background.canvas.sortingOrder = 9001;
                LeanTween.value(1f, 0f, 0.25f).setOnUpdate((float value) => {
                    background.GetCaptureImage().color = new UnityEngine.Color(1f,1f,1f, value);
                }).setOnComplete(() =>
                {
                    // State is written directly rather than through SetState, so the map built
                    // earlier stays and its handlers are not registered twice. The stage list is
                    // re-shown because it was hidden before the fade-in.
                    state = State.StoryMap;
                    background.gameObject.SetActive(false);
                    background.GetCaptureImage().color = UnityEngine.Color.white;
                    questMapController.singleStageList.gameObject.SetActive(true);
                });
            });
        }

        /// <summary>
        /// Picks a random starting slot from 0 to 2 in the current deck and checks up to three
        /// slots in a cycle. If slot 2 is empty, for example, it tries 0 and then 1. When a
        /// character is found, it queues that character's home-voice bundle, waits at most 1
        /// second, then plays the go-battle voice.
        /// </summary>
        private IEnumerator PlayBattleCry()
        {
            ICharacterDeck currentDeck = GameDataManager.Instance.player.characterDeckCollection.GetCurrentDeck();
            int i = 0;
            // Integer Random.Range excludes its upper bound, so the start slot is 0, 1 or 2.
            int randomPick = UnityEngine.Random.Range(0, 3);
            ICharacter randomCharacter = null;
            while (i < 3)
            {
                randomCharacter = currentDeck.GetCharacter(randomPick);
                if (randomCharacter != null)
                {
                    break;
                }
                if (randomPick >= 2)
                {
                    randomPick = 0;
                }
                else
                {
                    randomPick++;
                }
                i++;
            }

            if (randomCharacter != null)
            {
                Asset.Element master = Asset.Get(randomCharacter.masterObject.masterAssetId);
                var assetName = SoundUtility.ConvertYugoAndAkiraAssetName(master.assetName);
                AssetLoader.LoadAssets(new string[] { SoundUtility.GetAssetBundleNameOfCharaHomeVoice(assetName) }, AssetLoader.AssetType.None);

                // realtimeSinceStartup ignores timeScale, so the 1-second cap holds even when game
                // time is slowed. On timeout the voice is skipped and the battle still starts.
                var sTime = UnityEngine.Time.realtimeSinceStartup;
                while (!AssetLoader.allAssetsReady)
                {
                    if (UnityEngine.Time.realtimeSinceStartup - sTime > 1.0f)
                    {
                        yield break;
                    }
                    yield return null;
                }

                NoranecoSoundEngine.GetInstance().Play("voice_home_" + assetName + "_go_battle", false, 0.5f);
            }
        }

        /// <summary>
        /// Shows deck selection for battleInfo. Go-battle runs GoBattle on GameSceneManager's
        /// coroutine runner. Four detail callbacks cover deck characters, weapons, the helper and
        /// the helper's weapon, and each hides this screen while the detail is open and restores it
        /// with the captured map behind.
        /// </summary>
        private void OnBattleDeckSelect()
        {
            helperListController.gameObject.SetActive(false);

            InitViewController<BattleDeckSelectController>(ref battleDeckSelectController, "battleDeckSelect", UICanvasSortOrder.QuestMapBattleDeckSelect, false);
            commonFrameController.SetBattleDeckSelectMode();
            battleDeckSelectController.gameObject.SetActive(true);
            battleDeckSelectController.goBattle.button.onUpAction = () =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(GoBattle());
            };

            battleDeckSelectController.Init(battleInfo, (Jalsato.Service.Noraneco.GameData.ICharacter chara) =>
            {
                UIUtility.ShowCharaDetail(chara, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupCaptureBgCamera();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            }, (Jalsato.Service.Noraneco.GameData.IWeapon weapon) =>
            {
                UIUtility.ShowWeaponDetail(weapon, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupCaptureBgCamera();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            }, (Jalsato.Service.Noraneco.GameData.Helper helper) =>
            {
                UIUtility.ShowHelperDetail(helper, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupCaptureBgCamera();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            }, (Jalsato.Service.Noraneco.GameData.Weapon weapon) =>
            {
                // The helper's weapon is shown by master id, level and skill level, not through an
                // IWeapon like the player's own weapons.
                UIUtility.ShowWeaponDetail(weapon.masterWeaponId, weapon.level, weapon.skillLevel, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupCaptureBgCamera();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            });

            // Back returns to HelperList after 0.1 seconds, which runs OnHelperList again and
            // pushes that screen's back callback afresh.
            UIUtility.PushBackButtonCallback(() =>
            {
                SetState(State.HelperList, 0.1f);
            });
        }

        /// <summary>
        /// Builds the expedition map. It uses the expedition part from server data, the episode
        /// saved in prefs or a default, the shared 2D map with its title line hidden, and the 3D
        /// map. The 3D map's stage-tap handler opens the stage detail and arms its go-battle
        /// button.
        /// </summary>
        private void InitExpeditionMap()
        {
            InitViewController<ExpeditionMapController>(ref expeditionMapController, "expeditionMap", true);

            originPart = GameDataManager.Instance.player.expedition.parts[expeditionStoryPartId];
            // The default episode is the first episode of the earliest chapter, found by following
            // from links back from the part's first listed chapter. Despite its name,
            // initChapterId holds an episode id.
            int initChapterId = GetFirstChapterInPart(originPart).episodes[0].masterStoryEpisode.id;
            int episodeId = UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_CURRENT_EXPEDITON_EPISODE_ID, initChapterId);

            Player.Episode episode = StoryUtility.Instance.GetEpisodeDataById(episodeId);

            questMapController = UIManager.instance.AddView("questMap") as QuestMapController;
            questMapController.Init(originPart, episode);
            questMapController.OnEntryAnimation();
            questMapController.singleTitleAndSerif.gameObject.SetActive(false);

            expeditionMap3DController = UIManager.instance.AddView("expeditionMap3D") as ExpeditionMap3DController;
            expeditionMap3DController.InitForExpedition(questMapController,expeditionMapController, originPart, selectedEpisode);           
            expeditionMap3DController.OnEntryAnimation();
            expeditionMap3DController.SetOnTapStageAction((Player.Chapter originChapter , Player.Chapter chapter) =>
            {
                // The tapped chapter's first episode is always the one the expedition battle will
                // start.
                selectExpeditionEpisodeId = chapter.episodes[0].masterStoryEpisode.id;

                expeditionMap3DController.OnSelectStartAnimation(originChapter.masterStoryChapter.id);
                expeditionMapController.ShowStageDetail(selectExpeditionEpisodeId);
                expeditionMapController.SetLevelSelectorVisible(false);
                // Captures the 3D map before leaving the map screen. Detail views reached from
                // deck select can then show that image as background.
                expeditionMapController.stageDetailWidet.goBattle.button.onUpAction = () =>
                {
                    CaptureMap(expeditionMap3DController.mainCamera);
                    SetState(State.ExpeditionDeckSelect);
                };

                // Closes the stage detail, restores the level selector and pops the back callback
                // pushed just below.
                questMapController.tapArea.onUpAction = () =>
                {
                    expeditionMap3DController.OnSelectEndAnimation();
                    expeditionMapController.HideStageDetail();
                    expeditionMapController.SetLevelSelectorVisible(true);
                    UIUtility.PopBackButtonCallback();
                };

                UIUtility.PushBackButtonCallback(() =>
                {
                    expeditionMap3DController.OnSelectEndAnimation();
                    expeditionMapController.HideStageDetail();
                    expeditionMapController.SetLevelSelectorVisible(true);
                });
            });

            // Init runs after the tap handler is in place, followed by the hint button that opens
            // the expedition FAQ.
            expeditionMapController.Init();
            expeditionMapController.topRightWidet.hint.onUpAction = () =>
            {
                UIUtility.OpenFAQExpedition();
            };
        }

        /// <summary>
        /// Team building runs team list, then team edit, then a confirm modal, then two server
        /// calls, then ExpeditionRestart. Every step reads the team from
        /// teamListController.listWidget, so swaps and equipment changes made in sub-screens are
        /// written back there.
        /// </summary>
        private void OnExpeditionMakeTeam()
        {
            expeditionMapController.gameObject.SetActive(false);

            InitViewController<ExpeditionTeamListController>(ref teamListController, "expeditionTeamList", UICanvasSortOrder.ExpeditionTeamList);
            teamListController.gameObject.SetActive(true);
            teamListController.Init((Jalsato.Service.Noraneco.GameData.ICharacter chara) =>
            {
                UIUtility.ShowCharaDetail(chara, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    teamListController.gameObject.SetActive(false);
                    ShowExpeditionMap(false);
                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    teamListController.gameObject.SetActive(true);
                });
            });
            teamListController.listWidget.decide.button.onUpAction = () =>
            {
                teamListController.gameObject.SetActive(false);

                InitViewController<ExpeditionTeamEditController>(ref teamEditController, "expeditionTeamEdit", UICanvasSortOrder.ExpeditionTeamEdit);
                teamEditController.gameObject.SetActive(true);
                // Slot callbacks open the character picker or the equipment list for that slot's
                // member. Returning from either re-reads the team from the list widget so the edit
                // screen shows the change.
                teamEditController.Init(teamListController.listWidget.GetTeamCharacters(), (int index, ICharacter chara) =>
                {
                    teamEditController.gameObject.SetActive(false);
                    ShowCharaDeckList(chara, (Jalsato.Service.Noraneco.GameData.ICharacter charaAfter) =>
                    {
                        teamListController.listWidget.SwapCharacter(chara, charaAfter);
                    }, () =>
                    {
                        teamEditController.Refresh(teamListController.listWidget.GetTeamCharacters());
                        teamEditController.gameObject.SetActive(true);
                    });
                }, (int index, Jalsato.Service.Noraneco.GameData.IWeapon weapon) =>
                {
                    teamEditController.gameObject.SetActive(false);
                    // Equipment is changed on the weapon's current owner, found through
                    // weapon.my.GetOwner.
                    ShowChangeEquipmentList(weapon.my.GetOwner(), () =>
                    {
                        teamEditController.gameObject.SetActive(true);
                        teamEditController.listWidget.Refresh(teamListController.listWidget.GetTeamCharacters());
                    });
                }, (Jalsato.Service.Noraneco.GameData.ICharacter chara) =>
                {
                    UIUtility.ShowCharaDetail(chara, () =>
                    {
                        UIUtility.SetupCharaDetailCamera(ref cameraUI);
                        ShowExpeditionMap(false);
                        teamEditController.gameObject.SetActive(false);
                    }, () =>
                    {
                        SetupWorldCamera();
                        ShowExpeditionMap(true);
                        teamEditController.gameObject.SetActive(true);
                    });
                }, (Jalsato.Service.Noraneco.GameData.IWeapon weapon) =>
                {
                    UIUtility.ShowWeaponDetail(weapon, () =>
                    {
                        UIUtility.SetupCharaDetailCamera(ref cameraUI);
                        ShowExpeditionMap(false);
                        teamEditController.gameObject.SetActive(false);
                    }, () =>
                    {
                        SetupWorldCamera();
                        ShowExpeditionMap(true);
                        teamEditController.gameObject.SetActive(true);
                    });
                });
                // On-screen back returns to the team list and pops the back callback pushed for
                // this edit screen.
                teamEditController.bottomWidget.back.button.onUpAction = () =>
                {
                    teamListController.gameObject.SetActive(true);
                    teamListController.Refresh();
                    teamEditController.gameObject.SetActive(false);
                    UIUtility.PopBackButtonCallback();
                };
                // Decide asks for confirmation first. Only the confirm branch sends anything;
                // cancel leaves both screens as they are.
                teamEditController.bottomWidget.decide.button.onUpAction = () =>
                {
                    ModalWindowSController windowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                    windowSController.SetExpeditionFirstDeckConfirmMode(() =>
                    {
                        // Shows the communication indicator while two server calls run in order:
                        // the full team first, then a deck of its first three members. A
                        // five-member team with ids [a,b,c,d,e] gives the deck [a,b,c], and a
                        // two-member team gives a two-member deck.
                        SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication();
                        var teamCharacters = teamListController.listWidget.GetTeamCharacters();
                        var newTeamCharaIds = new List<int>();
                        for (int i = 0; i < teamCharacters.Count; i++)
                        {
                            newTeamCharaIds.Add(teamCharacters[i].chara.id);
                        }
                        var newTeamWeaponIds = teamListController.listWidget.GetTeamWeapons();
                        GameDataManager.Instance.player.SetExpeditionTeam(newTeamCharaIds, newTeamWeaponIds, (ErrorCode errorCode) =>
                        {
                            var newDeckCharaIds = new List<int>();
                            for (int i = 0; i < newTeamCharaIds.Count; i++)
                            {
                                if (i >= 3)
                                {
                                    break;
                                }
                                newDeckCharaIds.Add(newTeamCharaIds[i]);
                            }
                            // The deck call is made from inside the team call's callback, so it is
                            // sent only after the team update returns.
                            GameDataManager.Instance.player.SetExpeditionDeckCharacters(newDeckCharaIds, (ErrorCode deckErrorCode) =>
                            {
                                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                                teamListController.gameObject.SetActive(false);
                                teamEditController.gameObject.SetActive(false);
                                // The two pops remove the back callbacks pushed for team edit and
                                // for the team list before the state changes.
                                UIUtility.PopBackButtonCallback();
                                UIUtility.PopBackButtonCallback();
                                // ExpeditionRestart refetches the expedition and then shows the
                                // main map.
                                SetState(State.ExpeditionRestart, 0f);
                            });
                        });
                    }, () =>
                    {
                        // No Process
                    });
                };
                UIUtility.PushBackButtonCallback(() =>
                {
                    teamListController.gameObject.SetActive(true);
                    teamListController.Refresh();
                    teamEditController.gameObject.SetActive(false);
                });
            };
            // Changing a weapon from the status panel hides the list while the equipment screen is
            // open, then refreshes the list on return.
            teamListController.charaStatusWidget.SetOnWeaponChange((ICharacter chara) =>
            {
                teamListController.gameObject.SetActive(false);
                ShowChangeEquipmentList(chara, () =>
                {
                    teamListController.Refresh();
                    teamListController.gameObject.SetActive(true);
                });
            });
            // Back from the team list goes home if no expedition is active yet. Otherwise it
            // returns to the main expedition map.
            UIUtility.PushBackButtonCallback(() =>
            {
                teamListController.gameObject.SetActive(false);
                
                Expedition expedition = GameDataManager.Instance.player.expedition;
                if (!expedition.IsActive())
                {
                    SceneChangeUtility.ChangeHomeScene();
                }
                else
                {
                    SetState(State.ExpeditionMain);
                }
            });
        }

        /// <summary>
        /// Opens the character picker for a team swap, listing the current team's characters as
        /// candidates. A pick runs onCharaChange, closes the picker, pops its back callback and
        /// then runs onFinish. The back callback instead closes the picker and runs onFinish only.
        /// Detail and sort actions keep the picker as the return point.
        /// </summary>
        private void ShowCharaDeckList(Jalsato.Service.Noraneco.GameData.ICharacter chara, System.Action<Jalsato.Service.Noraneco.GameData.ICharacter> onCharaChange, System.Action onFinish)
        {
            InitViewController<CharaDeckListController>(ref charaDeckListController, "charaDeckList", UICanvasSortOrder.QuestMapHelperList);
            charaDeckListController.gameObject.SetActive(true);
            // Sort type and order come from prefs as ints and are cast straight to the enums.
            CharaSortType currentSortType = (CharaSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHARA_DECK_LIST);
            SortOrder currentSortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHARA_DECK_LIST);
            var characters = new List<Jalsato.Service.Noraneco.GameData.ICharacter>();
            var teamCharacters = teamListController.listWidget.GetTeamCharacters();
            foreach (var teamChara in teamCharacters)
            {
                characters.Add(teamChara.chara);
            }
            // The exchange button needs a current character and at least two team members. A given
            // character in a one-member team therefore gets no button.
            bool isShowExchangeButton = chara != null && characters.Count > 1;
            charaDeckListController.InitForExpedition(currentSortType, currentSortOrder, chara, characters, isShowExchangeButton, (Jalsato.Service.Noraneco.GameData.ICharacter charaAfter) =>
            {
                onCharaChange.Invoke(charaAfter);
                charaDeckListController.gameObject.SetActive(false);
                UIUtility.PopBackButtonCallback();
                onFinish.Invoke();
            }, (Jalsato.Service.Noraneco.GameData.ICharacter detailChara) =>
            {
                UIUtility.ShowCharaDetail(detailChara, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    ShowExpeditionMap(false);
                    charaDeckListController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    charaDeckListController.gameObject.SetActive(true);
                });
            }, (Jalsato.Service.Noraneco.GameData.IWeapon detailWeapon) =>
            {
                UIUtility.ShowWeaponDetail(detailWeapon, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    ShowExpeditionMap(false);
                    charaDeckListController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    charaDeckListController.gameObject.SetActive(true);
                });
            }, () =>
            {
                // The sort modal reports int keys, which are cast back to the enums before
                // sorting.
                ModalWindowSController windowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                windowSController.SetCharaDeckListSortMode((int sortKey, int sortOrder) =>
                {
                    charaDeckListController.Sort((Jalsato.Service.Noraneco.CharaSortType)sortKey, (Jalsato.Service.Noraneco.SortOrder)sortOrder);
                });
            });
            UIUtility.PushBackButtonCallback(() =>
            {
                charaDeckListController.gameObject.SetActive(false);
                onFinish.Invoke();
            });
        }

        /// <summary>
        /// Weapon picker for one character. On decide, EquipWeapon applies selectedWeapon only when
        /// CanEquip allows it. The list then closes, onFinish runs and the back callback is popped.
        /// The back path closes the list and runs onFinish.
        /// </summary>
        private void ShowChangeEquipmentList(Jalsato.Service.Noraneco.GameData.ICharacter chara, System.Action onFinish)
        {
            InitViewController<ChangeEquipmentListController>(ref weaponListController, "changeEquipmentList", UICanvasSortOrder.QuestMapBattleDeckSelect);
            weaponListController.gameObject.SetActive(true);
            WeaponSortType currentSortType = (WeaponSortType)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_TYPE_CHANGE_EQUIPMENT_LIST);
            SortOrder currentSortOrder = (SortOrder)UIPlayerPrefs.GetInt(UIPlayerPrefs.PREFS_SORT_ORDER_CHANGE_EQUIPMENT_LIST);
            weaponListController.Init(currentSortType, currentSortOrder, chara, () =>
            {
                EquipWeapon(chara, weaponListController.selectedWeapon);
                weaponListController.gameObject.SetActive(false);
                onFinish.Invoke();
                UIUtility.PopBackButtonCallback();
            }, () =>
            {
                ModalWindowSController windowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                windowSController.SetChangeEquipmentSortMode((int sortKey, int sortOrder) =>
                {
                    weaponListController.Sort((Jalsato.Service.Noraneco.WeaponSortType)sortKey, (Jalsato.Service.Noraneco.SortOrder)sortOrder);
                });
            }, (Jalsato.Service.Noraneco.GameData.ICharacter character) =>
            {
                UIUtility.ShowCharaDetail(character, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    ShowExpeditionMap(false);
                    weaponListController.gameObject.SetActive(false);

                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    weaponListController.gameObject.SetActive(true);
                });
            }, (Jalsato.Service.Noraneco.GameData.IWeapon weapon) =>
            {
                UIUtility.ShowWeaponDetail(weapon, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    ShowExpeditionMap(false);
                    weaponListController.gameObject.SetActive(false);

                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    weaponListController.gameObject.SetActive(true);
                });
            });

            UIUtility.PushBackButtonCallback(() =>
            {
                weaponListController.gameObject.SetActive(false);
                onFinish.Invoke();
            });
        }

        /// <summary>
        /// Returns true as soon as one team member has hp above 0. An empty team returns false, and
        /// OnEnter treats that like a wiped team.
        /// </summary>
        private bool IsExpeditionTeamAlive()
        {
            bool isTeamAlive = false;
            List<Character> teamCharacters = GameDataManager.Instance.player.GetExpeditionTeamCharacters();
            foreach (Character chara in teamCharacters)
            {
                if (chara.hp > 0)
                {
                    isTeamAlive = true;
                    break;
                }
            }
            return isTeamAlive;
        }

        /// <summary>
        /// Shows the expedition map with a timer action. The action refreshes the map and, once
        /// server time reaches expireAt, clears itself and shows the time-over window, so the
        /// window opens only once. Restart asks for confirmation before rebuilding the team, and
        /// back goes home.
        /// </summary>
        private void OnExpeditionMain()
        {
            InitViewController<ExpeditionMapController>(ref expeditionMapController, "expeditionMap", true);
            expeditionMapController.gameObject.SetActive(true);
            expeditionMapController.SetOnTimeAction(() =>
            {
                expeditionMapController.Refresh();
                if (ServerTime.now >= GameDataManager.Instance.player.expedition.expireAt)
                {
                    expeditionMapController.SetOnTimeAction(null);
                    ShowExpeditionTimeLeftOverWindow();
                }
            });
            
            expeditionMapController.bottomRightWidet.restart.button.onUpAction = () =>
            {
                ModalWindowSController windowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                windowSController.SetExpeditionRestartMode(() =>
                {
                    // Pops this screen's back callback before team building pushes its own.
                    UIUtility.PopBackButtonCallback();
                    SetState(State.ExpeditionMakeTeam);
                }, () =>
                {
                    // No Process
                });
            };

            UIUtility.PushBackButtonCallback(() =>
            {
                SceneChangeUtility.ChangeHomeScene();
            });
        }

        /// <summary>
        /// Refetches the expedition behind the communication indicator, takes originPart from the
        /// fresh data, and resets the 3D and 2D maps before showing the main map. It uses the map
        /// controllers InitExpeditionMap created.
        /// </summary>
        private void OnExpeditionRestart()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication();

            GameDataManager.Instance.player.GetExpedition((ErrorCode errorCode, Jalsato.Service.Noraneco.GameData.Expedition expedition) =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                originPart = GameDataManager.Instance.player.expedition.parts[expeditionStoryPartId];

                expeditionMap3DController.OnRestart(originPart);
                expeditionMapController.Refresh();

                SetState(State.ExpeditionMain);
            });
        }

        /// <summary>
        /// First fills the deck slots of fallen members through SwapDeckCharacters, then shows
        /// expedition deck select. Go-battle checks expiry again before starting the battle for
        /// selectExpeditionEpisodeId. Changing a slot opens the expedition deck list, and the pick
        /// is applied with SetDeckCharacter.
        /// </summary>
        private void OnExpeditionDeckSelect()
        {
            SwapDeckCharacters();
            expeditionMapController.gameObject.SetActive(false);

            InitViewController<ExpeditionBattleDeckSelectController>(ref deckSelectController, "expeditionBattleDeckSelect", UICanvasSortOrder.ExpeditionBattleDeckSelect);
            deckSelectController.gameObject.SetActive(true);
            deckSelectController.Init((Character chara) =>
            {
                UIUtility.ShowExpeditionCharaDetail(chara, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    ShowExpeditionMap(false);
                    deckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    // Closing a detail view also hides the 3D map's clouds after the map is shown
                    // again.
                    expeditionMap3DController.OnCloudHide();
                    deckSelectController.gameObject.SetActive(true);
                });
            }, (Jalsato.Service.Noraneco.GameData.Weapon weapon) =>
            {
                UIUtility.ShowExpeditionWeaponDetail(weapon, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    ShowExpeditionMap(false);
                    deckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupWorldCamera();
                    ShowExpeditionMap(true);
                    expeditionMap3DController.OnCloudHide();
                    deckSelectController.gameObject.SetActive(true);
                });
            });
            deckSelectController.teamUnitWidget.goBattle.button.onUpAction = () =>
            {
                // The same expiry check the main map's timer makes. An expired expedition shows
                // the time-over window instead of starting a battle.
                if (ServerTime.now >= GameDataManager.Instance.player.expedition.expireAt)
                {
                    expeditionMapController.SetOnTimeAction(null);
                    ShowExpeditionTimeLeftOverWindow();
                }
                else
                {
                    StartExpeditionBattle(selectExpeditionEpisodeId);
                }
            };
            deckSelectController.SetOnCharaChange((int index, Character deckChara) =>
            {
                deckSelectController.gameObject.SetActive(false);

                InitViewController<ExpeditionDeckListController>(ref expeditionDeckListController, "expeditionDeckList", UICanvasSortOrder.QuestMapHelperList);
                expeditionDeckListController.gameObject.SetActive(true);
                expeditionDeckListController.Init(index, deckChara, (Character teamChara) =>
                {
                    // The deck change is sent first, then the screen refreshes, then the picker
                    // closes and its back callback is popped.
                    SetDeckCharacter(index, teamChara);
                    deckSelectController.gameObject.SetActive(true);
                    deckSelectController.Refresh();
                    expeditionDeckListController.gameObject.SetActive(false);
                    UIUtility.PopBackButtonCallback();
                }, (Character chara) =>
                {
                    UIUtility.ShowExpeditionCharaDetail(chara, () =>
                    {
                        UIUtility.SetupCharaDetailCamera(ref cameraUI);
                        ShowExpeditionMap(false);
                        expeditionDeckListController.gameObject.SetActive(false);
                    }, () =>
                    {
                        SetupWorldCamera();
                        ShowExpeditionMap(true);
                        expeditionMap3DController.OnCloudHide();
                        expeditionDeckListController.gameObject.SetActive(true);
                    });
                },  (Weapon weapon) =>
                {
                    UIUtility.ShowExpeditionWeaponDetail(weapon, () =>
                    {
                        UIUtility.SetupCharaDetailCamera(ref cameraUI);
                        ShowExpeditionMap(false);
                        expeditionDeckListController.gameObject.SetActive(false);
                    }, () =>
                    {
                        SetupWorldCamera();
                        ShowExpeditionMap(true);
                        expeditionMap3DController.OnCloudHide();
                        expeditionDeckListController.gameObject.SetActive(true);
                    });
                });
                UIUtility.PushBackButtonCallback(() =>
                {
                    deckSelectController.gameObject.SetActive(true);
                    expeditionDeckListController.gameObject.SetActive(false);
                });
            });
            // Back writes ExpeditionMain straight into state without running OnExpeditionMain. The
            // timer, restart and back handlers registered earlier stay in place, and none are
            // pushed a second time.
            UIUtility.PushBackButtonCallback(() =>
            {
                expeditionMapController.gameObject.SetActive(true);
                deckSelectController.gameObject.SetActive(false);
                state = State.ExpeditionMain;
            });
        }

        /// <summary>
        /// Modal with two choices: start team building again, or leave for home.
        /// </summary>
        private void OnExpeditionRestartTimeLeft()
        {
            ModalWindowSController windowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            windowSController.SetExpeditionRestartTimeLeftMode(() =>
            {
                SetState(State.ExpeditionMakeTeam);
            }, () =>
            {
                SceneChangeUtility.ChangeHomeScene();
            });
        }

        /// <summary>
        /// Rebuilds the deck id list and applies one edit. A null teamChara removes the slot's
        /// member. A character not in the deck replaces the slot, or is appended when deckIndex is
        /// past the end. A character already in the deck swaps places with the slot's member. For
        /// deck [1,2,3], picking 3 at index 0 gives [3,2,1], and picking 7 at index 3 gives
        /// [1,2,3,7]. The result is sent to the server.
        /// </summary>
        private void SetDeckCharacter(int deckIndex, Character teamChara)
        {
            List<Character> deckCharas = GameDataManager.Instance.player.expedition.deckCharacters;
            List<int> newDeckCharaIds = new List<int>();
            for (int i = 0; i < deckCharas.Count; i++)
            {
                newDeckCharaIds.Add(deckCharas[i].id);
            }

            if (teamChara == null)
            {
                // Remove
                newDeckCharaIds.Remove(deckCharas[deckIndex].id);
            }
            else if (!newDeckCharaIds.Contains(teamChara.id))
            {
                // Change if index is within the deck, Add otherwise
                if (deckIndex < newDeckCharaIds.Count)
                {
                    newDeckCharaIds[deckIndex] = teamChara.id;
                }
                else
                {
                    newDeckCharaIds.Add(teamChara.id);
                }
            }
            else
            {
                // Swap
                for (int i = 0; i < newDeckCharaIds.Count; i++)
                {
                    // Picking the character already in that slot finds i equal to deckIndex and
                    // writes the same id back, so the deck stays the same.
                    if (newDeckCharaIds[i] == teamChara.id)
                    {
                        int deckCharaId = newDeckCharaIds[deckIndex];
                        newDeckCharaIds[deckIndex] = teamChara.id;
                        newDeckCharaIds[i] = deckCharaId;
                        break;
                    }
                }
            }

            GameDataManager.Instance.player.SetExpeditionDeckCharacters(newDeckCharaIds, (Jalsato.Service.Noraneco.GameData.ErrorCode error) =>
            {
            });
        }

        /// <summary>
        /// Equips only when CanEquip returns ErrorCode.Ok. Any other code is logged and the
        /// current equipment is left unchanged.
        /// </summary>
        private void EquipWeapon(ICharacter chara, IWeapon weappn)
        {
            ErrorCode error = chara.my.CanEquip(weappn);
            if (error != ErrorCode.Ok)
            {
                Debug.LogWarning("can not qeuip weapon:" + error);
                return;
            }
            chara.my.Equip(weappn);
        }

        /// <summary>
        /// Splits the deck into living and fallen members by hp. With no fallen members it returns
        /// without a server call. Otherwise the fallen members are dropped and replaced by living
        /// team members not already in the deck, strongest total first. For deck [A, B fallen, C
        /// fallen] and living team totals D 900, A 800 and E 700, the result is [A, D, E].
        /// </summary>
        private void SwapDeckCharacters()
        {
            Expedition expedition = GameDataManager.Instance.player.expedition;

            List<int> aliveDeckCharas = new List<int>();
            List<int> deathDeckCharas = new List<int>();
            foreach (Character deckChara in expedition.deckCharacters)
            {
                if (deckChara.hp > 0)
                {
                    aliveDeckCharas.Add(deckChara.id);
                }
                else
                {
                    deathDeckCharas.Add(deckChara.id);
                }
            }
            if (deathDeckCharas.Count == 0)
            {
                return;
            }

            List<Character> aliveTeamCharas = new List<Character>();
            foreach (Character teamChara in expedition.teamCharacters)
            {
                if (teamChara.hp > 0)
                {
                    aliveTeamCharas.Add(teamChara);
                }
            }
            // Sorts descending by total. List.Sort is unstable, so team members with equal totals
            // come out in no guaranteed order.
            aliveTeamCharas.Sort(delegate (Character a, Character b) {
                return b.total - a.total;
            });

            // Each dead deck member opens one slot, and the deck is capped at three. A candidate
            // already in the deck is passed over for the next one.
            int emptySlots = deathDeckCharas.Count;
            for (int i = 0; i < aliveTeamCharas.Count && emptySlots > 0; i++)
            {
                if (aliveDeckCharas.Count >= 3)
                {
                    break;
                }
                if (!aliveDeckCharas.Contains(aliveTeamCharas[i].id))
                {
                    aliveDeckCharas.Add(aliveTeamCharas[i].id);
                    emptySlots--;
                }
            }

            // The deck ids are sent with an empty callback, and deck select opens without waiting
            // for the reply.
            GameDataManager.Instance.player.SetExpeditionDeckCharacters(aliveDeckCharas, (Jalsato.Service.Noraneco.GameData.ErrorCode error) =>
            {
            });
        }

        /// <summary>
        /// Used when a detail view closes on expedition screens. It hides the captured background
        /// and the detail camera so the live 3D map shows again.
        /// </summary>
        private void SetupWorldCamera()
        {
            TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            background.gameObject.SetActive(false);

            if (cameraUI != null)
            {
                cameraUI.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Toggles the 2D map and the expedition 3D map. When showing, it starts ShowStart at
        /// normalized time 1, its end, so the map appears in its final pose without replaying the
        /// intro. Null checks allow calls before either map exists.
        /// </summary>
        private void ShowExpeditionMap(bool flag)
        {
            if (questMapController != null)
            {
                questMapController.gameObject.SetActive(flag);
            }
            if (expeditionMap3DController != null)
            {
                expeditionMap3DController.gameObject.SetActive(flag);
                if (flag)
                {
                    expeditionMap3DController.animator.Play("ShowStart", 0, 1.0f);
                }
            }
        }

        /// <summary>
        /// Story-side counterpart of SetupWorldCamera. It shows the image stored under map as an
        /// overlay background at the sorting order used after CaptureFade, then hides the detail
        /// camera. It needs an earlier CaptureMap call to have stored that image.
        /// </summary>
        private void SetupCaptureBgCamera()
        {
            TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            background.SetCaptureImage(CaptureManager.Instance.GetCapture("map"));
            background.canvas.renderMode = UnityEngine.RenderMode.ScreenSpaceOverlay;
            background.canvas.sortingOrder = 1501;
            background.gameObject.SetActive(true);

            if (cameraUI != null)
            {
                cameraUI.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Starts from the part's first listed chapter and follows each from link back until the
        /// lookup returns null. It returns the earliest chapter reached.
        /// </summary>
        private Player.Chapter GetFirstChapterInPart(Player.Part part)
        {
            Player.Chapter chapter = StoryUtility.Instance.GetChapterDataById(part.chapters[0].masterStoryChapter.id);
            Player.Chapter nextChapter = StoryUtility.Instance.GetChapterDataById(chapter.masterStoryChapter.from);
            while (nextChapter != null)
            {
                chapter = nextChapter;
                nextChapter = StoryUtility.Instance.GetChapterDataById(nextChapter.masterStoryChapter.from);
            }

            return chapter;
        }

        /// <summary>
        /// Builds the battle setup for one episode. Part type 4 gives Expedition mode, 12 gives
        /// GuildBattle, and anything else gives PvE. In PvE, a finished episode skips its story
        /// when the story-play setting is on, and isFirstTime is true only while the episode is not
        /// done. With no player episode, it logs and shows a data error popup whose second action
        /// restarts. It still returns the info with only the master episode and player id set.
        /// </summary>
        public static BattleInfo CreateBattleInfoOfSingleModeBattle(int episodeId)
        {
            BattleInfo battleInfo = new BattleInfo();
            battleInfo.masterStoryEpisode = StoryEpisode.Get(episodeId);

            Player.Episode thisEpisode = StoryUtility.Instance.GetEpisodeDataById(episodeId);
            if (thisEpisode == null)
            {
                // NULLデータの場合はエラーポップ
                Debug.LogError("thisEpisode is null: " + episodeId);
                ErrorPopup.Show(
                    ErrorType.Data,
                    2001,
                    string.Empty,
                    () =>
                    {
                    },
                    () =>
                    {
                        // リスタート
                        NoranecoMain.Instance.Restart(false);
                    },
                    () =>
                    {
                    }
                );
            }
            else
            {
                if (thisEpisode.chapter.part.masterStoryPart.type == 4)
                {
                    battleInfo.SetModes(BattleInfo.BattleMode.Expedition, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
                }
                else if (thisEpisode.chapter.part.masterStoryPart.type == 12)
                {
                    battleInfo.SetModes(BattleInfo.BattleMode.GuildBattle, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
                }
                else
                {
                    if (Settings.SharedInstance().GetStoryPlaySetting() && thisEpisode.IsDone())
                    {
                        battleInfo.skipStory = true;
                    }
                    battleInfo.isFirstTime = !thisEpisode.IsDone();
                    battleInfo.SetModes(BattleInfo.BattleMode.Pve, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
                }
            }
            battleInfo.playerId = NoranecoMain.Instance.UserId;
            return battleInfo;
        }

        /// <summary>
        /// Guards input, plays the battle voice, which waits at most 1 second, and saves the
        /// episode id in prefs. With story skipping on, it goes straight to battle. Otherwise it
        /// waits for the story collection and opens the storyboard when there is a before-battle
        /// dialogue, or the battle when there is not. savedSceneInfo records Battle on the skip
        /// path and QuestScene otherwise. The input guard is released at the end.
        /// </summary>
        private IEnumerator GoBattle()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(true);
            if (battleInfo == null)
            {
                Debug.LogError("battle info not created.");
                SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
                yield break;
            }

            // バトル開始前のボイス再生   
            yield return PlayBattleCry();

            UIPlayerPrefs.SetInt(UIPlayerPrefs.PREFS_CURRENT_STORY_EPISODE_ID, battleInfo.masterStoryEpisode.id);
            if (battleInfo.skipStory || battleInfo.isDebugMode || DebugSettingData.instance.skipStoryboard)
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType = SceneType.Battle;
                SceneChangeUtility.ChangeBattleScene(battleInfo, true);
            }
            else
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication();
                // Waits only when the episode has a story collection. Without one,
                // GetStoryCollection is read at once and the battle path is taken if it returns
                // null.
                while (battleInfo.hasStoryCollection && !battleInfo.isStoryCollectionReady)
                {
                    yield return null;
                }

                StoryCollection storyCollection = battleInfo.GetStoryCollection();
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType = SceneType.QuestScene;

                if (storyCollection != null && storyCollection.ContainsDialogue(StoryCommands.DialogueType.BeforeBattle))
                {
                    SceneChangeUtility.ChangeStoryBoardScene(battleInfo, true, true);
                }
                else
                {
                    SceneChangeUtility.ChangeBattleScene(battleInfo, true);
                }
            }
            SingletonMonoBehaviour<GameSceneManager>.Instance.GuardInput(false);
        }

        /// <summary>
        /// Static entry for callers outside this scene. It goes straight to battle, or to the
        /// separate deck select scene, recording the matching return scene type.
        /// </summary>
        public static void StartSingleModeBattle(int episodeId, bool skipDeckSelect = false)
        {
            BattleInfo battleInfo = CreateBattleInfoOfSingleModeBattle(episodeId);
            if (skipDeckSelect)
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType = SceneType.Battle;
                SceneChangeUtility.ChangeBattleScene(battleInfo, false);
            }
            else
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType = SceneType.QuestScene;
                SceneChangeUtility.ChangeSelectDeckScene(battleInfo, false);
            }
        }

        /// <summary>
        /// Builds expedition battle info from the master episode alone, without looking up a player
        /// episode. It records QuestScene and the episode id in savedSceneInfo before changing
        /// scene.
        /// </summary>
        public static void StartExpeditionBattle(int episodeId)
        {
            StoryEpisode.Element masterStoryEpisode = StoryEpisode.Get(episodeId);
            BattleInfo battleInfo = new BattleInfo();
            battleInfo.masterStoryEpisode = masterStoryEpisode;
            battleInfo.SetModes(BattleInfo.BattleMode.Expedition, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            battleInfo.playerId = NoranecoMain.Instance.UserId;

            SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType = SceneType.QuestScene;
            SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.masterStoryEpisodeId = episodeId;
            SceneChangeUtility.ChangeBattleScene(battleInfo, false);
        }

        /// <summary>
        /// Capture size is half the screen, rounded up, then cut down to a multiple of 4 by
        /// &gt;&gt;2&lt;&lt;2. For a 1334×750 screen, 667 becomes 664 and 375 becomes 372. The
        /// image is stored under map, the key CaptureFade and SetupCaptureBgCamera read.
        /// </summary>
        public void CaptureMap(UnityEngine.Camera cam)
        {
            int width = UnityEngine.Mathf.CeilToInt(UnityEngine.Screen.width * 0.5f) >> 2 << 2;
            int height = UnityEngine.Mathf.CeilToInt(UnityEngine.Screen.height * 0.5f) >> 2 << 2;

            UnityEngine.Sprite img = CaptureManager.Instance.Capture(cam, width, height, 2, 24);

            CaptureManager.Instance.AddCapture("map", img);
        }

        /// <summary>
        /// Captures the story 3D map, shows it as an overlay at sorting order 9001, and tweens its
        /// alpha from 0 to 1. The parameter frame is the tween duration given to LeanTween.value.
        /// onFinish runs when the tween completes, so the caller switches screens beneath a fully
        /// opaque image.
        /// </summary>
        void CaptureFade(float frame, System.Action onFinish)
        {

            CaptureMap(questMap3DController.mainCamera);//↓ついでにキャプチャ

            TemporaryBackgroundController background = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            background.gameObject.SetActive(true);
            background.SetCaptureImage(CaptureManager.Instance.GetCapture("map"));
            background.canvas.renderMode = UnityEngine.RenderMode.ScreenSpaceOverlay;
            background.canvas.sortingOrder = 9001;
            background.canvas.planeDistance = 1000f;

            LeanTween.value(0f, 1f, frame).setOnUpdate((float value) => {
                background.GetCaptureImage().color = new UnityEngine.Color(1f, 1f, 1f, value);
            }).setOnComplete(() =>
            {
                onFinish.Invoke();
            });
        }

        /// <summary>
        /// Both callbacks of the notice go to the expedition scene, so closing it either way leaves
        /// this scene.
        /// </summary>
        private void ShowExpeditionTimeLeftOverWindow()
        {
            ModalWindowSController windowSController = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            windowSController.SetMessageOKMode(
                MasterText.Localize("ui_expedition_time_left_over_title"),
                MasterText.Localize("ui_expedition_time_left_over"),
                MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                () =>
                {
                    SceneChangeUtility.ChangeExpeditionScene();
                },
                () =>
                {
                    SceneChangeUtility.ChangeExpeditionScene();
                });
        }
    }
}
