/*
 * Shows short battle speech lines for tutorials and game events. Each line slides in from the left
 * with a fade, stays 2.5 seconds, then slides out to the right. Only one line shows at a time,
 * tracked by isShowing. Tutorial lines that arrive meanwhile wait in a first-in queue, and the
 * next one starts when the exit tween completes. Game-event lines that arrive meanwhile are
 * dropped. Init must run before any line is shown, because it creates the queue.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using System.Collections;
    using System.Collections.Generic;
    using Jalsato.Service.Noraneco.Master;

    public class BattleCharaSerifWidget : Widget
    {
        /// <summary>
        /// The values are ids of tutorial mini-serif master records and are cast to int for lookup.
        /// </summary>
        enum Tutorial
        {
            HugeBoss1 = 6,
            HugeBoss2 = 7,
            SkillGauge = 8,
            SkillUsed = 9,
        }

        public UIImage frame;
        public UIText serif;
        public UIImage line;
        public UIText charaName;
        public UIImage charaThumbnail;
        public UIImage charaThumbnailFrame;

        // For animation
        public UnityEngine.CanvasGroup wrapperGroup;


        /// <summary>
        /// True from Show until the exit tween completes; while it is true, Show ignores new text.
        /// </summary>
        private bool isShowing;

        /// <summary>
        /// Tutorial entries waiting for the current line to finish, taken from the front by
        /// OnHideEnd.
        /// </summary>
        private List<TutorialMiniSerif.Element> list;

        void Awake()
        {
            wrapperGroup.alpha = 0.0f;
        }

        /// <summary>
        /// The panel starts 500 units left of rest and fully transparent, then moves to x 0 and
        /// fades in over 0.3 s.
        /// </summary>
        public void OnEntryAnimation()
        {
            wrapperGroup.alpha = 0;

            wrapperGroup.gameObject.transform.localPosition = new UnityEngine.Vector3(-500, 0, 0);

            LeanTween.alphaCanvas(wrapperGroup, 1, 0.3F).setEase(LeanTweenType.easeOutExpo);
            LeanTween.moveLocalX(wrapperGroup.gameObject, 0, 0.3F).setEase(LeanTweenType.easeOutExpo);
        }

        public void OnExitAnimation()
        {
            LeanTween.alphaCanvas(wrapperGroup, 0, 0.2F).setEase(LeanTweenType.easeInOutSine);
            // Only the move tween carries the completion callback, so OnHideEnd runs once per
            // exit.
            LeanTween.moveLocalX(wrapperGroup.gameObject, 500, 0.2F).setEase(LeanTweenType.easeInOutSine).setOnComplete(this.OnHideEnd);
        }
        
        public void Init()
        {
            this.isShowing = false;
            this.list = new List<TutorialMiniSerif.Element>();

            UnityEngine.CanvasGroup canvasGroup = this.GetComponent<UnityEngine.CanvasGroup>();
            if (canvasGroup != null)
            {
                // When the panel does not block raycasts, taps reach whatever lies beneath it.
                canvasGroup.blocksRaycasts = false;
            }
        }

        public void EndEvent()
        {
        }

        public void ShowTutorialMessage(int masterTipsId)
        {
            ShowTutorialMessage(Master.MasterTutorialMiniSerif.Find(masterTipsId));
        }

        /// <summary>
        /// A null entry is ignored, and while a line is showing the entry is queued instead of
        /// displayed.
        /// </summary>
        private void ShowTutorialMessage(TutorialMiniSerif.Element master)
        {
            if (master == null)
            {
                return;
            }

            if (this.isShowing)
            {
                this.list.Add(master);
                return;
            }

            charaThumbnail.Initialize("uiimage/battle", master.assetName);
            charaName.text = Master.MasterText.Localize(master.masterTextIdCharaName);
            this.Show(Master.MasterText.Localize(master.masterTextIdSerif));
        }

        /// <summary>
        /// The first call sets isShowing through Show, so the second entry is queued and appears
        /// after the first one exits.
        /// </summary>
        public void ShowHugeBossTutorial()
        {
            this.ShowTutorialMessage(Jalsato.Master.MasterWrapperBase<TutorialMiniSerif, TutorialMiniSerif.Element, int>.Get((int)Tutorial.HugeBoss1));
            this.ShowTutorialMessage(Jalsato.Master.MasterWrapperBase<TutorialMiniSerif, TutorialMiniSerif.Element, int>.Get((int)Tutorial.HugeBoss2));
        }

        public void ShowSkillGaugeTutorial()
        {
            this.ShowTutorialMessage(Jalsato.Master.MasterWrapperBase<TutorialMiniSerif, TutorialMiniSerif.Element, int>.Get((int)Tutorial.SkillGauge));
        }

        public void ShowSkillUsedTutorial()
        {
            this.ShowTutorialMessage(Jalsato.Master.MasterWrapperBase<TutorialMiniSerif, TutorialMiniSerif.Element, int>.Get((int)Tutorial.SkillUsed));
        }

        /// <summary>
        /// Dropped, not queued, when a line is showing. The text key is the record's text, plus a
        /// random suffix from 1 to additionalNumMax when that is positive, plus value1 for the
        /// abnormal-state event.
        /// </summary>
        public void ShowGameEvent(ref NoranecoPlugin.GameEventObject eventObject)
        {
            if (this.isShowing)
            {
                return;
            }

            var element = Jalsato.Master.MasterWrapperBase<Master.GameEvent, Master.GameEvent.Element, int>.Get((int)eventObject.gameEvent);
            if (element != null)
            {
                string text = element.text;
                if (0 < element.additionalNumMax)
                {
                    text += GetRandomKey(element.additionalNumMax);
                }

                switch (eventObject.gameEvent)
                {
                    case NoranecoPlugin.GameEvent.MiniSerifPlayerAbnormalStateRecieved: // プレイヤーが状態異常を受けた
                        text += eventObject.value1;
                        break;
                }

                ShowGameEvent(text, ref eventObject);
            }
        }

        private string GetRandomKey(int max)
        {
            // Random.value is scaled by 1000, truncated, reduced modulo max and raised by one. For
            // example, 0.4567 gives 456, and with max 3 that is 456 % 3 = 0, so the key is 1.
            return ((int)(UnityEngine.Random.value * 1000) % max + 1).ToString();
        }

        /// <summary>
        /// Skips keys that have no Japanese master text, and also shows nothing when localization
        /// returns the key itself. The localized text is a format string whose {0} and {1} take
        /// value1 and value2 as converted by GetReplaceText.
        /// </summary>
        public void ShowGameEvent(string textKey, ref NoranecoPlugin.GameEventObject eventObject)
        {
            if (!Master.MasterText.ExistsJapanese(textKey))
            {
                return;
            }

            string text = Master.MasterText.Localize(textKey);
            if (text != textKey)
            {
                this.Show(string.Format(text, GetReplaceText(ref eventObject, eventObject.value1), GetReplaceText(ref eventObject, eventObject.value2)));
            }
        }

        private void Show(string text)
        {
            if (this.isShowing)
            {
                return;
            }

            this.serif.text = text;
            this.isShowing = true;

            OnEntryAnimation();

            StartCoroutine(this.Hide());
        }

        /// <summary>
        /// Affinity events turn the value into a localized element or weapon-category name by key
        /// prefix, the hit-count event uses the number itself, and any other event gives an empty
        /// string.
        /// </summary>
        private string GetReplaceText(ref NoranecoPlugin.GameEventObject eventObject, int value)
        {
            switch (eventObject.gameEvent)
            {
                case NoranecoPlugin.GameEvent.MiniSerifElementWeakAffinity:
                case NoranecoPlugin.GameEvent.MiniSerifElementStrongAffinity:
                    return Master.MasterText.Localize("element_name_" + value);

                case NoranecoPlugin.GameEvent.MiniSerifWeaponWeakAffinity:
                case NoranecoPlugin.GameEvent.MiniSerifWeaponStrongAffinity:
                    return Master.MasterText.Localize("weapon_category_name_" + value);

                case NoranecoPlugin.GameEvent.MiniSerifHitCount:
                    return value.ToString();
            }

            return string.Empty;
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, so a paused time scale keeps the line on screen.
        /// </summary>
        private IEnumerator Hide()
        {
            yield return new UnityEngine.WaitForSeconds(2.5f);
            OnExitAnimation();
        }

        /// <summary>
        /// isShowing is cleared first so that the queued head is displayed rather than queued
        /// again; the head is removed after it is passed on.
        /// </summary>
        private void OnHideEnd()
        {
            this.isShowing = false;

            if (list.Count != 0)
            {
                ShowTutorialMessage(list[0]);
                list.RemoveAt(0);
            }
        }

        #region Dialogueが参照していた同名メソッド
        public void SetupSerif(int characterId, string serifText)
        {
        }

        public void SetupSerifSequentialWithIcon(int characterId, UnityEngine.Sprite sprite, string serifText)
        {
        }

        public void AddSerifSequential(string serifText)
        {
        }

        #region  - Dialogue behavior -
        /// <summary>
        /// パブリックサーフェス
        /// 他のコードから参照できるもの
        /// </summary>
        public void SetupDialogue(float showTime, bool tappable)
        {
        }

        public IEnumerator CoroutineDialogue()
        {
            yield return null;
        }

        public void Cancel()
        {
        }

        public bool IsPlaying()
        {
            return false;
        }

        /// <summary>
        /// プライベートサーフェス
        /// 他のコードから参照できる必要がないもの
        /// </summary>
        private void Setup(int characterId, bool shouldload=true)
        {
        }

        public bool IsTap()
        {
            return false;
        }

        #endregion
        #endregion
    }
}
