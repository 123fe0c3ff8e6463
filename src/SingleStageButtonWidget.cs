/*
 * Drives one chapter button on a stage map. InitWithChapterData stores the chapter, then sets the
 * badges and title label from the chapter's state. Every later animation call builds an Animator
 * clip name from a prefix plus a suffix taken from that stored state. Pointer handlers pair a
 * LeanTween scale with a clip change. DrawLineTo and DrawLineToward size and rotate a street
 * widget's rect so that it spans from the local origin to a given point.
 */
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.GameData.Player;
using Jalsato.Service.Noraneco.Map;


namespace Jalsato.Service.Noraneco
{
    public class SingleStageButtonWidget : Widget
    {
        public UIText stageNameValueStill;
        public UIText stageNameValueCurrent;
        public UIText stageNameValueCleared;
        public UIImage stageNewBadge;
        public UIImage stageClearBadge;
        public RectTransform statusBadge;
        public Animator animator;
        /// <summary>
        /// Set only by InitWithChapterData. While it is null, the show and hide animations do
        /// nothing, and the other clip calls get an empty suffix.
        /// </summary>
        public Jalsato.Service.Noraneco.GameData.Player.Chapter chapter;

        /// <summary>
        /// Used as the rect height, that is the thickness, of every street line drawn by this
        /// widget.
        /// </summary>
        private int lineHeight = 4;

        /// <summary>
        /// Maps the chapter state to the clip-name suffix. New gives "Current", Disable gives
        /// "Still", and every other state gives "Cleared". A null chapter gives an empty string,
        /// which the show and hide methods treat as "play nothing".
        /// </summary>
        protected string GetCurrentStateString()
        {
            if (chapter == null)
            {
                return string.Empty;
            }

            return chapter.currentState == StoryNodeState.New ? "Current" :
                chapter.currentState == StoryNodeState.Disable ? "Still" : "Cleared";
        }

        public void OnShowAnimation()
        {
            string str = GetCurrentStateString();
            // An empty suffix means no chapter is set yet, so no clip is played instead of a bare
            // "ShowStart_".
            if (str == string.Empty)
            {
                return;
            }
            // Layer 0 and normalized time 0 restart the clip from its first frame, even if it is
            // already playing.
            this.animator.Play("ShowStart_" + str, 0, 0f);
        }

        public void OnHideAnimation()
        {
            string str = GetCurrentStateString();
            if(str == string.Empty)
            {
                return;
            }
            this.animator.Play("HideStart_" + GetCurrentStateString(), 0, 0f);
        }

        public void OnHideIdle()
        {
            this.animator.Play("HideIdle");
        }

        public void OnPointerDown()
        {
            // Shrinks the button to 90% over 0.09s while it is pressed. OnPointerUp tweens it back
            // to full scale.
            LeanTween.scale(gameObject, Vector3.one * 0.9f, 0.09f).setEase(LeanTweenType.easeOutExpo);
            this.animator.Play("PointerDown_" + GetCurrentStateString(), 0, 0f);
        }

        public void OnPointerUp()
        {
            LeanTween.scale(gameObject, Vector3.one, 0.0666f).setEase(LeanTweenType.easeOutExpo);
            // Release returns to the show-idle clip. The selected look comes only from
            // OnPointerClick through OnSelected.
            this.animator.Play("ShowIdle_" + GetCurrentStateString(), 0, 0f);
        }

        public void OnPointerClick()
        {
            OnSelected();
        }

        public void OnSelected()
        {
            this.animator.Play("SelectIdle_" + GetCurrentStateString(), 0, 0f);
        }

        public void OnUnselected()
        {
            this.animator.Play("ShowIdle_" + GetCurrentStateString(), 0, 0f);
        }

        /// <summary>
        /// Each state sets the badges and the label differently. New turns on the new badge and
        /// writes the current label. Playable hides both badges. Clear shows only the clear badge.
        /// Complete turns on the clear badge and leaves the new badge as it was. Playable, Clear
        /// and Complete all write the cleared label. Any other state, such as Disable, changes
        /// nothing. Null label fields are skipped, but the badge fields are used without a check.
        /// </summary>
        public void SetStageImages(StoryNodeState index, string chapterTitle)
        {
            switch(index)
            {
                case StoryNodeState.New:
                    this.stageNewBadge.gameObject.SetActive(true);
                    if(stageNameValueCurrent != null)
                    {
                        this.stageNameValueCurrent.text = chapterTitle;
                    }
                    break;

                case StoryNodeState.Playable:
                    this.stageNewBadge.gameObject.SetActive(false);
                    this.stageClearBadge.gameObject.SetActive(false);
                    if (stageNameValueCleared != null)
                    {
                        this.stageNameValueCleared.text = chapterTitle;
                    }
                    break;

                case StoryNodeState.Clear:
                    this.stageNewBadge.gameObject.SetActive(false);
                    this.stageClearBadge.gameObject.SetActive(true);
                    if (stageNameValueCleared != null)
                    {
                        this.stageNameValueCleared.text = chapterTitle;
                    }
                    break;

                case StoryNodeState.Complete:
                    this.stageClearBadge.gameObject.SetActive(true);
                    if (stageNameValueCleared != null)
                    {
                        this.stageNameValueCleared.text = chapterTitle;
                    }
                    break;
            }
        }

        public void InitWithChapterData(Jalsato.Service.Noraneco.GameData.Player.Chapter chapterData)
        {
            Debug.LogWarning("InitWithChapterData:" + chapterData.masterStoryChapter.id + ":state:" + chapterData.currentState);
            this.chapter = chapterData;
            // The title is localized from the chapter's master entry before it goes onto the label
            // that the state selects.
            SetStageImages(chapterData.currentState, MasterText.Localize(chapterData.masterStoryChapter.chapterTitle));
        }

        // ノードから指定ポイントまで線を引きます。
        public void DrawLineTo(Vector2 location, ref SingleStageStreetWidget uiLineRenderer)
        {
            // The length is the distance from the local origin to the target. For example, (3,4)
            // gives a rect 5 wide and lineHeight tall.
            var length = Vector2.Distance(Vector2.zero, location);
            uiLineRenderer.rectTransform.sizeDelta = new Vector2(length, lineHeight);
            // The rotation turns the rect's +x axis toward the target, so its length runs toward
            // the point. For (0,5) this is a 90 degree turn about z.
            uiLineRenderer.rectTransform.localRotation = Quaternion.FromToRotation(Vector2.right, location);
        }

        // 指定位置に対して、角度が合うように線を引きます。
        public void DrawLineToward(Vector2 nextPoint, ref SingleStageStreetWidget uiLineRenderer)
        {
            // The ref parameter is only read. The passed widget's rect transform is changed in
            // place, exactly as in DrawLineTo.
            var length = Vector2.Distance(Vector2.zero, nextPoint);
            // rotate transform into position
            uiLineRenderer.rectTransform.sizeDelta = new Vector2(length, lineHeight);
            uiLineRenderer.rectTransform.localRotation = Quaternion.FromToRotation(Vector2.right, nextPoint);
        }
    }
}
