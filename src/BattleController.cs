/*
 * Runs the in-battle HUD. It gathers the child widgets and turns button and stick input into
 * queued actions on the battle engine for the local user. It also shows the win-condition banner
 * and tutorial hints, and drives the pause menu. Awake must run first to find the widgets, then
 * Init hands over the BattleEngine that the input and pause methods use. Pause, the confirm
 * coroutines and OnApplicationPause share the isPause flag, so a second pause request is ignored
 * while one dialog is open. Shown, Hidden and the lock methods share one CanvasGroup that gates
 * input to the whole view.
 */
using Jalsato.Service.Noraneco.Map;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;

using System.Collections;
using UnityEngine;
using UnityEngine.UI;



namespace Jalsato.Service.Noraneco
{
    public class BattleController : NoranecoViewController
    {
        public enum BattleUITargetTypes
        {
            SCCounter,
            ItemCounter,
            RareItemCounter
        }

        public enum BattleStatsType
        {
            SC,
            Item,
            RareItem
        }

        private const int MAX_SKILL = 100;
        public BattleHudsLeftWidget battleHudsLeft;
        public BattleHudsCenterWidget battleHudsCenter;
        public BattleHudsRightWidget battleHudsRight;
        public BattleKillCountCounterWidget battleKillCounter;
        public BattleEventMessageWidget battleEventMessage;
        public BattleInteractionPanelWidget battleInteractionPanel;
        public BattleKillCountHitCounterWidget battleHitCounter;
        public BattleKillCountAnnouncementWidget battleAnnouncementCounter;
        public BattleCharaButtonWidget battleCharacter;
        public BattleCharaSerifWidget charaSerif;
        public UIBattleDeck uiBattleDeck;
        public TimeUpTimeUPWidget timeUp;
        public BattleTimeCountAnnouncementWidget timeCountAnnouncement;
        /// <summary>
        /// Set only in Init. The input methods check it for null, so calls made before Init are
        /// logged and dropped.
        /// </summary>
        public BattleEngine battleEngine { get; private set; }
        public BattleGuildBattleScoreWidget scoreWidget;


        public bool DidRetire { get; private set; }
        public bool DidRetry { get; private set; }

        private CanvasGroup canvasGroup;
        private Vector3 prevDebugGridDirection = Vector3.zero;
        /// <summary>
        /// Set when the pause flow starts and cleared by whichever dialog callback ends it; Pause
        /// returns early while it is true.
        /// </summary>
        private bool isPause = false;
        /// <summary>
        /// Set by LockController; while it is true, suspending the application does not open the
        /// pause menu.
        /// </summary>
        private bool isLock = false;
        /// <summary>
        /// Tracks Shown and Hidden, so application suspension only pauses a visible controller.
        /// </summary>
        private bool isShown = false;
        private bool isShownHPTutorial = false;
        /// <summary>
        /// Steps of the skill tutorial, which only move forward: 0 before the skill gauge is first
        /// ready, 1 after the gauge hint, 2 after the used-skill hint.
        /// </summary>
        int skillTutorialState = 0;
        private float cameraStartTime = 0;

        /// <summary>
        /// Unity calls this with pause true when the application is suspended. The battle is then
        /// paused and the menu opened, except when the view is hidden, already paused or locked.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (isShown && pause && !isPause && !isLock)
            {
                Pause();
            }
        }

