/*
 * Runs the post-battle result sequence. ShowBattleResultState plays a win animation (a screenshot
 * background plus a completed banner) or a lose animation, SetResultData stores the server result,
 * and ShowResultScore preloads reward assets and then opens either the guild battle result view or
 * the score widget. From there, widget callbacks chain the steps: score, friend request, quest
 * missions, item rewards and one 3D reveal per new weapon, with each step usually built when the
 * previous widget's exit animation calls back. ExitBattle then picks the next scene: a story
 * board, the tutorial, a retry or a return through GoToNextScene. resultData, battleInfo and
 * resultCharacters are shared by every step, so SetResultData and the win path must run before
 * ShowResultScore.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Master;
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.GameData.Battle;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class BattleResultController : NoranecoViewController
    {
        /// <summary>
        /// Set to true once the win or lose animation has been started; on a win it stays false
        /// until the screenshot capture callback runs.
        /// </summary>
        public bool IsShowingBattleResult { get; private set; }

        /// <summary>
        /// Awake finds the score and item widgets among the children if they are unassigned; the
        /// other widgets are used directly, so they must be assigned.
        /// </summary>
        public BattleResultScoreWidget resultScore;
        public BattleResultRankUpWidget resultRankUp;
        public BattleResultRankUpDetailWidget resultRankUpDetail;
        public BattleResultMissionWidget questMission;
        public BattleResultItemWidget resultItem;
        public BattleResultNewWeaponWidget weaponWidget;

        /// <summary>
        /// Created in Initialize under the UIManager container rather than under this view, so
        /// OnDestroy has to destroy it explicitly.
        /// </summary>
        public GameObject rootObj;
        public Transform root3d;
        public Camera cameraUI;
        public Camera weaponDetailCamera;
        /// <summary>
        /// Created lazily by SetupNewItemCamera; cameraUI draws the new weapon into it and
        /// weaponImage displays it.
        /// </summary>
        private RenderTexture renderTexture;
        public RawImage effectImage;
        public RawImage weaponImage;
        /// <summary>
        /// Fetched in the mission step's hide callback; ShowNewItem plays its entry animation, so
        /// the item reveal relies on that step having run first.
        /// </summary>
        private BattleResultEffectController effectController;

        public bool isSingleMode = false;
        /// <summary>
        /// Records the last outcome passed to ShowBattleResultState.
        /// </summary>
        public bool isMissionSuccessful = false;
        public Action<bool> exitAction;
        public BattleInfo battleInfo;

        /// <summary>
        /// Filled only by the win path in ShowWinBattleResultState; otherwise it stays null.
        /// </summary>
        private List<MapEngine.FieldObjectStatus> resultCharacters;
        private BattleScene.ServerResult resultData;
        private BattleScene.AppendResult appendResult;

        private NoranecoPlugin.Status battleStatus;
        /// <summary>
        /// Index of the next new weapon that ShowNewItem will reveal; nothing resets it, so the
        /// reveal sequence advances only once per controller.
        /// </summary>
        private int currentWeaponIndex = 0;

        private enum BattleDifficulty
        {
            EASY = 1,
            NORMAL = 2,
            HARD = 3,
        }

        /// <summary>
        /// Set just before the battle scene is reloaded for a retry.
        /// </summary>
        public bool IsGoingToRetryBattle { get; private set; }

        protected override void Awake()
        {
            IsShowingBattleResult = false;

            // These lookups must come before Initialize, which deactivates resultScore and
            // resultItem and would fail on a null field.
            if (resultScore == null)
            {
                resultScore = GetComponentInChildren<BattleResultScoreWidget>();
            }

            if (resultItem == null)
            {
                resultItem = GetComponentInChildren<BattleResultItemWidget>();
            }

            base.Awake();
            Initialize();

            // Forces this canvas's sorting order, overriding whatever value the prefab sets.
            GetComponent<Canvas>().sortingOrder = 303;

            resultItem.gameObject.SetActive(false);
            questMission.gameObject.SetActive(false);
            weaponWidget.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            // cameraUI and rootObj are parented under the UIManager container, not this view, so
            // they would outlive it without these Destroy calls.
            if(weaponDetailCamera != null)
            {
                Destroy(weaponDetailCamera.gameObject);
                weaponDetailCamera = null;
            }

            if (cameraUI != null)
            {
                // The camera target and the RawImage texture are cleared before the render texture
                // is destroyed, so neither still refers to it.
                cameraUI.targetTexture = null;
                Destroy(cameraUI.gameObject);
                cameraUI = null;
            }

            if (weaponImage != null)
            {
                weaponImage.texture = null;
            }

            if (renderTexture != null)
            {
                Destroy(renderTexture);
                renderTexture = null;
            }

            if (rootObj != null)
            {
                Destroy(rootObj.gameObject);
                rootObj = null;
            }
        }

        /// <summary>
        /// アセットのロード（weaponIcon、weaponMesh、weaponItem）
        /// </summary>
        IEnumerator PreloadAssets()
        {
            // Both dictionaries are keyed by master id, so each weapon or item asset is requested
            // once. For example, treasures [weapon 5 new, weapon 5, item 9] give one icon and one
            // model path for weapon 5 and one icon path for item 9.
            Dictionary<int, string> weaponAssets = new Dictionary<int, string>();
            Dictionary<int, string> itemIconAssets = new Dictionary<int, string>();
            var weaponIconAssetNames = new List<string>();
            var weaponAssetNames = new List<string>();
            foreach (var treasure in resultData.result.treasures)
            {
                int masterWeaponId = treasure.masterWeaponId;
                if (masterWeaponId != 0)
                {
                    if (!weaponAssets.ContainsKey(masterWeaponId))
                    {
                        var masterWeapon = MasterWrapperBase<Master.Weapon, Master.Weapon.Element, int>.Get(masterWeaponId);
                        // Weapons whose part is Part get no assets and are not recorded, so a
                        // later treasure with the same id looks up the master again.
                        if (masterWeapon != null && masterWeapon.part != Master.Weapon.Part.Part)
                        {
                            weaponAssets.Add(masterWeaponId, masterWeapon.assetName);
                            weaponIconAssetNames.Add(UIUtility.GetUIWeaponAssetBundlePath(masterWeapon.assetName));
                            // Only new weapons need the equipment model, because ShowNewItem shows
                            // a 3D reveal for new weapons only.
                            if (treasure.isNew)
                            {
                                // 装備画面用武器装備グラフィックディレクトリからアセットを抽出する
                                weaponAssetNames.Add(WeaponModel.GetAssetBundlePath(masterWeapon.assetName));
                            }
                        }
                    }
                }
                else if (treasure.masterItemId != 0)
                {
                    if (!itemIconAssets.ContainsKey(treasure.masterItemId))
                    {
                        var masterItem = MasterWrapperBase<Master.Item, Master.Item.Element, int>.Get(treasure.masterItemId);
                        // The icon name is lowercased before it is turned into an asset bundle
                        // path.
                        itemIconAssets.Add(treasure.masterItemId, masterItem.icon.ToLower());
                    }
                }
            }

            var itemAssetNames = new List<string>();
            foreach (var id in itemIconAssets.Values)
            {
                var name = UIUtility.GetUIItemAssetBundlePath(id);
                itemAssetNames.Add(name);
            }

            AssetLoader.LoadAssets(itemAssetNames.ToArray());
            AssetLoader.LoadAssets(weaponAssetNames.ToArray());
            AssetLoader.LoadAssets(weaponIconAssetNames.ToArray());

            // Polls AssetLoader.allAssetsReady once per frame; the coroutine ends when it becomes
            // true.
            while (AssetLoader.allAssetsReady == false)
            {
                yield return null;
            }
        }

        /// <summary>キャラ・武器初期化</summary>
        public void Initialize()
        {
            // The 3D root is built only once; later calls only hide the widgets again.
            if (rootObj == null)
            {
                rootObj = new GameObject("localRoot3d");
                rootObj.transform.SetParent(Jalsato.Service.Common.UIManager.instance.Container, false);
                rootObj.transform.localPosition = Vector3.zero;
                rootObj.transform.localScale = Vector3.one;
                rootObj.transform.localRotation = Quaternion.identity;

                var obj = new GameObject("weapon");

                // root3d is this "weapon" child; weaponWidget.Init receives it as the parent for
                // the new weapon's model.
                root3d = obj.transform;
                obj.transform.SetParent(rootObj.transform, false);
                // The holder is moved slightly up and toward the camera, turned 180° on Y, and
                // scaled by 5 on X and Y but not on Z.
                obj.transform.localPosition = new Vector3(0.0f, 0.1f, -1.0f);
                obj.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, 180.0f, 0.0f));
                obj.transform.localScale = new Vector3(5.0f, 5.0f, 1.0f);
            }

            resultScore.gameObject.SetActive(false);
            resultItem.gameObject.SetActive(false);
            questMission.gameObject.SetActive(false);
            weaponWidget.gameObject.SetActive(false);
            weaponImage.gameObject.SetActive(false);
        }

        /// <summary>
        /// 戦闘終了時の演出
        /// </summary>
        public void ShowBattleResultState(bool isStateWin, System.Action onFinish)
        {
            this.isMissionSuccessful = isStateWin;

            if (isStateWin)
            {
                // The divider passed to CapturedSprite is 4 when ClientCapability reports small
                // memory and 1 otherwise.
                int divider = Jalsato.Ville.ClientCapability.IsMemorySizeSmall() ? 4 : 1;

                // The win animation waits for the capture callback, so IsShowingBattleResult
                // becomes true asynchronously here, while the lose branch sets it at once.
                MapCamera.Instance.CapturedSprite(screenshot =>
                {
                    ShowWinBattleResultState(screenshot, onFinish);
                    this.IsShowingBattleResult = true;
                }, divider, 4);
            }
            else
            {
                ShowLoseBattleResultState(onFinish);
                this.IsShowingBattleResult = true;
            }
        }

        public void ShowWinBattleResultState(Sprite screenshot, System.Action onFinish)
        {
            // The screenshot becomes the sprite of a white modal background on the
            // "battleMissionBackground" view; ExitBattle later finds that view by the same name to
            // dismiss it.
            var mission = Jalsato.Service.Common.UIManager.instance.AddView("battleMissionBackground") as BattleMissionBackgroundController;
            var bg = mission.AddModalBackground(Color.white, null);
            bg.sprite = screenshot;

            mission.Init(null, null);
            mission.OnEntryAnimation();

            // For guild battles the completed banner is skipped and onFinish runs immediately;
            // otherwise the banner controller receives onFinish.
            if(!battleInfo.IsGuildBattle())
            {
                var completedController = Jalsato.Service.Common.UIManager.instance.AddView("battleMissionCompleted") as BattleMissionCompletedController;
                completedController.Init(completedController.OnExitAnimation, onFinish);
                completedController.OnEntryAnimation();
            }
            else
            {
                if(onFinish != null)
                    onFinish();
            }

            // The party statuses are captured here for the score and guild result screens.
            GetCharactersFromMapEngine(out resultCharacters);
        }

        public void ShowLoseBattleResultState(System.Action onFinish)
        {
            var failedController = Jalsato.Service.Common.UIManager.instance.AddView("battleMissionFailed") as BattleMissionFailedController;
            failedController.Init(null, onFinish);
            failedController.OnEntryAnimation();
        }

        void GetCharactersFromMapEngine(out List<MapEngine.FieldObjectStatus> characters)
        {
            characters = new List<MapEngine.FieldObjectStatus>();
            // Deck slots 0–3 are checked, and empty slots are skipped, so the list keeps deck
            // order and may hold fewer than four entries.
            for (int i = 0; i < 4; i++)
            {
                var me = MapEngine.SharedInstance();
                MapEngine.FieldObjectStatus status;
                if (me.TryGetPlayerCharacterStatusByDeckIndex(i, out status))
                {
                    characters.Add(status);
                }
            }
        }

        /// <summary>
        /// Must be called before ShowResultScore, because preloading and every reward step read
        /// resultData.
        /// </summary>
        public void SetResultData(BattleScene.ServerResult result, BattleScene.AppendResult appendResult)
        {
            this.resultData = result;
            this.appendResult = appendResult;
        }

        public IEnumerator ShowResultScore()
        {
			// Preloading runs as a separate coroutine and is not awaited, so the score UI can
			// appear while assets are still loading.
			StartCoroutine(PreloadAssets());

            // ギルドバトルは別リザルト
            if (battleInfo.IsGuildBattle())
            {
                var guildBattleResultController = Jalsato.Service.Common.UIManager.instance.AddView("guildBattleResult") as GuildBattleResultController;
                // The guild result view exits straight through ExitBattle(true), skipping the
                // score, mission and item chain.
                guildBattleResultController.Init(resultData, battleInfo, resultCharacters, () => ExitBattle(true));
            }
            else
            {
                resultScore.gameObject.SetActive(true);

                var canvas = gameObject.GetComponent<Canvas>();
                // The score widget receives ShowRequestFriend and ShowRankUp as its callbacks, so
                // the rest of the chain is started from inside that widget.
                resultScore.Initialize(battleInfo, resultData, canvas, resultCharacters, ShowRequestFriend, ShowRankUp);
                // Waits one frame between activating and initializing the widget and starting its
                // entry animation.
                yield return null;
                resultScore.OnEntryAnimation();
            }

        }

        private void ShowRankUp(System.Action onEnd)
        {
            // The onEnd callback goes to the rank-up widget, and the detail widget is shown
            // alongside it with its own entry animation.
            resultRankUp.gameObject.SetActive(true);
            resultRankUp.Initialize(onEnd);

            resultRankUp.OnEntryAnimation();

            resultRankUpDetail.gameObject.SetActive(true);
            resultRankUpDetail.OnEntryAnimation();
        }

        /// <summary>
        /// リザルト：アイテム獲得リソースの演出
        /// </summary>
        public void OnUpActionResultMission()
        {
            // The button is disabled first so that a second tap cannot start the exit again.
            questMission.next.button.interactable = false;
            questMission.OnExitAnimation();
            // The item stage runs only if there are treasures or sc is above 0; otherwise the
            // battle exits at once as a win.
            if (resultData.result.treasures.Count > 0 || resultData.result.sc > 0)
            {
                // The item stage is built in the mission widget's hide callback, so it starts once
                // the exit animation reaches that point.
                questMission.onHideStartEnd = () =>
                {
                    questMission.gameObject.SetActive(false);
                    resultItem.gameObject.SetActive(true);
                    // GetView fetches an existing effect view rather than adding a new one.
                    effectController = Jalsato.Service.Common.UIManager.instance.GetView("battleResultEffect") as BattleResultEffectController;
                    effectController.gameObject.SetActive(true);
                    effectController.Init(effectImage);
                    // The third callback opens the weapon detail at level 1 and passive skill
                    // level 1. onEnter hides the mission background (alpha 0, no raycasts), the
                    // new-item camera and this view, and sets up the detail camera; onExit
                    // reverses each of these.
                    resultItem.Initialize(battleInfo, resultData, appendResult, OnUpActionResultItem,
                        ShowNewItem,
                        (masterWeaponId)
                        => UIUtility.ShowWeaponDetail(
                            masterWeaponId,
                            level: 1,
                            passiveSkillLevel: 1,
                            onEnter: () =>
                            {
                                var battleMissionBackgroundController = Jalsato.Service.Common.UIManager.instance.GetView("battleMissionBackground") as BattleMissionBackgroundController;
                                var canvasGroup = battleMissionBackgroundController.GetComponent<CanvasGroup>();
                                canvasGroup.alpha = 0.0f;
                                canvasGroup.blocksRaycasts = false;
                                if (cameraUI != null)
                                {
                                    cameraUI.gameObject.SetActive(false);
                                }
                                UIUtility.SetupCharaDetailCamera(ref weaponDetailCamera);
                                gameObject.SetActive(false);
                            },
                            onExit: () =>
                            {
                                if (cameraUI != null)
                                {
                                    cameraUI.gameObject.SetActive(true);
                                }
    							var battleMissionBackgroundController = Jalsato.Service.Common.UIManager.instance.GetView("battleMissionBackground") as BattleMissionBackgroundController;
								var canvasGroup = battleMissionBackgroundController.GetComponent<CanvasGroup>();
								canvasGroup.alpha = 1.0f;
								canvasGroup.blocksRaycasts = true;
                                // weaponDetailCamera is expected to have been created by
                                // SetupCharaDetailCamera in onEnter.
                                weaponDetailCamera.gameObject.SetActive(false);
                                gameObject.SetActive(true);
                            }));
                };
            }
            else
            {
                ExitBattle(true);
            }
        }

        private void OnUpActionResultScore()
        {
            resultScore.next.button.interactable = false;

            resultScore.OnExitAnimation();

            // Without quest missions this goes straight to OnUpActionResultItem, which exits the
            // battle, so item rewards are reached only through the mission step.
            if (questMission.ExistQuestMission(battleInfo))
            {
                resultScore.onHideStartEnd = () =>
                {
                    questMission.gameObject.SetActive(true);
                    questMission.Initialize(battleInfo, resultData, OnUpActionResultMission);
                    questMission.OnEntryAnimation();
                };
            }
            else
            {
                OnUpActionResultItem();
            }
        }

        private void SetupNewItemCamera()
        {
            // The camera is reused across calls, but its parent, transform and orthographic mode
            // are applied again every time.
            if (cameraUI == null)
            {
                GameObject cameraObj = new GameObject("UICamera");
                cameraUI = cameraObj.AddComponent<Camera>();
            }
            cameraUI.transform.SetParent(Jalsato.Service.Common.UIManager.instance.Container, false);
            cameraUI.transform.localPosition = new Vector3(-0.05f, -0.025f, -3.8f);
            cameraUI.transform.localScale = Vector3.one;
            cameraUI.transform.localRotation = Quaternion.identity;
            cameraUI.orthographic = true;

            // A 512x512 texture with a 24-bit depth buffer is made on the first call and kept
            // in renderTexture for OnDestroy.
            if (renderTexture == null)
            {
                renderTexture = new RenderTexture(512, 512, 24);
                renderTexture.name = "new_weapon";
            }
            // The same texture is both the camera target and the RawImage source, so the 3D weapon
            // appears inside the UI.
            cameraUI.targetTexture = renderTexture;
            weaponImage.texture = renderTexture;
        }

        /// <summary>
        /// リザルト：武器or強化素材獲得時の演出
        /// </summary>
        private void ShowNewItem()
        {
            SetupNewItemCamera();

            // Each call reveals the weapon at currentWeaponIndex and then advances the index, and
            // the widget's next button calls this method again. With two new weapons, the calls
            // show index 0, then index 1, and the third call hides everything and reports back
            // through OnNewItemHided.
            var weaponIds = resultItem.GetNewWeaponList();
            if (weaponIds.Count > currentWeaponIndex)
            {
                effectController.OnEntryAnimation();

                cameraUI.gameObject.SetActive(true);
                weaponImage.gameObject.SetActive(true);
                effectImage.gameObject.SetActive(true);
                weaponWidget.gameObject.SetActive(true);
                weaponWidget.Init(root3d, weaponIds[currentWeaponIndex]);
                weaponWidget.OnEntryAnimation();
                weaponWidget.next.onUpAction = () =>
                {
                    ShowNewItem();
                };
                currentWeaponIndex++;
            }
            else
            {
                weaponWidget.gameObject.SetActive(false);
                cameraUI.gameObject.SetActive(false);
                weaponImage.gameObject.SetActive(false);
                effectImage.gameObject.SetActive(false);
                resultItem.OnNewItemHided();
            }
        }

        private void ShowRequestFriend()
        {
            HelperPlayer helperPlayer = battleInfo.serverData.helperPlayer;

            Helper helper = battleInfo.helper;
            // Without helper player data, the status is treated as 0 (unknown), which leads to the
            // friend request prompt.
            int friendStatus = (helperPlayer == null) ? 0 : helperPlayer.friendStatus; // 0:不明, 1:フレンド

            // With no helper, or a helper whose playerId is 0, the friend step is skipped.
            if (helper == null || helper.playerId == 0)
            {
                OnUpActionResultScore();
                return;
            }

            if (friendStatus == 1)
            {
                // An existing friend gets the helper reward modal only when the server marks
                // helperHcBonus.
                if (resultData.player.helperHcBonus)
                {
                    ModalWindowSController modal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                    modal.SetHelperRewardsMode(OnUpActionResultScore);
                }
                else
                {
                    OnUpActionResultScore();
                }
            }
            else
            if (friendStatus == 0)
            {
                ModalWindowSController modal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                // Every outcome (a successful request, a failing code, an error, or answering no)
                // ends in OnUpActionResultScore, so the chain always continues.
                modal.SetMessageYesNoMode(
                    MasterText.Localize("friend_desc_0003"),
                    string.Format(MasterText.Localize("friend_desc_0019"), helper.name),
                    string.Empty,
                    () => // yes
                    {
                        // フレンド申請
                        Singleton<FriendManager>.Instance.RequestBecomeFriendByPlayerId(
                            helper.playerId,
                            helper.name,
                            onSuccess: (ErrorCode error) =>
                            {
                                if (error == ErrorCode.Ok)
                                {
                                    var submodal = Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS") as ModalWindowSController;
                                    submodal.SetMessageOKMode(
                                        MasterText.Localize("friend_desc_0003"),
                                        string.Format(MasterText.Localize("friend_desc_0011"), helper.name),
                                        MasterText.Localize("button_label_0001"),
                                        CommonButtonWidget.CommonButtonType.Normal,
                                        OnUpActionResultScore,
                                        OnUpActionResultScore,
                                        null);
                                }
                                else
                                {
                                    OnUpActionResultScore();
                                }
                            },
                            onError: (ErrorCode error) =>
                            {
                                OnUpActionResultScore();
                            });
                    },
                    () => // no
                    {
                        OnUpActionResultScore();
                    });
            }
            else
            {
                OnUpActionResultScore();
            }
        }

        private void OnUpActionResultItem()
        {
            resultItem.next.button.interactable = false;

            ExitBattle(true);
        }

        #region BattleFunc
        public IEnumerator ShowResultBossHp(float time)
        {
            // Only waits the given number of seconds.
            yield return new WaitForSeconds(time);
        }
        #endregion

        public void ExitBattle(bool didWin, bool didRetire = false, bool didRetry = false)
        {
            // The mission background is dismissed first, before any scene choice.
            var mission = Jalsato.Service.Common.UIManager.instance.GetView("battleMissionBackground") as BattleMissionBackgroundController;
            if (mission != null)
            {
                mission.OnExitAnimation();
            }

            // チュートリアルかつ会話アリ
            if (didWin == true && Singleton<TutorialManager>.Instance.IsTutorialStage(battleInfo.masterStoryEpisode.id) == true)
            {
                if(CheckStoryBoard(battleInfo))
                {
                    SceneChangeUtility.ChangeStoryBoardScene(battleInfo, false, true);
                }
                else
                {
                    Singleton<TutorialManager>.Instance.SetNextProgress();
                    Singleton<TutorialManager>.Instance.GoTutorial();
                }
            }
            //■会話演出 〜戦闘後〜：会話をみるを選んだ時の会話演出
            else if (true == CheckStoryBoard(battleInfo) && didWin == true)
            {
                SceneChangeUtility.ChangeStoryBoardScene(battleInfo, false, true);
            }

            // 敗北かつ、リトライを押した時、戦闘終了を押した時
            else if (didWin == false)
            {
                if (didRetry)
                {
                    // 戦闘開始時のリトライと同様の扱い
                    battleInfo.Retry();
                    IsGoingToRetryBattle = true;
                    SceneChangeUtility.ChangeBattleScene(battleInfo, false);
                }
                else if (didRetire || battleInfo.IsExpedition())
                {
                    GoToNextScene();
                }
                else
                {
                    var modal = (Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS")) as ModalWindowSController;
                    modal.SetMessageYesNoMode(
                        MasterText.Localize("battle_retry_0001"),
                        MasterText.Localize("battle_retry_0002"),
                        string.Empty,
                        () => // yes
                        {
                            // 戦闘開始時のリトライと同様の扱い
                            battleInfo.Retry();
                            IsGoingToRetryBattle = true;
                            SceneChangeUtility.ChangeBattleScene(battleInfo, false);
                        },
                        () => // no
                        {
                            GoToNextScene();
                        }
                    );
                }
            }
            else
            {
                GoToNextScene();
            }
        }

        public void GoToNextScene()
        {
            GoToNextScene(battleInfo);
        }

        public static void GoToNextScene(BattleInfo battleInfo)
        {
            // The destination is chosen from the scene type saved before the battle: a quest scene
            // splits into the expedition scene or the quest map, and unknown types fall back to
            // the quest map.
            switch (SingletonMonoBehaviour<GameSceneManager>.Instance.savedSceneInfo.sceneType)
            {
                case SceneType.QuestScene:
                    if (battleInfo.battleMode == BattleInfo.BattleMode.Expedition)
                    {
                        SceneChangeUtility.ChangeExpeditionScene(battleInfo, true);
                    }
                    else
                    {
                        SceneChangeUtility.ChangeQuestMapScene(battleInfo, true);
                    }
                    break;
                case SceneType.EventQuest:
                    SceneChangeUtility.ChangeEventQuestScene(battleInfo, true);
                    break;
                case SceneType.GuildBattleHome:
                    SceneChangeUtility.ChangeGuildBattleHomeScene(true, true);
                    break;
                default:
                    SceneChangeUtility.ChangeQuestMapScene(battleInfo, true);
                    break;
            }
        }

        bool CheckStoryBoard(BattleInfo battleInfo)
        {
            // Returns true only when the story is not skipped and the episode's story collection
            // contains an after-battle dialogue.
            if (battleInfo == null || battleInfo.skipStory)
            {
                return false;
            }
    
            // 会話演出チェック 〜戦闘後〜
            if (null != battleInfo && null != battleInfo.masterStoryEpisode)
            {
                var storyCollection = battleInfo.GetStoryCollection();
                if (null != storyCollection) {
                    return storyCollection.ContainsDialogue(StoryCommands.DialogueType.AfterBattle);
                }
            }
    
            return false;
        }
    }

}
