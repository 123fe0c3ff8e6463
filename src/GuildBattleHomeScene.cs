/*
 * Shows the guild battle home. Before entry it requests the player's guild detail and the guild
 * battle info, waits for both replies, and builds the map only when the reply yields an episode
 * id; otherwise OnUpdate keeps asking for the guild scene. SetState drives the views: Initializing
 * builds the home view, quest map and 3D map, then moves on to GuildMap. The battle button's
 * GoBattle checks the guild and the close time before moving to BattleDeckSelect. The deck
 * select's go button stores return info in GameSceneManager.savedSceneInfo and starts the battle
 * scene.
 */
using System.Collections;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Jalsato.Ville;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class GuildBattleHomeScene : BaseScene<GuildBattleHomeScene.State>
    {
        #region Parameter
        /// <summary>
        /// SetState has branches for Initializing, GuildMap and BattleDeckSelect; DifficultyList
        /// falls to its default branch, which logs an error.
        /// </summary>
        public enum State
        {
            Initializing,       //  シーンの初期化
            GuildMap,           //  マップへズームイン
            DifficultyList,     //  難易度選択
            BattleDeckSelect,   //  バトルデッキ選択
        }
        #endregion

        #region Variable

        private GuildBattleHomeController guildBattleHome;
        private GuildBattleMap3DController guildBattleMap3D;

        private QuestMapController questMapController;
        private GuildBattleDeckSelectController guildBattleDeckSelectController;

        /// <summary>
        /// Built by GoBattle just before deck select, which passes it to the deck controller's
        /// Init; StartGuildBattle builds its own copy.
        /// </summary>
        private BattleInfo battleInfo;
        /// <summary>
        /// Created through SetupCharaDetailCamera by reference when a detail view first opens, and
        /// destroyed in Destroy.
        /// </summary>
        private Camera cameraUI;    // カメラ3D（キャラ表示用カメラを流用）

        /// <summary>
        /// Stays 0 when the battle-info reply has no info; 0 means no map is built.
        /// </summary>
        private int guildBattleEpisodeId;

        /// <summary>
        /// Completion flags for the two requests started in ExecuteInAdvance; each is set whether
        /// or not the reply carries an error.
        /// </summary>
        private bool isFinishGuildDetail = false;
        private bool isFinishGuildBattle = false;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor is protected, so instances come from Create.
        /// </summary>
        protected GuildBattleHomeScene() : base(SceneType.GuildBattleHome)
        {
        }

        public static GuildBattleHomeScene Create()
        {
            return new GuildBattleHomeScene();
        }

        #endregion

        #region Interface

        /// <summary>
        /// The detail camera is a plain GameObject rather than a view, so it is destroyed here
        /// before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            sceneViews.Clear();

            if (cameraUI != null)
            {
                GameObject.Destroy(cameraUI.gameObject);
            }

            base.Destroy();
        }

        #endregion

        #region StateManagement

        /// <summary>
        /// Assigns the state first, then runs its entry action. Initializing ends by calling
        /// SetState(GuildMap), so one call passes through both states.
        /// </summary>
        private void SetState(State nextState)
        {
            state = nextState;
            switch (state)
            {
                case State.Initializing:
                    {
                        InitGuildMap();
                    }
                    break;
                case State.GuildMap:
                    {
                        OnGuildMap();
                    }
                    break;
                case State.BattleDeckSelect:
                    {
                        OnBattleDeckSelect();
                    }
                    break;
                default:
                    Debug.LogError("invalid state:" + state);
                    break;
            }
        }

        #endregion

        #region State Actions

        /// <summary>
        /// Runs from the difficulty widget's battle button. Each refusal shows an OK-only modal
        /// with no callback and leaves the state unchanged.
        /// </summary>
        private void GoBattle()
        {
            // ギルドバトル中のギルドと異なる場合はシーンから出てしまう。
            GuildBattle guildBattle = GameDataManager.Instance.player.guildBattle;
            Guild guild = GameDataManager.Instance.player.guild;
            // A guildId of 0 skips this check; otherwise the battle must belong to the player's
            // current guild.
            if (guildBattle.guildId != 0 && guildBattle.guildId != guild.id)
            {
                var modal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0001"),
                    MasterText.Localize("guild_desc_0003"),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal, null);
                return;
            }

            // The battle counts as closed from the close time onward, compared with server time.
            if (guildBattle.battleCloseAt <= ServerTime.now)
            {
                var modal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                modal.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0002"),
                    MasterText.Localize("guild_desc_0004"),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal, null);
                return;
            }

            // Built before the state change, because OnBattleDeckSelect hands it to the deck
            // controller.
            battleInfo = CreateBattleInfoOfGuildBattle(guildBattleEpisodeId);
            SetState(State.BattleDeckSelect);
        }

        /// <summary>
        /// The part and the episode are both looked up from the same episode id. The quest map must
        /// be initialized before the 3D map, whose Init receives it.
        /// </summary>
        private void InitGuildMap()
        {
            GameData.Player.Part targetPart = StoryUtility.Instance.GetPartDataById(guildBattleEpisodeId);
            GameData.Player.Episode targetEpisode = StoryUtility.Instance.GetEpisodeDataById(guildBattleEpisodeId);

            InitViewController(ref guildBattleHome, "guildBattleHome", UICanvasSortOrder.QuestMapHelperListBg, true);
            InitViewController(ref questMapController, "questMap", false);

            // ギルドバトル ホーム初期化
            guildBattleHome.Init(guildBattleEpisodeId);
            guildBattleHome.gameObject.SetActive(true);

            // 難易度ウィジェット内の戦闘開始ボタン
            {
                // Only this button leads on to deck selection.
                guildBattleHome.guildDifficulty.goBattle.button.onUpAction = GoBattle;
            }

            // ヘルプ
            {
                guildBattleHome.guildHintButton.onUpAction = delegate ()
                {
                    UIUtility.OpenFAQGuild();
                };
            }

            // クエストマップ
            {
                questMapController.gameObject.SetActive(true);
                questMapController.Init(targetPart, targetEpisode);
                questMapController.OnEntryAnimation();

                // タイトル、指定場所
                questMapController.singleTitleAndSerif.gameObject.SetActive(false);
                questMapController.singleArrowWidget.gameObject.SetActive(false);
            }

            // 3DMAP
            {
                // Added on each run of InitGuildMap; Initializing is only set from OnBeforeEnter,
                // so this happens once per entry.
                guildBattleMap3D = Common.UIManager.instance.AddView("guildBattleMap3D") as GuildBattleMap3DController;
                guildBattleMap3D.Init(questMapController, targetPart, targetEpisode.masterStoryEpisode);

                // マップにズームイン
                guildBattleMap3D.ZoomInStage(targetEpisode.chapter.masterStoryChapter.id);
            }

            SetState(State.GuildMap);
        }

        /// <summary>
        /// Shows again the two views that OnBattleDeckSelect hid; the back handler returns here.
        /// </summary>
        private void OnGuildMap()
        {
            guildBattleHome.gameObject.SetActive(true);
            questMapController.gameObject.SetActive(true);
        }

        /// <summary>
        /// Hides the map-side views and shows deck selection over the 3D map.
        /// </summary>
        private void OnBattleDeckSelect()
        {
            questMapController.gameObject.SetActive(false);
            guildBattleHome.gameObject.SetActive(false);

            // 出撃準備
            {
                InitViewController(ref guildBattleDeckSelectController, "guildBattleDeckSelect", UICanvasSortOrder.QuestMapBattleDeckSelect, false);

                guildBattleDeckSelectController.gameObject.SetActive(true);
                // Passes the episode id rather than battleInfo, so StartGuildBattle builds fresh
                // info and reads the difficulty at press time.
                guildBattleDeckSelectController.teamUnitWidget.goBattle.button.onUpAction = () => StartGuildBattle(guildBattleEpisodeId);

                // The four detail callbacks share one pattern: on open, set up the detail camera
                // and hide the deck select and 3D map; on return, show both, restart the map with
                // ShowStart and hide the detail camera.
                guildBattleDeckSelectController.Init(
                    battleInfo,
                    (ICharacter chara) =>
                    {
                        UIUtility.ShowCharaDetail(chara, () =>
                        {
                            // 詳細を見るとき
                            UIUtility.SetupCharaDetailCamera(ref cameraUI);

                            guildBattleDeckSelectController.gameObject.SetActive(false);
                            guildBattleMap3D.gameObject.SetActive(false);
                        }, () =>
                        {
                            // 詳細から帰ってきたとき
                            guildBattleDeckSelectController.gameObject.SetActive(true);
                            guildBattleMap3D.gameObject.SetActive(true);
                            guildBattleMap3D.ShowStart();

                            cameraUI.gameObject.SetActive(false);
                        });
                    },
                    (IWeapon weapon) =>
                    {
                        UIUtility.ShowWeaponDetail(weapon, () =>
                        {
                            // 詳細を見るとき
                            UIUtility.SetupCharaDetailCamera(ref cameraUI);

                            guildBattleDeckSelectController.gameObject.SetActive(false);
                            guildBattleMap3D.gameObject.SetActive(false);
                        }, () =>
                        {
                            // 詳細から帰ってきたとき
                            guildBattleDeckSelectController.gameObject.SetActive(true);
                            guildBattleMap3D.gameObject.SetActive(true);
                            guildBattleMap3D.ShowStart();

                            cameraUI.gameObject.SetActive(false);
                        });
                    },
                    (Helper helper) =>
                    {
                        UIUtility.ShowHelperDetail(helper, () =>
                        {
                            // 詳細を見るとき
                            UIUtility.SetupCharaDetailCamera(ref cameraUI);

                            guildBattleDeckSelectController.gameObject.SetActive(false);
                            guildBattleMap3D.gameObject.SetActive(false);
                        }, () =>
                        {
                            // 詳細から帰ってきたとき
                            guildBattleDeckSelectController.gameObject.SetActive(true);
                            guildBattleMap3D.gameObject.SetActive(true);
                            guildBattleMap3D.ShowStart();

                            cameraUI.gameObject.SetActive(false);
                        });
                    },
                    (GameData.Weapon weapon) =>
                    {
                        UIUtility.ShowWeaponDetail(weapon.masterWeaponId, weapon.level, weapon.skillLevel, () =>
                        {
                            // 詳細を見るとき
                            UIUtility.SetupCharaDetailCamera(ref cameraUI);

                            guildBattleDeckSelectController.gameObject.SetActive(false);
                            guildBattleMap3D.gameObject.SetActive(false);
                        }, () =>
                        {
                            // 詳細から帰ってきたとき
                            guildBattleDeckSelectController.gameObject.SetActive(true);
                            guildBattleMap3D.gameObject.SetActive(true);
                            guildBattleMap3D.ShowStart();

                            cameraUI.gameObject.SetActive(false);
                        });
                    }
                    );

            // 戻り処理
                //（詳細や内部のキャンセルでdecide()が来るので保険）
                RegisterOnBack(() =>
                {
                    guildBattleDeckSelectController.gameObject.SetActive(false);
                    SetState(State.GuildMap);
                }, false);
            }
        }

        #endregion

        #region Scene Overrides

        /// <summary>
        /// GameSceneManager calls this before the old scene exits, so both requests run during the
        /// outgoing transition. Each flag is reset first, so OnBeforeEnter waits for these replies
        /// and not stale ones.
        /// </summary>
        public override void ExecuteInAdvance()
        {
            {
                isFinishGuildDetail = false;

                GameDataManager.Instance.player.GetPlayerGuildDetail(
                    NoranecoMain.Instance.UserId,
                    (error, guild) =>
                    {
                        // Only completion is recorded here; the reply's guild data is not stored
                        // by this scene.
                        isFinishGuildDetail = true;
                    });
            }

            {
                isFinishGuildBattle = false;

                GameDataManager.Instance.player.GetGuildBattleInfo((error, info) =>
                {
                    // Without battle info the episode id stays 0: no map is built, and OnUpdate
                    // returns to the guild scene.
                    if (info != null)
                    {
                        guildBattleEpisodeId = info.masterStoryEpisodeId;
                    }
                    isFinishGuildBattle = true;
                });
            }
        }

        /// <summary>
        /// The base entry runs first, then the temporary background is hidden, the frame is put
        /// into guild mode, and back is routed to the guild scene. Only after both replies arrive
        /// is the map built, and only when an episode id came back.
        /// </summary>
        public override IEnumerator OnBeforeEnter()
        {
            yield return base.OnBeforeEnter();

            //  一時的なバックグラウンド非表示
            var templateBackground = GameSceneManager.Instance.GetTemporaryBackground();
            if (templateBackground != null)
            {
                templateBackground.gameObject.SetActive(false);
            }

            //--- ギルドテーマを設定
            var commonFrame = Common.UIManager.instance.GetView("commonFrame") as CommonFrameController;
            SetCommonFrame(null);
            if (commonFrame != null)
            {
                commonFrame.SetGuildMode();
            }

            UIUtility.PushBackButtonCallback(() =>
            {
                SceneChangeUtility.ChangeGuildScene(true);
            });

            // 通信が終わるのを待つ
            while (!(isFinishGuildDetail && isFinishGuildBattle))
            {
                yield return null;
            }

            if (guildBattleEpisodeId != 0)
            {
                SetState(State.Initializing);
            }
        }

        // アセットの同期ロード、ならびにいらないリソースの開放
        protected override IEnumerator PreloadAssets()
        {
            UIUtility.LoadSceneBGM(sceneType);

            // マップ画像
            string[] requiredImageAssets = new string[]{
                "ui/uiimage/questmap.unity3d",
                UIUtility.GetQuestMapAssetBundlePath("qmap_story_001")
            };
            AssetLoader.LoadAssets(requiredImageAssets, AssetLoader.AssetType.None, false, 0);

            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
        }

        /// <summary>
        /// The quest map is null when no episode id arrived, hence the check. UI event handling is
        /// enabled here and disabled again in OnExit.
        /// </summary>
        public override IEnumerator OnEnter()
        {
            if (questMapController != null)
            {
                questMapController.tapArea.gameObject.SetActive(false);
            }

            UIUtility.PlaySceneBGM(sceneType);

            SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = true;

            yield return base.OnEnter();
        }

        /// <summary>
        /// Before the battle reply arrives, isFinishGuildBattle is false and nothing happens. Once
        /// a reply without info has left the id at 0, the guild scene is requested on every frame.
        /// </summary>
        public override void OnUpdate()
        {
            // A scene change asked for during the transition is ignored, so this asks every frame
            // until the guild scene is accepted.
            if (isFinishGuildBattle && guildBattleEpisodeId == 0)
            {
                SceneChangeUtility.ChangeGuildScene(true);
            }
        }

        /// <summary>
        /// Turns UI event handling off as soon as the outgoing transition begins.
        /// </summary>
        public override IEnumerator OnExit()
        {
            SingletonMonoBehaviour<UIEventManager>.Instance.shouldExecute = false;
            yield break;
        }

        /// <summary>
        /// Hides deck selection and the temporary background before GameSceneManager destroys every
        /// view.
        /// </summary>
        public override IEnumerator OnAfterExit()
        {
            if (guildBattleDeckSelectController != null)
            {
                guildBattleDeckSelectController.gameObject.SetActive(false);
            }

            //  一時的なバックグラウンド
            var templateBackground = GameSceneManager.Instance.GetTemporaryBackground();
            if (templateBackground != null)
            {
                templateBackground.gameObject.SetActive(false);
            }

            yield return base.OnAfterExit();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The saved scene type and episode id let the battle flow return here; useFade defaults to
        /// false, which selects the loading-frame transition.
        /// </summary>
        private void StartGuildBattle(int episodeId, bool useFade = false)
        {
            var gsm = GameSceneManager.Instance;
            gsm.savedSceneInfo.sceneType = SceneType.GuildBattleHome;
            gsm.savedSceneInfo.masterStoryEpisodeId = episodeId;
            SceneChangeUtility.ChangeBattleScene(CreateBattleInfoOfGuildBattle(episodeId), useFade);
        }

        /// <summary>
        /// Story is skipped, the player id comes from NoranecoMain, and the difficulty is read from
        /// UIGuildUtility when this method runs.
        /// </summary>
        private BattleInfo CreateBattleInfoOfGuildBattle(int episodeId)
        {
            var battleInfo = new BattleInfo()
            {
                masterStoryEpisode = MasterStoryEpisode.Get(episodeId)
            };

            battleInfo.SetModes(BattleInfo.BattleMode.GuildBattle, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            battleInfo.skipStory = true;      // スキップ
            battleInfo.SetQuestId(MasterStoryEpisode.GetMasterQuestId(episodeId));
            battleInfo.playerId = NoranecoMain.Instance.UserId;

            battleInfo.guildBattleDifficulty = UIGuildUtility.LoadDifficulty();

            return battleInfo;
        }

        #endregion
    }
}