        protected override void Awake()
        {
            base.Awake();
            
            this.battleHudsLeft = GetComponentInChildren<BattleHudsLeftWidget>();
            this.battleHudsCenter = GetComponentInChildren<BattleHudsCenterWidget>();
            this.battleHudsRight = GetComponentInChildren<BattleHudsRightWidget>();
            this.battleKillCounter = GetComponentInChildren<BattleKillCountCounterWidget>();
            this.battleEventMessage = GetComponentInChildren<BattleEventMessageWidget>();
            this.battleInteractionPanel = GetComponentInChildren<BattleInteractionPanelWidget>();
            this.battleCharacter = GetComponentInChildren<BattleCharaButtonWidget>();
            this.battleHitCounter = GetComponentInChildren<BattleKillCountHitCounterWidget>();
            this.battleAnnouncementCounter = GetComponentInChildren<BattleKillCountAnnouncementWidget>();
            battleAnnouncementCounter.Initialize();

            battleHitCounter.Initialize();

            // The CanvasGroup is created if missing, so Hidden, Shown and the lock methods always
            // have one to toggle.
            canvasGroup = GetComponent<CanvasGroup>();
            if (canvasGroup == null)
                canvasGroup = gameObject.AddComponent<CanvasGroup>();

            // Every child UIButton reports its release to OnUpAction, which pauses only when the
            // current event name is pauseButton. Each button's interval is set to 0.
            foreach(var button in GetComponentsInChildren<UIButton>())
            {
                button.onUpAction = ()=> OnUpAction();
                button.buttonIntervalDuration = 0;
            }

            // As the first sibling, the interaction panel is drawn behind the other HUD widgets by
            // Unity UI, and those widgets get raycasts before it.
            this.battleInteractionPanel.transform.SetAsFirstSibling();

            battleHudsRight.SetPauseAction(OnUpAction);

            uiBattleDeck = new UIBattleDeck();

           
            battleHudsLeft.SetBattleController(this);
            // Sorting order 300 keeps this canvas below the mission views, which use 302 and 304.
            GetComponent<Canvas>().sortingOrder = 300;
            isShown = false;
            DidRetire = false;
            DidRetry = false;

            // The score starts at 0 and hidden; Init shows it only for guild battles.
            scoreWidget.scoreValue.text = "0";
            scoreWidget.gameObject.SetActive( false );

           

            // With the debug flag set, the controls stay active but are fully transparent.
            if(DebugSettingData.instance.invisibleController) 
            {
                GetComponentInChildren<BattleControllerWidget>().GetComponent<CanvasGroup>().alpha = 0; 
                battleInteractionPanel.GetComponent<CanvasGroup>().alpha = 0;
                battleHudsLeft.GetComponent<CanvasGroup>().alpha = 0;
                battleHudsCenter.GetComponent<CanvasGroup>().alpha = 0;
                battleHudsRight.GetComponent<CanvasGroup>().alpha = 0;
                battleCharacter.GetComponent<CanvasGroup>().alpha = 0;
            }
        }

        /// <summary>
        /// Must run after Awake and before any input or UpdateUI call. It stores the engine and
        /// passes the battle info to the widgets that need it.
        /// </summary>
        public void Init(BattleEngine engine, BattleInfo info)
        {
            this.battleEngine = engine;
            battleHudsCenter.Init( this, info );

            battleInteractionPanel.Init(this, GetComponent<Canvas>());

            uiBattleDeck.Init(this, GetComponentInChildren<UIBattleImagePool>(), info);

            charaSerif.Init();

            timeCountAnnouncement.Init( info );

            if( info.IsGuildBattle() )
            {
                scoreWidget.gameObject.SetActive( true );
            }
            else
            {
                // Outside guild battles the score widget stays hidden, and its raycasts are also
                // turned off when it has a CanvasGroup.
                CanvasGroup scoreCanvasGroup = scoreWidget.GetComponent<CanvasGroup>();
                if( scoreCanvasGroup != null )
                {
                    scoreCanvasGroup.blocksRaycasts = false;
                }
            }

            battleHudsRight.Init();
        }

        public void SetupDefenseBattle()
        {
            this.battleInteractionPanel.CreateDefenseTargetArrow();
        }

        /// <summary>
        /// Needs Init first, since it reads the engine's battle info without a null check. The
        /// banner unlocks input when it reaches its idle state, and onCompleteCallback runs when it
        /// starts hiding, after which the banner view removes itself. In tutorial stages no banner
        /// appears, and the unlock and the callback both happen at once, synchronously.
        /// </summary>
        public void ShowWinCondition( System.Action onCompleteCallback )
        {
            if(Singleton<TutorialManager>.Instance.IsTutorialStage(this.battleEngine.battleInfo.masterStoryEpisode.id))//チュートリアル中のバトルでは勝利条件を表示しない
            {
                UnlockController();
                onCompleteCallback.Invoke();
                return;
            }

            BattleMissionStartController missionCompletedController = (BattleMissionStartController)UIManager.instance.AddView("battleMissionStart", null);
            missionCompletedController.Init(battleEngine.battleInfo, () =>
            {
                missionCompletedController.OnExitAnimation();
                UnlockController();
                // コールバック処理は抜けた先で呼ぶ
            }, onCompleteCallback);
            missionCompletedController.OnEntryAnimation();
        }

