/*
 * Shows one character speech line in battle as a coroutine: it fades in, types the text one
 * character at a time, waits for a tap or a timeout, then fades out. Init must run first to read
 * the fade and per-character intervals and fetch the CanvasGroup. Setup sets the tap mode and
 * display time before CoroutineDialogue starts. The text shown is whatever is already in the serif
 * field when the coroutine begins, and Cancel makes the running coroutine stop at its next check.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    using System;
    using System.Collections;
    using Master;
    using UnityEngine;
    using UnityEngine.UI;
    using Jalsato.Service.Common;

    public class BattleCharaSerifLWidget : Jalsato.Service.Common.Widget
    {
        public UIImage frame;
        public UIImage nextTriangle;
        public UIText serif;
        public UIText charaName;
        public UIImage charaThumbnail;
        public CanvasGroup canvasGroup;

        /// <summary>
        /// Reset at the start of each phase and compared with real time, so the fades and the
        /// display wait ignore the time scale.
        /// </summary>
        private float beginTime;
        private float fadeTime;
        /// <summary>
        /// Seconds each typed character waits, counted down with scaled deltaTime, unlike the
        /// fades, which use real time.
        /// </summary>
        private float textTime;
        /// <summary>
        /// Seconds the finished text stays up; zero or below means no time limit, as IsShowTime
        /// shows.
        /// </summary>
        private float showTime;

        private bool tappable;
        /// <summary>
        /// CoroutineDialogue clears this when it starts, so a Cancel made before the coroutine runs
        /// has no effect on it.
        /// </summary>
        private bool shouldCancel;

        public void Init()
        {
            fadeTime = MasterParameter.GetValue<float>("battle_serif_fade_interval");
            showTime = 0;
            textTime = MasterParameter.GetValue<float>("battle_serif_text_interval");
            this.canvasGroup = this.GetComponent<CanvasGroup>();
            this.canvasGroup.alpha = 0.0f;
            // With raycast targets off, taps pass through the panel's graphics.
            frame.GetComponent<Graphic>().raycastTarget = false;
            nextTriangle.GetComponent<Graphic>().raycastTarget = false;
            charaThumbnail.GetComponent<Graphic>().raycastTarget = false;
            serif.GetComponent<Graphic>().raycastTarget = false;
            charaName.GetComponent<Graphic>().raycastTarget = false;
        }

        public void Setup(float showTime, bool tappable)
        {
            // Stores both arguments as given.
            this.tappable = tappable;
            this.showTime = showTime;
            // CoroutineDialogue overwrites this value before using it.
            beginTime = Time.realtimeSinceStartup;
            nextTriangle.gameObject.SetActive(false);
        }

        public IEnumerator CoroutineDialogue()
        {
            shouldCancel = false;
            // 一定時間経ったら勝手に退場するモードは、退場するまでの時間を決める
            if (tappable == false && showTime <= 0)
            {
                // IsShowTime treats zero as unlimited and IsTap always returns false here. Without
                // this default, a non-tappable panel would never close.
                showTime = MasterParameter.GetValue<float>("battle_serif_show_time");
            }

            // 禁則処理を考慮して改行
            string text = UIUtility.KinsokuWrap(serif.text, UIConstants.IN_BATTLE_SERIF_WORD_COUNT);

            // プレーヤー名を付与
            string playerName = string.Empty;
            if (GameDataManager.Instance != null)
            {
                playerName = GameDataManager.Instance.player.name;
            }
            // Every <name> placeholder becomes the player's name, or is removed when no
            // GameDataManager instance exists.
            text = text.Replace("<name>", playerName);


            // テキストを文字ごとに表示させるためにクリア
            serif.text = string.Empty;
            beginTime = Time.realtimeSinceStartup;

            while (beginTime + fadeTime > Time.realtimeSinceStartup)
            {
                if (shouldCancel)
                {
                    yield break;
                }

                // Alpha rises linearly over fadeTime; for example, with fadeTime 0.5, alpha is 0.5
                // after 0.25 s. A fadeTime of zero skips the loop.
                this.canvasGroup.alpha = (Time.realtimeSinceStartup - beginTime) / fadeTime;
                yield return null;
            }

            this.canvasGroup.alpha = 1.0f;

            beginTime = Time.realtimeSinceStartup;
            {
                bool skip = false;
                // A tap during a character's wait sets skip and leaves both loops, and the full
                // text is then written at once.
                foreach (char c in text)
                {
                    // 文字を1つずつ表示
                    serif.text += c;
                    // With a positive textTime, each character lasts at least one frame; with zero
                    // or less, the whole text appears in a single frame.
                    float t = textTime;
                    while (t > 0)
                    {
                        if (shouldCancel)
                        {
                            yield break;
                        }

                        if (IsTap())
                        {
                            skip = true;
                            break;
                        }

                        t -= Time.deltaTime;
                        yield return null;
                    }

                    if (skip)
                    {
                        break;
                    }
                }
            }

            // スキップ時に欠けないように確実に最後まで表示
            serif.text = text;
            // Waiting one frame means the tap that skipped typing is not also read as the closing
            // tap, because GetMouseButtonDown is only true in the frame of the press.
            yield return null;

            nextTriangle.gameObject.SetActive(tappable);
            beginTime = Time.realtimeSinceStartup;

            // OKになるまで待つ
            while (IsTap() == false && IsShowTime(beginTime, showTime))
            {
                if (shouldCancel)
                {
                    yield break;
                }
                yield return null;
            }

            // 登場時と同じことをやり逆再生
            beginTime = Time.realtimeSinceStartup;
            while (beginTime + fadeTime > Time.realtimeSinceStartup)
            {
                if (shouldCancel)
                {
                    yield break;
                }

                // Alpha falls from 1 to 0 over fadeTime, mirroring the fade-in.
                this.canvasGroup.alpha = 1.0f - (Time.realtimeSinceStartup - beginTime) / fadeTime;
                yield return null;
            }

            this.canvasGroup.alpha = 0.0f;
        }

        /// <summary>
        /// Hides at once; the coroutine exits at its next check, leaving the serif text as it was.
        /// </summary>
        public void Cancel()
        {
            this.Hide();
            this.shouldCancel = true;
        }

        public void Hide()
        {
            if (this.canvasGroup != null)
            {
                this.canvasGroup.alpha = 0.0f;
            }
        }

        /// <summary>
        /// Reads the primary mouse button press for this frame, and a non-tappable panel never sees
        /// a tap.
        /// </summary>
        bool IsTap()
        {
            return tappable ? Input.GetMouseButtonDown(0) : false;
        }

        /// <summary>
        /// True while the display time has not run out; a showTime of zero or less never runs out.
        /// </summary>
        bool IsShowTime(float beginTime, float showTime)
        {
            if (showTime <= 0)
            {
                return true;
            }

            return (beginTime + showTime) > Time.realtimeSinceStartup;
        }
    }
}
