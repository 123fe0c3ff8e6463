/*
 * Drives a loading screen whose gauge and percent label creep toward a target percent that callers
 * raise with Set or AddValue. Callers only move the target, and Update advances the shown percent
 * by a fixed step each time a real-time interval elapses, never past the target, so the gauge
 * animates even when the target jumps. Once a caller asks for 100 or more, the step and interval
 * switch to a fast pace so the gauge catches up almost at once, and IsFinish reports when the
 * shown value reaches 100. Init resets the counters and title for reuse, SetProgress appends a
 * count to the title, and the layout methods move the widget, label and spinner between screen
 * positions.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// 共通読み込み画面.
    /// </summary>
    public class CommonLoadingController : NoranecoViewController
    {
        /// <summary>更新間隔[秒].</summary>
        private const float UPDATE_INTERVAL = 0.5f;

        /// <summary>終盤更新間隔[秒].</summary>
        private const float UPDATE_INTERVAL_FINAL = 0.0002f;

        /// <summary>追加％最大値.</summary>
        private const int EXTRA_ADD_FINAL = 37;

        /// <summary>共通読み込み画面Wi.</summary>
        public CommonLoadingWidget commonLoading;

        /// <summary>ロードの背景.</summary>
        public UIImage loadingBg;

        /// <summary>Loading Spinner Wi.</summary>
        public LoadingSpinnerWidget spinner;

        /// <summary> "読み込み中" Transform.</summary>
        public RectTransform progressTextRt;

        /// <summary>		 目標％.</summary>
        private int targetPercent;

        /// <summary> 現在の％.</summary>
        private int currentPercent;

        /// <summary>	 更新開始時間.</summary>
        private float beginTime;

        /// <summary>	 更新間隔.</summary>
        private float interval;

        /// <summary>	 追加％.</summary>
        private int addPercent;

        /// <summary>	 読み込み中 文言.</summary>
        private string nowLoadingText;

        /// <summary>	 ダウンロード中 文言.</summary>
        private string downloadingText;

        /// <summary>	 タイトル 文言.</summary>
        private string currentTitleText;

        /// <summary>	 現在の進捗.</summary>
        private int currentProgress;

        /// <summary>	 最大進捗.</summary>
        private int maxProgress;

        /// <summary>
        /// Awake this instance.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Canvas canvas = GetComponent<Canvas>();
            // Sort order 14100 draws this canvas above canvases with lower orders; the debug
            // launcher in DebugLauncherController uses 19000, so it stays above this screen.
            canvas.sortingOrder = 14100;
            
            // Replaces any inspector-assigned widget with the first one found on this object or
            // its children; every later method dereferences it.
            commonLoading = GetComponentInChildren<CommonLoadingWidget>();

            // A 0-100 range matches the integer percents, so currentPercent can be written
            // straight into gauge.value; interactable is off so the player cannot drag the gauge.
            commonLoading.gauge.minValue = 0f;
            commonLoading.gauge.maxValue = 100f;
            commonLoading.gauge.value = 0f;
            commonLoading.gauge.interactable = false;

            commonLoading.percent.text = "0%";

            // Both strings are cached because Init later picks between them and SetProgress
            // rebuilds the title from currentTitleText.
            nowLoadingText = Master.MasterText.Localize("loading_text_001");
            downloadingText = Master.MasterText.Localize("loading_text_002");
            commonLoading.title.text = nowLoadingText;
            currentTitleText = nowLoadingText;

            targetPercent = 0;
            currentPercent = 0;
            // Default pace is +1% per 0.5 s, so climbing from 0 to a target of 40 takes about 20
            // s.
            interval = UPDATE_INTERVAL;
            addPercent = 1;

            if (loadingBg != null)
            {
                loadingBg.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Sets the layout title画面でのレイアウト変更.
        /// </summary>
        public void SetLayoutForNormalTitle()
        {
            // Pins the widget's bottom-right corner to the middle of the parent's right edge, then
            // shifts it 500 units down from there.
            RectTransform rt = commonLoading.GetComponent<RectTransform>();
            rt.pivot = new Vector2(1f, 0f);
            rt.anchorMin = new Vector2(1f, 0.5f);
            rt.anchorMax = new Vector2(1f, 0.5f);
            rt.anchoredPosition = new Vector2(0f, -500f);
        }

        /// <summary>
        /// Sets the layout.
        /// </summary>
        /// <param name="isLeft">If set to <c>true</c> is left.</param>
        public void SetLayout(bool isLeft)
        {
            RectTransform rt = commonLoading.GetComponent<RectTransform>();
            RectTransform spinnerRt = spinner.GetComponent<RectTransform>();

            // The left layout puts the widget in the bottom-left corner, the label at the
            // bottom-right inset by (-24, 30) and the spinner centred 80 units in from the
            // bottom-left; the else branch mirrors all three across the vertical axis.
            if (isLeft)
            {
                rt.pivot = Vector2.zero;
                rt.anchorMin = Vector2.zero;
                rt.anchorMax = Vector2.zero;
                rt.anchoredPosition = Vector2.zero;

                progressTextRt.pivot = new Vector2(1f, 0f);
                progressTextRt.anchorMin = new Vector2(1f, 0f);
                progressTextRt.anchorMax = new Vector2(1f, 0f);
                progressTextRt.anchoredPosition = new Vector2(-24f, 30f);

                spinnerRt.pivot = new Vector2(.5f, .5f);
                spinnerRt.anchorMin = Vector2.zero;
                spinnerRt.anchorMax = Vector2.zero;
                spinnerRt.anchoredPosition = new Vector2(80f, 80f);
            }
            else
            {
                rt.pivot = new Vector2(1f, 0f);
                rt.anchorMin = new Vector2(1f, 0f);
                rt.anchorMax = new Vector2(1f, 0f);
                rt.anchoredPosition = Vector2.zero;

                progressTextRt.pivot = Vector2.zero;
                progressTextRt.anchorMin = Vector2.zero;
                progressTextRt.anchorMax = Vector2.zero;
                progressTextRt.anchoredPosition = new Vector2(24f, 30f);

                spinnerRt.pivot = new Vector2(.5f, .5f);
                spinnerRt.anchorMin = new Vector2(1f, 0f);
                spinnerRt.anchorMax = new Vector2(1f, 0f);
                spinnerRt.anchoredPosition = new Vector2(-80f, 80f);
            }
        }

        /// <summary>
        /// Adds the value.
        /// </summary>
        /// <param name="add">Add.</param>
        public void AddValue(int add)
        {
            // Adds to the target, not to the shown value; for example, target 90 with add 15 calls
            // Set(105), which turns on fast mode and clamps the target to 100.
            int percent = targetPercent;
            percent += add;
            Set(percent);
        }

        /// <summary>
        /// Set the specified percent.
        /// </summary>
        /// <param name="percent">Percent.</param>
        public void Set(int percent)
        {
            // Checked before clamping, so any request of 100 or more switches to fast mode: a 37%
            // step every 0.0002 s, which in practice means one step per frame. From a shown 40,
            // the next updates give 77, then 100.
            if (percent >= 100)
            {
                interval = UPDATE_INTERVAL_FINAL;
                addPercent = EXTRA_ADD_FINAL;
            }

            percent = percent < 0 ? 0 : percent;
            percent = percent > 100 ? 100 : percent;

            // The target never goes down: with target 60, Set(30) leaves it at 60, and Set(-5)
            // clamps to 0 and is then ignored the same way.
            percent = percent > targetPercent ? percent : targetPercent;

            SetTargetPercent(percent);
        }

        /// <summary>Sets the target percent 目標%をセット.
        /// </summary>
        /// <param name="percent">Percent.</param>
        private void SetTargetPercent(int percent)
        {
            targetPercent = percent;
        }

        /// <summary>Determines whether this instance is finish 100%に到達しているか.
        /// </summary>
        /// <returns><c>true</c> if this instance is finish; otherwise, <c>false</c>.</returns>
        public bool IsFinish()
        {
            // Tests the shown value, not the target, so it turns true only after Update has
            // animated the gauge up to 100.
            return currentPercent >= 100;
        }

        /// <summary>
        /// Sets the current percent.
        /// </summary>
        /// <param name="percent">Percent.</param>
        private void SetCurrentPercent(int percent)
        {
            // Caps the shown value at the target so the fixed step never overshoots; a shown 77
            // plus 37 gives 114, and with target 100 the gauge shows 100.
            currentPercent = percent < targetPercent ? percent : targetPercent;
            commonLoading.gauge.value = currentPercent;
            commonLoading.percent.text = string.Format("{0}%", currentPercent);
        }

        /// <summary>
        /// Changes the title text.
        /// </summary>
        /// <param name="text">Text.</param>
        public void ChangeTitleText(string text)
        {
            commonLoading.title.text = text;
        }

        /// <summary>
        /// Sets the font colors.
        /// </summary>
        /// <param name="titleColor">Title color.</param>
        /// <param name="percentColor">Percent color.</param>
        public void SetFontColor(Color titleColor, Color percentColor)
        {
            commonLoading.title.color = titleColor;
            commonLoading.percent.color = percentColor;
        }

        /// <summary>
        /// Init this instance.
        /// </summary>
        public void Init(bool setDefaultText = true)
        {
            commonLoading.gauge.minValue = 0f;
            commonLoading.gauge.maxValue = 100f;
            commonLoading.gauge.value = 0f;
            commonLoading.percent.text = "0%";
            targetPercent = 0;
            currentPercent = 0;
            addPercent = 1;
            // Passing false selects the downloading text; either way, the chosen title becomes the
            // base that SetProgress appends its count to.
            if (setDefaultText)
            {
                commonLoading.title.text = nowLoadingText;
            }
            else
            {
                commonLoading.title.text = downloadingText;
            }

            currentTitleText = commonLoading.title.text;

            maxProgress = 0;
            currentProgress = 0;

            if (spinner != null)
            {
                // The spinner is optional and gets its entry animation only when assigned.
                spinner.OnEntryAnimation();
            }
        }

        /// <summary>
        /// Sets the progress.
        /// </summary>
        /// <param name="current">Current.</param>
        /// <param name="max">Max.</param>
        public void SetProgress(int current, int max)
        {
            maxProgress = max;
            currentProgress = current;
            // Builds from the stored base title, so repeated calls replace the count instead of
            // stacking it: SetProgress(3, 10) gives the title followed by " 3/10". ChangeTitleText
            // does not update that base, so a later SetProgress restores it.
            commonLoading.title.text = currentTitleText + " " + currentProgress + "/" + maxProgress;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
            // realtimeSinceStartup makes the pace ignore Time.timeScale. Because beginTime starts
            // at 0, the first step comes on the first frame after the interval has passed since
            // startup. Only one step is taken per frame, however much time has passed.
            float time = Time.realtimeSinceStartup;
            if (beginTime + interval < time)
            {
                UpdateGauge();
                beginTime = time;
            }
        }

        /// <summary>
        /// Updates the gauge.
        /// </summary>
        private void UpdateGauge()
        {
            SetCurrentPercent(currentPercent + addPercent);
        }

        /// <summary>
        /// Hide this instance.
        /// </summary>
        public override void Hide()
        {
            // Only deactivates the GameObject; the gauge state stays as it is until the next Init.
            this.gameObject.SetActive(false);
        }
    }
}