        /// <summary>
        /// Each finished tip widens the set of buttons the interaction panel accepts. Tip 8 maps to
        /// the same type as tip 7, and ids without a branch change nothing before the tip's message
        /// is shown.
        /// </summary>
        public void OnTutorialTipsComplete( int tipsId )
        {
            if( tipsId == 5 )
            {
                // スティック操作 
                this.battleInteractionPanel.SetUsableButtonType(BattleInteractionPanelWidget.UsableButtonType.Joystick);
            }
            if( tipsId == 6 )
            {
                // 通常攻撃
                this.battleInteractionPanel.SetUsableButtonType(BattleInteractionPanelWidget.UsableButtonType.Attack);
            }
            if( tipsId == 7 || tipsId == 8 )
            {
                // アビリティ 
                this.battleInteractionPanel.SetUsableButtonType(BattleInteractionPanelWidget.UsableButtonType.SpecialAttack);
            }
            if( tipsId == 9 )
            {
                // 全体解説
                this.battleInteractionPanel.SetUsableButtonType(BattleInteractionPanelWidget.UsableButtonType.All);
            }

            charaSerif.ShowTutorialMessage( tipsId );
        }

        /// <summary>
        /// A point of -1 leaves the score text unchanged. Otherwise N0 adds group separators, so
        /// 12345 becomes 12,345 under an English culture.
        /// </summary>
        public void UpdateUI(NoranecoPlugin.Status status)
        {
            battleHudsRight.UpdateTime();
            if(status.point != -1)
            {
                scoreWidget.scoreValue.text = status.point.ToString("N0");
            }

            timeCountAnnouncement.UpdateTime();

            // The boss tutorial runs only for the quest whose id is 110002.
            if( battleEngine.battleInfo.GetQuestId() == 110002 )
            {
                UpdateHugeBossTutorial();
            }
        }

        /// <summary>
        /// While the state is 0, the HP hint is shown once, when a boss status exists and its HP
        /// percent is below the master threshold. For example, with a threshold of 50, a boss at 49
        /// percent triggers it. Separately, the first frame the skill is ready moves the state to 1
        /// and shows the gauge hint, which also ends further HP checks.
        /// </summary>
        void UpdateHugeBossTutorial()
        {
            if( skillTutorialState == 0 )
            {
                MapEngine.FieldObjectStatus status;
                if (MapEngine.SharedInstance().TryGetBossStatus(out status))
                {
                    if (!isShownHPTutorial && status.hpPercent < MasterBattleParameter.GetHugeBossTutorialHpPercent())
                    {
                        isShownHPTutorial = true;
                        charaSerif.ShowHugeBossTutorial();
                    }
                }
            }

            if ( skillTutorialState == 0 && battleInteractionPanel.IsSkillReady() )
            {
                skillTutorialState++;
                charaSerif.ShowSkillGaugeTutorial();
            }
        }

        /// <summary>
        /// Completes the skill tutorial only after the gauge hint was shown (state 1); later skill
        /// ends do nothing.
        /// </summary>
        public void OnActiveSkillEnd()
        {
            if ( skillTutorialState == 1 )
            {
                skillTutorialState++;
                charaSerif.ShowSkillUsedTutorial();
            }
        }

        public void OnBackAction()
        {
            Pause();
        }

        /// <summary>
        /// Does nothing while already paused or once the engine reports Done. Otherwise it freezes
        /// battle effects and opens either the tutorial restart notice or the quit/retry menu. Each
        /// of those dialogs resumes effects and clears isPause when it closes.
        /// </summary>
        void Pause()
        {
            if (isPause)
                return;
            if (this.battleEngine.Done)
                return;

            isPause = true;
            OverallEffect.SharedInstance().PauseBattle();


            bool isTutorial = Singleton<TutorialManager>.Instance.IsTutorialStage(this.battleEngine.battleInfo.masterStoryEpisode.id);
            if(isTutorial)//チュートリアル中はタイトルに戻る選択肢を出さない
            {
                StartCoroutine(ConfirmTutorialRestart());
                return;
            }

            StartCoroutine(ConfirmQuitOrRetryBattle());
        }

        void OnUpAction()
        {
            string eventName = GetCurrentEventName();
            if (eventName == "pauseButton")
            {
                Pause();
            }
        }

        public void UpdateShortcutKey()
        {
        }

        public void Dodge(Vector3 dir)
        {
            if (battleEngine == null)
            {
                Debug.LogWarning("battle engine is null");
                return;
            }

            if(NoranecoMain.Instance == null)
            {
                Debug.LogWarning("NoranecoMain.Instance is null");
                return;
            }

            this.battleEngine.QueuingDodge(NoranecoMain.Instance.UserId, ref dir);
        }

        public void Attack()
        {
            if (battleEngine == null)
            {
                Debug.LogWarning("battle engine is null");
                return;
            }

            this.battleEngine.QueuingNormalAttack(NoranecoMain.Instance.UserId);
        }

