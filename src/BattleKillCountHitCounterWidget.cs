/*
 * Shows a combo hit counter as right-aligned sprite digits that each pop from an enlarged, tinted
 * state back to normal while the wrapper shrinks from 1.4x. UpdateCount drives it from the combo
 * duration and count: it shows the counter on the first count, replays the hit pop when the count
 * changes, and hides it when the duration drops to zero. Tween ids kept in numTweenDescr let a new
 * hit cancel the previous digit tweens. OnPlayAnimation and OnStopAnimation run a separate loop
 * that raises the count by one every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattleKillCountHitCounterWidget : Widget
    {
        public UIImage hitSuffix;
        public RectTransform wrapper;
        CanvasGroup canvasGroup;
        List<List<UIImage>> generateNumList;

        public List<UIImage> digitList;
        public List<Sprite> numSpriteList;
        public HorizontalLayoutGroup hLayout;
        public int num = 100;
        int wrapperId;
        bool isPlay;
        int counter;
        bool isActive;
        /// <summary>
        /// Color tween ids sit in slots 0-3 and scale tween ids in slots 4-7, so digitList can have
        /// at most four entries for CancelNumAnimation to stay in range.
        /// </summary>
        int[] numTweenDescr = new int[8];
        int toNum;


        public void Awake()
        {
            canvasGroup = this.GetComponent<CanvasGroup>();
            canvasGroup.alpha = 0;
        }

        public void PlayOnHitAnimation(string numStr)
        {
            // Walks the digits from the ones place leftward and places them from the end of
            // digitList, so numbers are right-aligned; for "25", 5 goes to the last image and 2 to
            // the one before it.
            for (int i = 0; i < numStr.Length; i++)
            {
                var n = int.Parse(numStr[numStr.Length - i - 1].ToString());
                // t is 1 for the leftmost digit and 1/Length for the ones digit; for "25" the 2
                // starts at scale 2.6 and gray 0.8, and the 5 at scale 2.1 and gray 0.7.
                var t = (numStr.Length - i) / (float)numStr.Length;

                var image = this.digitList[this.digitList.Count - i - 1];
                image.sprite = numSpriteList[n];
                image.SetNativeSize();
                // The tween slot is the digit's position from the left.
                numAnimation(image, 0f, numStr.Length - i - 1, 1.6f + 1.0f * (t), 0.6f + (0.2f) * (t));
                image.gameObject.SetActive(true);
            }

            // Cancelling the previous wrapper tween lets rapid hits restart the shrink from 1.4.
            LeanTween.cancel(this.wrapperId);
            wrapper.localScale = Vector3.one * 1.4f;
            var tweenDescr = LeanTween.scale(wrapper, Vector3.one, 0.5f).setEase(LeanTweenType.easeOutExpo);
            this.wrapperId = tweenDescr.uniqueId;
        }

        public void OnHitAnimation()
        {
            // Stops the previous digit tweens before the images are hidden and reassigned.
            this.CancelNumAnimation();
            var tenNum = num.ToString();

            foreach (UIImage digit in this.digitList)
            {
                digit.gameObject.SetActive(false);
            }
            this.PlayOnHitAnimation (tenNum);
        }

        public void CancelNumAnimation()
        {
            for (int i = 0; i < this.digitList.Count; i++)
            {
                LeanTween.cancel(this.numTweenDescr[i], false);
                LeanTween.cancel(this.numTweenDescr[i + 4], false);
            }
        }


        void numAnimation(UIImage go, float delay, int index, float scale, float color)
        {
            // Fades from a half-transparent gray at the given level to Color.gray over 0.2 s.
            var tweenDescr = LeanTween.value( go.gameObject, delegate(Color obj) {
                    go.color = obj;
                },
                new Color(color, color, color, 0.5f), Color.gray, 0.2f).setDelay(delay).setEase( LeanTweenType.easeInExpo );
            this.numTweenDescr[index] = tweenDescr.uniqueId;

            go.rectTransform.localScale = Vector3.one * scale;
            // Shrinks from the enlarged scale to 1 over 0.2 s; the completion handler pins the
            // scale at exactly 1.
            var tweenDescr2 = LeanTween.scale(go.rectTransform, Vector3.one, 0.2f).setDelay(delay).setEase( LeanTweenType.easeInOutCirc).setOnComplete(() =>
            {
                go.rectTransform.localScale = Vector3.one;
            });

            this.numTweenDescr[index + 4] = tweenDescr2.uniqueId;
        }

        /// <summary>
        /// Shows 0 first, then each frame raises counter by one and replays the hit pop with it,
        /// until OnStopAnimation clears isPlay.
        /// </summary>
        public IEnumerator p()
        {
            this.num = 0;
            this.OnShowAnimation();

            while (this.isPlay)
            {
                this.counter++;
                yield return new WaitForEndOfFrame();
                this.num = this.counter;
                this.OnHitAnimation();
            }
            yield return null;
        }

        public void OnPlayAnimation()
        {
            this.isPlay = true;
            StartCoroutine(this.p());
        }

        public void OnStopAnimation()
        {
            this.isPlay = false;
        }

        public void OnShowAnimation()
        {
            // Fades in over 0.2 s and shows the current num right away.
            LeanTween.value( gameObject, delegate(float val) {
                this.canvasGroup.alpha = val;
            }, 0, 1.0f, 0.2f ).setEase( LeanTweenType.easeOutExpo );
            this.OnHitAnimation();
        }

        public void OnHideAnimation()
        {
            LeanTween.value( gameObject, delegate(float val) {
                this.canvasGroup.alpha = val;
            }, 1.0f, 0, 0.2f ).setEase( LeanTweenType.easeInOutExpo );
        }

        public void Initialize()
        {
            this.num = 0;

            // 数字画像の取得
            string atlasPath = UIUtility.GetUIImageAtlasAssetBundlePath("battle");

            this.numSpriteList = new List<Sprite>();
            for (int i = 0; i < 10; i++)
            {
                AssetLoader.GetSpriteOfAtlas(atlasPath, "battle", "hitNum" + i.ToString(), sp =>
                    {
                        this.numSpriteList.Add(sp);
                    });
            }

            CanvasGroup cg = GetComponent<CanvasGroup>();
            if (cg != null)
            {
                cg.blocksRaycasts = false;
            }
        }

        /// <summary>
        /// With a nonzero duration and counts 3, 3, 5, the first call shows 3, the second does
        /// nothing, and the third pops to 5. A zero duration hides the counter and resets num only
        /// while it is active; a count of zero or less changes nothing.
        /// </summary>
        public void UpdateCount(int comboDuration, int comboCount)
        {
            if (comboDuration == 0 && this.isActive)
            {
                num = 0;
                this.isActive = false;
                this.OnHideAnimation();
            }
            else if (comboDuration != 0 && comboCount > 0)
            {
                this.isActive = true;
                if (num == 0)
                {
                    num = comboCount;
                    OnShowAnimation();
                }
                else if (num != comboCount)
                {
                    num = comboCount;
                    OnHitAnimation();
                }
            }
        }
    }
}
