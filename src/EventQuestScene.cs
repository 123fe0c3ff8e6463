/*
 * Runs the event-quest screens as a small state machine. OnBeforeEnter prepares the camera, BGM
 * and common frame, then enters EventList. Picking an episode builds the shared battleInfo field
 * and moves to HelperList, and confirming a helper moves to BattleDeckSelect. The go-battle button
 * there checks that the event is still open and hands battleInfo to the story board or battle
 * scene. While a detail view is open the scene-wide cameraUI is replaced by the character-detail
 * camera, and SetupEventQuestCamera turns it off on return. UIEventManager execution is held off
 * during setup and exit and only enabled in OnEnter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class EventQuestScene : BaseScene<EventQuestScene.State>
    {
        /// <summary>
        /// Initializing has no case in SetState, so setting it only stores the value; each of the
        /// other three opens one view.
        /// </summary>
        public enum State
        {
            Initializing,
            EventList,
            HelperList,
            BattleDeckSelect
        }

        private EventQuestController eventQuestController;
        private HelperListController helperListController;
        private BattleDeckSelectController battleDeckSelectController;
        /// <summary>
        /// Built each time an episode is chosen in OnEventList, then read by the helper list, the
        /// deck select view and GoBattle, which passes this same instance to the next scene.
        /// </summary>
        private BattleInfo battleInfo;
        /// <summary>
        /// Assigned through UIUtility.SetupCharaDetailCamera when a detail view opens and
        /// deactivated by SetupEventQuestCamera. It is destroyed only in OnAfterExit.
        /// </summary>
        private Camera cameraUI;
        private int initialMasterStoryEpisodeId;

        protected EventQuestScene() : base(SceneType.EventQuest) { }

        public static EventQuestScene Create()
        {
            return new EventQuestScene();
        }

        protected override IEnumerator PreloadAssets()
        {
            string[] noBattleImageAssets = new [] {
				UIUtility.GetSceneBackgroundAssetBundlePath("nbg_001_001")
			};
            AssetLoader.LoadAssets(noBattleImageAssets, AssetLoader.AssetType.NoBattle);
            // Waits until every asset queued with AssetLoader is ready, not only the background
            // bundle queued above.
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }
        }

        /// <summary>
        /// Call this before OnBeforeEnter, because OnEventList passes the stored id to
        /// EventQuestController.Init.
        /// </summary>
        public void Setup(int initialMasterStoryEpisodeId)
        {
            this.initialMasterStoryEpisodeId = initialMasterStoryEpisodeId;
        }

        public override IEnumerator OnBeforeEnter()
        {
            //  チュートリアルフラグ
            UIEventManager.Instance.shouldExecute = false;

            // Queues the event tips only when TutorialManager reports them as due, and the finish
            // callback advances that tutorial. With shouldExecute false, the queue cannot run
            // before OnEnter.
            if (TutorialManager.Instance.ShouldShowTips(TutorialManager.TIPS_ID_EVENT))
            {
                TutorialTipsEvent tutorialTips = new TutorialTipsEvent(1024, TutorialManager.TIPS_ID_EVENT);
                tutorialTips.SetOnFinish(() =>
                {
                    TutorialManager.Instance.DoProgressAdvancedTutorial(TutorialManager.TIPS_ID_EVENT);
                });
                UIEventManager.Instance.Add(tutorialTips);
            }

            yield return UIEventManager.Instance.Preload();

            Home3DManager.Instance.Show(false);

            // With AlphaFade the temporary background is shown before the base transition runs;
            // with any other transition it is shown only after the transition.
            if (SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade)
            {
                // 片方の遷移中に背景が見えてしまうのを防ぐ
                SetupEventQuestCamera();
                yield return base.OnBeforeEnter();
            }
            else
            {
                yield return base.OnBeforeEnter();
                SetupEventQuestCamera();
            }

            //  BGMのアセットは先にロードしては駄目
            UIUtility.LoadSceneBGM(sceneType);

            // Waits for the BGM and anything else still queued before the frame and views are
            // built.
            while (!AssetLoader.allAssetsReady)
            {
                yield return null;
            }

            SetCommonFrame();
            commonFrameController.SetEvntQuestMode();

            // EventList is entered only after SetCommonFrame, because the state handlers call
            // commonFrameController.
            SetState(State.EventList);

            // For a fade transition the list starts at zero alpha, and its ShowStart animation is
            // left to make it visible.
            if (SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade)
            {
                eventQuestController.GetComponent<CanvasGroup>().alpha = 0f;
                Animator animator = eventQuestController.gameObject.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.Play("ShowStart");
                }
            }
        }

        public override IEnumerator OnEnter()
        {
            UIUtility.PlaySceneBGM(sceneType);

            // Tips queued in OnBeforeEnter can run from this point on.
            UIEventManager.Instance.shouldExecute = true;

            yield return base.OnEnter();
        }

        public override IEnumerator OnExit()
        {
            UIEventManager.Instance.shouldExecute = false;

            // Waits only when an Animator exists, giving HideStart 0.2 seconds before the scene is
            // left. Other transitions exit at once.
            if (SingletonMonoBehaviour<GameSceneManager>.Instance.transitionType == GameSceneManager.TransitionType.AlphaFade)
            {
                Animator animator = eventQuestController.gameObject.GetComponent<Animator>();
                if (animator != null)
                {
                    animator.Play("HideStart");
                    yield return new WaitForSeconds(0.2f);
                }
            }
        }

        public override IEnumerator OnAfterExit()
        {
            // The deck select view is only hidden, while the camera object is destroyed outright.
            if (battleDeckSelectController != null)
            {
                battleDeckSelectController.gameObject.SetActive(false);
            }
            if (cameraUI != null)
            {
                GameObject.Destroy(cameraUI.gameObject);
            }

            yield return base.OnAfterExit();
        }

        /// <summary>
        /// Stores the state first and then opens that state's view. Each handler re-runs its
        /// controller's Init, so entering the same state again rebuilds that view.
        /// </summary>
        private void SetState(State state)
        {
            this.state = state;
            switch (state)
            {
                case State.EventList:
                    OnEventList();
                    break;
                case State.HelperList:
                    OnHelperList();
                    break;
                case State.BattleDeckSelect:
                    OnBattleDeckSelect();
                    break;
                default:
                    break;
            }
        }

        private void OnEventList()
        {
            // The field is passed by ref so InitViewController can assign it. The callback
            // receives the episode id chosen in the list.
            InitViewController<EventQuestController>(ref eventQuestController, "eventQuest", true);
            eventQuestController.gameObject.SetActive(true);
            eventQuestController.Init(initialMasterStoryEpisodeId, masterStoryEpisodeId =>
            {
                // battleInfo must be built before the state change, because OnHelperList passes it
                // straight to the helper list.
                battleInfo = CreateBattleInfoOfSingleModeBattle(
                        masterStoryEpisodeId
                );

                SetState(State.HelperList);
            });
        }

        private void OnHelperList()
        {
            eventQuestController.gameObject.SetActive(false);
            InitViewController<HelperListController>(ref helperListController, "helperList", UICanvasSortOrder.QuestMapHelperList , true);
            // The common frame shares the deck-edit mode, so this mode is also restored when a
            // helper detail closes.
            commonFrameController.SetBattleDeckEditMode();

            helperListController.gameObject.SetActive(true);
            // The first callback confirms the helper. It pops this screen's back callback before
            // BattleDeckSelect pushes its own, so the helper list's back handler is not left
            // underneath.
            helperListController.Init(battleInfo, () =>
            {
                UIUtility.PopBackButtonCallback();
                SetState(State.BattleDeckSelect);
            }, helper =>
            {
                // The first detail callback runs when the detail opens: it switches to the
                // character-detail camera and hides the list. The second runs on return: it
                // restores the background, the frame mode and the list.
                UIUtility.ShowHelperDetail(helper, () =>
                {
                    // 「候補」のサポートキャラ詳細からキャラ詳細から更にキャラ詳細に遷移する場合
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    helperListController.gameObject.SetActive(false);
                }, () =>
                {
                    // 「候補」のサポートキャラ詳細からキャラ詳細から戻る場合
                    SetupEventQuestCamera();
                    commonFrameController.SetBattleDeckEditMode();
                    helperListController.gameObject.SetActive(true);
                });
            });

            // Back returns to the event list by assigning state directly rather than calling
            // SetState, so the list is shown again without re-running its Init.
            UIUtility.PushBackButtonCallback(() =>
            {
                state = State.EventList;
                eventQuestController.gameObject.SetActive(true);
                helperListController.gameObject.SetActive(false);
            });
        }

        private void OnBattleDeckSelect()
        {
            helperListController.gameObject.SetActive(false);

            InitViewController<BattleDeckSelectController>(ref battleDeckSelectController, "battleDeckSelect", UICanvasSortOrder.QuestMapBattleDeckSelect);
            commonFrameController.SetBattleDeckSelectMode();

            battleDeckSelectController.gameObject.SetActive(true);
            // Disables the go-battle button before the battle is started from the episode id
            // already stored in battleInfo.
            battleDeckSelectController.goBattle.button.onUpAction = () =>
            {
                battleDeckSelectController.goBattle.Disable(true);
                StartEventQuestBattle(battleInfo.masterStoryEpisode.id);
            };
            // Init takes four detail handlers: own character, own weapon, helper, and helper
            // weapon. Each handler hides the deck view on open and restores the event camera,
            // deck-select frame mode and view on return.
            battleDeckSelectController.Init(battleInfo, chara =>
            {
                UIUtility.ShowCharaDetail(chara, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupEventQuestCamera();
                    commonFrameController.SetBattleDeckSelectMode();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            }, weapon =>
            {
                UIUtility.ShowWeaponDetail(weapon, () =>
                {
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    SetupEventQuestCamera();
                    commonFrameController.SetBattleDeckSelectMode();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            }, helper =>
            {
                UIUtility.ShowHelperDetail(helper, () =>
                {
                    // 「候補」のサポートキャラ詳細からキャラ詳細から更にキャラ詳細に遷移する場合
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    // 「候補」のサポートキャラ詳細からキャラ詳細から戻る場合
                    SetupEventQuestCamera();
                    commonFrameController.SetBattleDeckSelectMode();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            }, weapon =>
            {
                // The helper's weapon is shown from its master id, level and skill level instead
                // of a weapon object.
                UIUtility.ShowWeaponDetail(weapon.masterWeaponId, weapon.level, weapon.skillLevel, () =>
                {
                    // 「候補」のサポートキャラ詳細からキャラ詳細から更にキャラ詳細に遷移する場合
                    UIUtility.SetupCharaDetailCamera(ref cameraUI);
                    battleDeckSelectController.gameObject.SetActive(false);
                }, () =>
                {
                    // 「候補」のサポートキャラ詳細からキャラ詳細から戻る場合
                    SetupEventQuestCamera();
                    commonFrameController.SetBattleDeckSelectMode();
                    battleDeckSelectController.gameObject.SetActive(true);
                });
            });

            // Going back re-enters HelperList through SetState, which re-inits the helper list
            // with the same battleInfo and pushes its back callback again.
            UIUtility.PushBackButtonCallback(() =>
            {
                battleDeckSelectController.gameObject.SetActive(false);
                SetState(State.HelperList);
            });
        }

        private void SetupEventQuestCamera()
        {
            // Shows the temporary background as a screen-space overlay filled with the captured
            // home image, in place of a 3D camera view.
            var temporaryBG = SingletonMonoBehaviour<GameSceneManager>.Instance.GetTemporaryBackground();
            temporaryBG.gameObject.SetActive(true);
            temporaryBG.animator.Play("ShowIdle");
            temporaryBG.canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            temporaryBG.canvas.sortingOrder = 600;
            temporaryBG.SetBackground(Home3DManager.Instance.GetCaptureHome());
            // cameraUI is only deactivated here and kept until OnAfterExit destroys it.
            if (cameraUI != null)
            {
                cameraUI.gameObject.SetActive(false);
            }
        }

        private void StartEventQuestBattle(int masterStoryEpisodeId)
        {
            // Walks episode to chapter to part, because IsOpen takes the part together with the
            // server time.
            Master.StoryEpisode.Element episode = Master.StoryEpisode.Get(masterStoryEpisodeId);
            Master.StoryChapter.Element chapter = Master.StoryChapter.Get(episode.masterStoryChapterId);
            Master.StoryPart.Element part = Master.StoryPart.Get(chapter.masterStoryPartId);

            // If the event has closed since the list was shown, the window sends the player back,
            // and nothing below runs.
            if (!EventQuestController.IsOpen(part, ServerTime.now))
            {
                ShowEventFinishedWindow();
                return;
            }

            BattleInfo battleInfo = new BattleInfo();
            battleInfo.masterStoryEpisode = Master.StoryEpisode.Get(masterStoryEpisodeId);
            battleInfo.SetModes(BattleInfo.BattleMode.Pve,
                BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            battleInfo.playerId = NoranecoMain.Instance.UserId;

            // Records EventQuest as the saved scene type before the battle or story board scene is
            // loaded.
            SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType = SceneType.EventQuest;

            // GoBattle runs on the GameSceneManager instance and reads the battleInfo field built
            // when the episode was chosen.
            SingletonMonoBehaviour<GameSceneManager>.Instance.StartCoroutine(GoBattle());
        }

        private IEnumerator GoBattle()
        {
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication();

            // Goes straight to battle when the story is skipped, the battle is in debug mode, or
            // the debug setting skips storyboards.
            if (battleInfo.skipStory || battleInfo.isDebugMode || DebugSettingData.instance.skipStoryboard)
            {
                SceneChangeUtility.ChangeBattleScene(battleInfo);
            }
            else
            {
                // Waits only while a story collection exists and is not ready yet. When
                // hasStoryCollection is false, the loop never runs.
                while (battleInfo.hasStoryCollection && !battleInfo.isStoryCollectionReady)
                {
                    yield return null;
                }
                StoryCollection collection = battleInfo.GetStoryCollection();

                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();

                // A null collection, or one without a BeforeBattle dialogue, goes straight to the
                // battle scene.
                if (collection != null && collection.ContainsDialogue(StoryCommands.DialogueType.BeforeBattle))
                {
                    SceneChangeUtility.ChangeStoryBoardScene(battleInfo, true);
                }
                else
                {
                    SceneChangeUtility.ChangeBattleScene(battleInfo);
                }
            }
        }

        /// <summary>
        /// Both the OK callback and the second callback reload the event quest scene, so every way
        /// out of the window leads back to a fresh list.
        /// </summary>
        public static void ShowEventFinishedWindow()
        {
            var window = UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
            window.SetMessageOKMode(
                string.Empty,
                Master.MasterText.Localize("ui_event_quest_expired"),
                Master.MasterText.Localize("button_label_0001"),
                CommonButtonWidget.CommonButtonType.Normal,
                () =>
                {
                    SceneChangeUtility.ChangeEventQuestScene();
                },
                () =>
                {
                    SceneChangeUtility.ChangeEventQuestScene();
                });
        }

        /// <summary>
        /// Expedition and GuildBattle parts get their own battle modes and never set skipStory. For
        /// any other part the mode is Pve. Example: a normal episode already cleared, with the
        /// story play setting on, gets isFirstTime false and skipStory true, so GoBattle skips the
        /// story board.
        /// </summary>
        public static BattleInfo CreateBattleInfoOfSingleModeBattle(int episodeId)
        {
            var battleInfo = new BattleInfo();
            battleInfo.masterStoryEpisode = Master.StoryEpisode.Get(episodeId);
            var episode = StoryUtility.Instance.GetEpisodeDataById(episodeId);
            battleInfo.isFirstTime = !episode.IsDone();
            if (episode.chapter.part.masterStoryPart.type == (int)StoryUtility.Type.Expedition)
            {
                battleInfo.SetModes(BattleInfo.BattleMode.Expedition, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            }
            else if (episode.chapter.part.masterStoryPart.type == (int)StoryUtility.Type.GuildBattle)
            {
                battleInfo.SetModes(BattleInfo.BattleMode.GuildBattle, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            }
            else
            {
                if (Settings.SharedInstance().GetStoryPlaySetting() && episode.IsDone())
                {
                    battleInfo.skipStory = true;
                }
                battleInfo.SetModes(BattleInfo.BattleMode.Pve, BattleInfo.PlayMode.Normal, BattleInfo.AttackMode.Offense);
            }
            battleInfo.playerId = NoranecoMain.Instance.UserId;

            return battleInfo;
        }
    }
}