        public void AttackIMM()
        {
            if (battleEngine == null)
            {
                Debug.LogWarning("battle engine is null");
                return;
            }

            this.battleEngine.QueuingNormalAttackIMM(NoranecoMain.Instance.UserId);
        }

        public void HeavyAttack(int index)
        {
            if (battleEngine == null)
            {
                Debug.LogWarning("battle engine is null");
                return;
            }

            this.battleEngine.QueuingSpecialAttack(NoranecoMain.Instance.UserId, index);
        }

        public void ActiveSkill()
        {
            if (battleEngine == null)
            {
                Debug.LogWarning("battle engine is null");
                return;
            }

            this.battleEngine.QueuingActiveSkill(NoranecoMain.Instance.UserId);
        }

        public void SwitchNextCharacter()
        {
            if (battleEngine == null)
            {
                Debug.LogWarning("battle engine is null");
                return;
            }

            this.battleEngine.SwitchCharacter(NoranecoMain.Instance.UserId);
        }

        void Cleanup()
        {
            UIManager.instance.RemoveView(this);
        }

        /// <summary>
        /// Each grid axis mixes both screen axes. Screen x adds to grid x and subtracts from grid y
        /// with the same weight, while screen y adds to both. For example, (1,0) gives about
        /// (0.0898, -0.0898), (0,1) gives about (0.1912, 0.1912), and z is always 0.
        /// </summary>
        public static Vector3 ScreenToGridDirection(Vector3 screen)
        {
            float x = screen.x * 0.08975555f + screen.y * 0.19118421f;
            float y = -screen.x * 0.08975555f + screen.y * 0.19118421f;
            return new Vector3(x, y, 0);
        }

        /// <summary>
        /// Returns zero when there is no panel or the stick is idle, else the panel's current stick
        /// direction.
        /// </summary>
        public Vector3 GetGridDirection()
        {
            if(battleInteractionPanel == null || battleInteractionPanel.moveGridDirection == Vector3.zero)
            {
                return Vector3.zero;
            }
            return battleInteractionPanel.moveGridDirection;
        }

        /// <summary>
        /// Limits MovePlayer to one Move per engine plugin frame; later calls in the same frame are
        /// dropped, even with a different direction. Starting at -1 lets the first call through
        /// unless the engine frame is itself -1.
        /// </summary>
        private int lastFrame = -1;
        public void MovePlayer(Vector3 gridDirection)
        {
            if(battleEngine == null) return;

            if( this.lastFrame == battleEngine.PluginFrame ) return;

            this.lastFrame = battleEngine.PluginFrame;

            this.battleEngine.Move(NoranecoMain.Instance.UserId, gridDirection);
        }

        private void OnPress(Vector3 position)
        {
        }

        private void OnRelease(Vector3 position)
        {
        }

        /// <summary>
        /// Hiding both fades the view to alpha 0 and blocks its input, and clearing isShown stops
        /// application suspension from pausing.
        /// </summary>
        public void Hidden()
        {
            if(canvasGroup != null)
                canvasGroup.alpha = 0;
            UpdateCanvasGroup(false);
            isShown = false;
        }

        public void Shown()
        {
            if(canvasGroup != null)
                canvasGroup.alpha = 1;
            UpdateCanvasGroup(true);
            isShown = true;
        }

        /// <summary>
        /// Locking only blocks input and leaves the view visible, and isLock keeps application
        /// suspension from opening the pause menu.
        /// </summary>
        public void LockController()
        {
            UpdateCanvasGroup(false);
            isLock = true;
        }

        public void UnlockController()
        {
            UpdateCanvasGroup(true);
            isLock = false;
        }

        private void UpdateCanvasGroup(bool value)
        {
            if(canvasGroup != null)
            {
                canvasGroup.interactable = value;
                canvasGroup.blocksRaycasts = value;
            }
        }

        /// <summary>
        /// The callbacks are forwarded only when the character button widget was found in Awake.
        /// </summary>
        public void SetCallbacksOfChangeHpOfPlayer(System.Action<int> dead, System.Action<int> pinch, System.Func<int, bool> wasPinch)
        {
            if(battleCharacter != null)
            {
                battleCharacter.SetCallbacksOfChangeHp(dead, pinch, wasPinch);
            }
        }

