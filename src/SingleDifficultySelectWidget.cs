/*
 * Displays a Normal/Hard difficulty selector and cycles between the two, showing the chosen
 * indicator image, label text and label colour. Awake hides the widget and builds the indicator
 * list, and Start applies the current difficulty instantly before fading in. OnRightClick and
 * OnLeftClick step through the Difficulty values with wraparound and animate the change.
 * ChangeDifficulty sets the value from a story part's difficulty, swaps the arrow images and
 * applies it without animation. The indicator, label and colour lists are all indexed by the
 * enum's integer value, so their order must match Difficulty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using System;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
    public class SingleDifficultySelectWidget : Jalsato.Service.Common.Widget
    {
        public UIImage selectBase;
        public UIImage normalOff;
        public UIImage normalOn;
        public UIImage hardOff;
        public UIImage hardOn;
        public RectTransform indicator;
        public UIText difficultyLabel;
        public UIImage right;
        public UIImage left;
        public RectTransform arrows;
        public UIButton button;
        private CanvasGroup canvasGroup;
        private List<UIImage> indicatorList;

        public enum Difficulty
        {
            Normal,
            Hard
        }

        /// <summary>
        /// Indexed by (int)Difficulty: 0 gives NORMAL, 1 gives HARD.
        /// </summary>
        private List<string> labelList = new List<string>{"NORMAL","HARD"};
        /// <summary>
        /// In the same order as labelList: Normal takes the first colour, Hard the second.
        /// </summary>
        private List<Color32> labelColorList = new List<Color32>{new Color32(255,195,076,255),new Color32(204,112,020,255)};
        private Difficulty currentDifficulty = Difficulty.Normal;

        public void Awake()
        {
            canvasGroup = this.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0f;

            // Order must follow the Difficulty enum: index 0 is normalOn and 1 is hardOn.
            indicatorList = new List<UIImage> { normalOn, hardOn};
        }

        public void Start()
        {
            // Runs before the fade so the widget already shows the right indicator and label when
            // it becomes visible.
            setDifficulty();
            OnEntryAnimation();
        }
        public void OnEntryAnimation()
        {
            canvasGroup.alpha = 0f;
            LeanTween.value(this.gameObject, (float val) =>
            {
                canvasGroup.alpha = val;
            }, 0f, 1f, 1f).setEase(LeanTweenType.easeInSine);
        }

        public void OnExitAnimation()
        {
            LeanTween.value(this.gameObject, (float val) =>
            {
                canvasGroup.alpha = val;
            }, 1f, 0f, 0.133333f).setEase(LeanTweenType.easeOutSine);
        }
        /// <summary>
        /// Steps forward with wraparound: from Hard (1), current becomes 2, which is past the last
        /// index 1, so it wraps to Normal (0).
        /// </summary>
        public void OnRightClick()
        {
            int current = (int)currentDifficulty + 1;
            if(Enum.GetNames(typeof(Difficulty)).Length-1 < current) current = 0;
            currentDifficulty = (Difficulty)Enum.ToObject(typeof(Difficulty),current);
            changeDifficulty();
        }

        /// <summary>
        /// Steps back with wraparound: from Normal (0), current becomes -1 and wraps to the last
        /// value, Hard (1).
        /// </summary>
        public void OnLeftClick()
        {
            int current = (int)currentDifficulty - 1;
            if(0 > current) current = Enum.GetNames(typeof(Difficulty)).Length-1;
            currentDifficulty = (Difficulty)Enum.ToObject(typeof(Difficulty),current);
            changeDifficulty();
        }

        /// <summary>
        /// Applies the current difficulty instantly: the matching indicator turns opaque white, the
        /// others fully transparent, and the label takes that difficulty's text and colour.
        /// </summary>
        void setDifficulty()
        {
            for(int i=0;i<indicatorList.Count;i++)
            {
                UIImage current = indicatorList[i].GetComponent<UIImage>();
                if(i == (int)currentDifficulty)
                {
                    current.color = Color.white;
                    difficultyLabel.text = labelList[(int)currentDifficulty];
                    difficultyLabel.color = labelColorList[(int)currentDifficulty];
                }
                else
                {
                    current.color = new Color(1f,1f,1f,0f);
                }
            }
        }
        /// <summary>
        /// Same selection as setDifficulty, but the indicators fade over 0.2 seconds through
        /// LeanTween on their RectTransforms; the label still changes at once.
        /// </summary>
        void changeDifficulty()
        {
            for(int i=0;i<indicatorList.Count;i++)
            {
                UIImage current = indicatorList[i].GetComponent<UIImage>();
                if(i == (int)currentDifficulty)
                {
                    LeanTween.color(current.GetComponent<RectTransform>(), Color.white, 0.2f).setEase(LeanTweenType.easeOutSine);
                    difficultyLabel.text = labelList[(int)currentDifficulty];
                    difficultyLabel.color = labelColorList[(int)currentDifficulty];
                }
                else
                {
                    LeanTween.color(current.GetComponent<RectTransform>(), new Color(1f,1f,1f,0f), 0.2f).setEase(LeanTweenType.easeInSine);

                }
            }
        }
        /// <summary>
        /// Applies the state without animation, unlike the click handlers, and swaps the arrow
        /// images: at Normal the left arrow uses its Off image, at Hard the right one.
        /// </summary>
        public void ChangeDifficulty(StoryPart.QuestModeDifficulty difficulty)
        {
            switch (difficulty)
            {
                case StoryPart.QuestModeDifficulty.Normal:
                    currentDifficulty = Difficulty.Normal;
                    left.imageName = "leftArrowOff";
                    right.imageName = "rightArrowOn";
                    break;
                case StoryPart.QuestModeDifficulty.Hard:
                    currentDifficulty = Difficulty.Hard;
                    left.imageName = "leftArrowOn";
                    right.imageName = "rightArrowOff";
                    break;
                default:
                    // After this log the arrows are still re-initialised and setDifficulty
                    // reapplies the previous difficulty.
                    Debug.LogError("unsupported difficulty level:" + difficulty);
                    break;
            }
            left.Initialize(null);
            right.Initialize(null);
            setDifficulty();
        }

    }
}
