/*
 * Runs a debug panel for battles. Init copies the engine's current debug flags into the toggles
 * and shows the first tab. OnClick alternates between Open, which pauses the game and the engine
 * and moves the window, and Close, which undoes both. The Apply button writes every toggle and
 * slider to the engine, the shared Settings, the map camera overlay and the controller's
 * interaction panel before closing, while Cancel closes and writes nothing.
 */
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using Jalsato.Service.Noraneco.Map;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattleDebugSettingButton : MonoBehaviour
    {
        /// <summary>
        /// Set only by Init and may be null; Open, Close and ApplyDebugSetting check it and skip
        /// the engine work when it is missing, while battleController gets no such check, so Init
        /// must run before Apply.
        /// </summary>
        private BattleEngine battleEngine;
        private BattleController battleController;

        public RectTransform windowHolder;
        public RectTransform tabHolder;

        private bool IsMenuOpen = false;

        public Toggle toggleItemDropMode;
        public Toggle toggleInvincible;
        public Toggle toggleShowCamera;
        public Toggle toggleAutoMode;
        public Toggle toggleAttack10Mode;
        public Toggle toggleImmediateWinMode;
        public Toggle toggleImmediateLoseMode;
        public Toggle toggleShowAttackArea;
        public Toggle toggleSwipeZone;
        public Toggle toggleNoDamageFluctuation;
        public Toggle toggleGimmickStop;
        public Text StageLevelText;
        public Slider StageLevelSlider;

        public Text SwipeText;
        public Slider SwipeSlider;

        public Text StartupTimeText;
        public Slider StartupTimeSlider;

        public void Init(BattleEngine battle, BattleController controller)
        {
            this.battleEngine = battle;
            this.battleController = controller;

            // Only these flags and the camera state are read back; the swipe zone, damage
            // fluctuation and gimmick stop toggles keep whatever state the scene gave them.
            toggleInvincible.isOn = battleEngine.IsOn(DebugOption.Invincible);
            toggleShowCamera.isOn = MapCameraConfig.IsExist();
            toggleAutoMode.isOn = battleEngine.IsOn(DebugOption.Automatic);
            toggleItemDropMode.isOn = battleEngine.IsOn(DebugOption.AlwaysDropItem);
            toggleAttack10Mode.isOn = battleEngine.IsOn(DebugOption.Attack10);
            // Win and lose always start unticked, so an apply writes false for both unless they
            // are ticked after Init.
            toggleImmediateWinMode.isOn = false;
            toggleImmediateLoseMode.isOn = false;
            toggleShowAttackArea.isOn = battleEngine.IsOn(DebugOption.ShowAttackArea);

            OnSwitchTab(0);
        }

        public void OnClick()
        {
            if (!this.IsMenuOpen)
            {
                this.Open();
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Hides every child of tabHolder and then shows the one at tabIndex; an index outside the
        /// child count makes GetChild fail after all tabs are already hidden.
        /// </summary>
        public void OnSwitchTab(int tabIndex)
        {
            foreach (RectTransform tab in tabHolder)
            {
                tab.gameObject.SetActive(false);
            }
            tabHolder.GetChild(tabIndex).gameObject.SetActive(true);
        }

        public void Open()
        {
            if (!this.IsMenuOpen)
            {
                OverallEffect.SharedInstance().PauseGame();
                if(battleEngine != null)
                {
                    this.battleEngine.pause = true;
                    // The level slider is reloaded from the engine on every open, so a level
                    // changed and then cancelled does not survive; the swipe slider below is
                    // reloaded from Settings even without an engine.
                    StageLevelSlider.value = battleEngine.GetStageLevel();
                }
                SwipeSlider.value = Settings.SharedInstance().GetSwipeThreshold();
                // Open sets x to -150 and Close sets it to -720 with the same y and z, so only
                // these two x values separate the two placements.
                windowHolder.gameObject.transform.localPosition = new Vector3(-150f, 0.1f, 0f);
                this.IsMenuOpen = true;

                Open();
            }
        }

        public void Close()
        {
            if (this.IsMenuOpen)
            {
                OverallEffect.SharedInstance().ResumeGame();
                if (this.battleEngine != null)
                {
                    this.battleEngine.pause = false;
                }
                windowHolder.gameObject.transform.localPosition = new Vector3(-720f, 0.1f, 0f);
                this.IsMenuOpen = false;

                Close();
            }
        }

        private void Update()
        {
            // float.ToString prints whole values without decimals, so a slider at 3 shows "3" and
            // one at 2.5 shows "2.5".
            StageLevelText.text = StageLevelSlider.value.ToString();
            SwipeText.text = SwipeSlider.value.ToString();
            StartupTimeText.text = StartupTimeSlider.value.ToString();
        }

        public void OnCancelButtonClick()
        {
            this.Close();
        }

        public void OnApplyButtonClick()
        {
            this.ApplyDebugSetting();
            this.Close();
        }

        private void ApplyDebugSetting()
        {
            if (battleEngine != null)
            {
                battleEngine.SetDebugOption(DebugOption.Invincible, toggleInvincible.isOn);
                battleEngine.SetDebugOption(DebugOption.AlwaysDropItem, toggleItemDropMode.isOn);
                battleEngine.SetDebugOption(DebugOption.Automatic, toggleAutoMode.isOn);
                battleEngine.SetDebugOption(DebugOption.Attack10, toggleAttack10Mode.isOn);
                battleEngine.SetDebugOption(DebugOption.ImmediateWin, toggleImmediateWinMode.isOn);
                battleEngine.SetDebugOption(DebugOption.ImmediateLose, toggleImmediateLoseMode.isOn);
                battleEngine.SetDebugOption(DebugOption.ShowAttackArea, toggleShowAttackArea.isOn);
                battleEngine.SetDebugOption(DebugOption.NoDamageFluctuation, toggleNoDamageFluctuation.isOn);
                battleEngine.SetDebugOption(DebugOption.GimmickStop, toggleGimmickStop.isOn);

                // The casts truncate toward zero: a slider value of 4.7 becomes level 4.
                battleEngine.SetStageLevel((int)StageLevelSlider.value);
                battleEngine.SetStartupTimeOfEmemiesAttack(
                    (int)StartupTimeSlider.value);
            }

            if (toggleShowCamera.isOn)
            {
                // An existing overlay is kept as it is; a new one is sorted one step above this
                // panel's canvas, so a panel order of 5 gives the overlay 6.
                if (!MapCameraConfig.IsExist())
                {
                    MapCameraConfig.SharedInstance().Init();
                    var canvas = MapCameraConfig.SharedInstance().gameObject.GetComponent<Canvas>();
                    canvas.sortingOrder = gameObject.GetComponent<Canvas>().sortingOrder + 1;
                }
            }
            else
            {
                // Unticking destroys the overlay every time, whether or not one exists.
                MapCameraConfig.DestroyInstance();
            }

            // Settings stores the truncated int while the panel gets the raw float: a slider at
            // 12.6 saves 12 but sets the distance to 12.6.
            Settings.SharedInstance().SetSwipeThreshold((int)SwipeSlider.value);
            battleController.battleInteractionPanel.SetVisibleOfSwipeZone(toggleSwipeZone.isOn);
            battleController.battleInteractionPanel.SetSwipeThresholdDistance(SwipeSlider.value);
        }
    }
}