        /// <summary>
        /// Waits one frame, opens the small modal and waits until it is idle before filling it with
        /// the pause menu, then loops each frame until a callback sets isEnd. Retire and retry both
        /// resume effects and quit the battle. They differ only in whether DidRetire or DidRetry is
        /// set for the caller to read. Close only resumes.
        /// </summary>
        IEnumerator ConfirmQuitOrRetryBattle()
        {
            yield return null;
            bool isEnd = false;
            bool isClose = false;

            ModalWindowSController modal = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
            while(!modal.IsIdle())
            {
                yield return null;
            }

            string stageName = string.Empty;
            if (this.battleEngine.battleInfo.masterStoryEpisode != null)
            {
                // The stage title is appended after a full-width colon only when the battle has a
                // story episode.
                stageName = "：" + MasterText.Localize(this.battleEngine.battleInfo.masterStoryEpisode.episodeTitle);
            }
            modal.SetBattlePauseMenuMode( MasterText.Localize("battle_retire_0001") + stageName, this.battleEngine, () => {
                SingletonMonoBehaviour<UIEventManager>.Instance.Cancel(SceneType.Battle, UIEventManager.CancelType.All);// ここでキャンセルを呼ばないと、マップに戻ってL2クリックをすると、by_tap_5が二回以上発動する
                OverallEffect.SharedInstance().ResumeBattle();
                battleEngine.QuitBattle();
                isEnd = true;
                isPause = false;
                this.DidRetire = true;
            }, () => {
                SingletonMonoBehaviour<UIEventManager>.Instance.Cancel(SceneType.Battle, UIEventManager.CancelType.All);// ここでキャンセルを呼ばないと、マップに戻ってL2クリックをすると、by_tap_5が二回以上発動する
                OverallEffect.SharedInstance().ResumeBattle();
                battleEngine.QuitBattle();
                isEnd = true;
                isPause = false;
                DidRetry = true;
            }, () =>
            {
                // close
                OverallEffect.SharedInstance().ResumeBattle();
                isEnd = true;
                isClose = true;
                isPause = false;
            } );

            while(!isEnd)
            {
                yield return null;
            }
            // On close, effects are resumed and isPause is cleared once more after the wait.
            if(isClose)
            {
                OverallEffect.SharedInstance().ResumeBattle();
                isPause = false;
            }
        }

        /// <summary>
        /// A yes/no variant: yes quits the battle and no only resumes. In both cases, resume and
        /// unpause run again after the wait. It sets neither DidRetire nor DidRetry.
        /// </summary>
        IEnumerator ConfirmQuitBattleReally()
        {
            yield return null;
            bool isEnd = false;

            ModalWindowSController modal = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);
            while(!modal.IsIdle())
            {
                yield return null;
            }

            modal.SetMessageYesNoMode(MasterText.Localize("battle_retire_0001"), MasterText.Localize("battle_retire_0005"), string.Empty, () => {
                // yes
                SingletonMonoBehaviour<UIEventManager>.Instance.Cancel(SceneType.Battle, UIEventManager.CancelType.All);// ここでキャンセルを呼ばないと、マップに戻ってL2クリックをすると、by_tap_5が二回以上発動する
                OverallEffect.SharedInstance().ResumeBattle();
                battleEngine.QuitBattle();
                isEnd = true;
                isPause = false;
            }, () => {
                // no
                OverallEffect.SharedInstance().ResumeBattle();
                isEnd = true;
                isPause = false;
            } );

            while(!isEnd)
            {
                yield return null;
            }
            OverallEffect.SharedInstance().ResumeBattle();
            isPause = false;
        }
        /// <summary>
        /// Offers a single OK. Both OK and close only end the wait, and the battle then resumes
        /// without quitting.
        /// </summary>
        IEnumerator ConfirmTutorialRestart()//チュートリアルを再スタートするためのアラート
        {
            yield return null;
            bool isEnd = false;

            ModalWindowSController modal = (ModalWindowSController)UIManager.instance.AddView("modalWindowS", null);

            modal.SetMessageOKMode(MasterText.Localize("battle_retire_0002"), MasterText.Localize("battle_retire_0003"), MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal, () => {
                // ok
                isEnd = true;
            }, () => {
                // close
                isEnd = true;
            }, null);

            while (!isEnd)
            {
                yield return null;
            }
            OverallEffect.SharedInstance().ResumeBattle();
            isPause = false;
        }

        /// <summary>
        /// Passes the combo's duration and count straight to the hit counter widget.
        /// </summary>
        public void SetBattleHitCounter(int comboDuration, int comboCount)
        {
            battleHitCounter.UpdateCount(comboDuration, comboCount);
        }
    }
}
