/*
 * Shows back and next arrows that either jump between story parts or scroll an expedition map in
 * steps of 1920 units. The widget is made fully transparent in Awake and fades in over one second
 * from Start. In story mode an arrow appears only when the neighbouring part exists and is
 * playable, and tapping it passes that part's id to the caller. In expedition mode
 * currentScrollIndex tracks the page, ControlScrollArrows shows an arrow only where another page
 * lies, and each tap tweens the map offset through the caller's callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    public class SingleArrowWidget : Jalsato.Service.Common.Widget
    {
        public UIButton backDeck;
        public UIButton nextDeck;
        public UIImage nextArrow;
        public UIImage backArrow;

        private CanvasGroup canvasGroup;
        /// <summary>
        /// Highest page index: next is shown below it and back above 0, so pages run from 0 to 4.
        /// </summary>
        private int MAX_SCROLL_INDEX = 4;
        /// <summary>
        /// Set by InitializeForExpeditionMode; changing it directly does not refresh the arrows.
        /// </summary>
        public int currentScrollIndex = 0;
        /// <summary>
        /// Receives map offsets whose x is -1920 times a page index.
        /// </summary>
        private Action<Vector2> scrollAction;

        /// <summary>
        /// Needs a CanvasGroup on the same object; alpha 0 keeps the arrows invisible until the
        /// fade started from Start runs.
        /// </summary>
        public void Awake()
        {
            canvasGroup = this.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;
        }

        public void Start()
        {
            OnEntryAnimation();
        }
        public void OnEntryAnimation()
        {
            LeanTween.value(this.gameObject, (float val) =>
            {
                canvasGroup.alpha = val;
            }, 0f, 1f, 1f).setEase(LeanTweenType.easeInSine);
        }

        /// <summary>
        /// Fades out in about 0.13 seconds without deactivating the object or its buttons.
        /// </summary>
        public void OnExitAnimation()
        {
            LeanTween.value(this.gameObject, (float val) =>
            {
                canvasGroup.alpha = val;
            }, 1f, 0f, 0.133333f).setEase(LeanTweenType.easeOutSine);
        }

        /// <summary>
        /// Both arrows are hidden first and re-shown only for a playable neighbour, so a widget
        /// reused between parts shows no arrow from the earlier part.
        /// </summary>
        public void InitializeForStoryMode(GameData.Player.Part partData, Action<int> loadPartAction)
        {
            backDeck.gameObject.SetActive(false);
            nextDeck.gameObject.SetActive(false);

            // The previous part is looked up through the master data's from field, and the next
            // part by this part's id.
            GameData.Player.Part previousPart = StoryUtility.Instance.GetPartDataById(partData.masterStoryPart.from);
            GameData.Player.Part nextPart = StoryUtility.Instance.GetNextPart(partData.id);

            if (previousPart != null && previousPart.IsPlayable() == true)
            {
                backDeck.gameObject.SetActive(true);
                backDeck.onUpAction = () =>
                {
                    loadPartAction(previousPart.id);
                };
            }

            if (nextPart != null && nextPart.IsPlayable() == true)
            {
                nextDeck.gameObject.SetActive(true);
                nextDeck.onUpAction = () =>
                {
                    loadPartAction(nextPart.id);
                };
            }
        }

        /// <summary>
        /// Stores the callback and index before ControlScrollArrows and the handlers use them.
        /// </summary>
        public void InitializeForExpeditionMode(int currentIndex, Action<Vector2> updateMapLocationAction)
        {
            scrollAction = updateMapLocationAction;
            this.currentScrollIndex = currentIndex;

            ControlScrollArrows();

            nextDeck.onUpAction = () =>
            {
                ScrollExpeditionMap(1);
            };

            backDeck.onUpAction = () =>
            {
                ScrollExpeditionMap(-1);
            };
            // Sets the starting position at once; x is -1920 times the index, so index 2 gives
            // -3840.
            scrollAction(new Vector2(-1920 * (currentIndex), 0.3f));
        }

        /// <summary>
        /// Next shows while currentScrollIndex is below MAX_SCROLL_INDEX and back while it is above
        /// 0, so at index 0 only next shows and at 4 only back.
        /// </summary>
        void ControlScrollArrows()
        {
            backDeck.gameObject.SetActive(false);
            nextDeck.gameObject.SetActive(false);

            if (currentScrollIndex < MAX_SCROLL_INDEX)
            {
                nextDeck.gameObject.SetActive(true);
            }
            else
            {
                nextDeck.gameObject.SetActive(false);
            }
            if (currentScrollIndex > 0)
            {
                backDeck.gameObject.SetActive(true);
            }
            else
            {
                backDeck.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The arrows are updated before the tween so they match the new page at once. Going from
        /// page 1 with +1 tweens x from -1920 to -3840 over 0.3 seconds.
        /// </summary>
        void ScrollExpeditionMap(int scrollAmount)
        {
            int lastScrollIndex = currentScrollIndex;
            currentScrollIndex += scrollAmount;

            ControlScrollArrows();

            // Null until InitializeForExpeditionMode has run; then only the index and arrows
            // change.
            if (scrollAction != null)
            {
                LeanTween.value(this.gameObject, scrollAction,
                       new Vector2(-1920 * (lastScrollIndex), 0f),
                       new Vector2(-1920 * (currentScrollIndex), 0f),
                       0.3f);
            }
        }

        /// <summary>
        /// Toggles the enabled flags of the button component and the arrow image, whereas
        /// ControlScrollArrows activates or deactivates the whole button object.
        /// </summary>
        public void ShowNextArrow(bool flag)
        {
            nextDeck.enabled = flag;
            nextArrow.enabled = flag;
        }

        public void ShowBackArrow(bool flag)
        {
            backDeck.enabled = flag;
            backArrow.enabled = flag;
        }
    }
}
