/*
 * Shows a number as sprite digits on three stacked image layers (shadow, main and effect) and
 * plays a short pop-in and fade-out for it. Awake caches and hides the wrapper and effect canvas
 * groups, Initialize requests the ten digit sprites, and OnShowAnimation writes num's decimal
 * digits into the layers and starts the tweens. OnShowAnimation looks up numSpriteList by digit
 * value, so it needs all ten sprites loaded, with entry n holding digit n. OnDestroy releases the
 * asset references held by the three image lists.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class BattleKillCountAnnouncementWidget : Widget
    {
        public RectTransform wrapper;
        public List<UIImage> numList;
        public RectTransform effect;
        CanvasGroup wrapperGroup;
        CanvasGroup effectGroup;
        List<GameObject> generateNumList;

        public List<UIImage> digitList;
        public List<UIImage> shadowDigitList;
        public List<UIImage> effDigitList;
        List<UIImage> currentNumList = null;
        public List<Sprite> numSpriteList;
        public HorizontalLayoutGroup hLayout, hLayout2;
        public int num = 100;
        /// <summary>
        /// Width added per digit to both layout rects: for 100 the width is 300 + 260 * 3 = 1080.
        /// </summary>
        public int letterSpacing = 260;

        public List<int> layoutInfo = new List<int>() {0, 0, -25, -57};

        public void Awake()
        {
            // Replaces any assigned list with every UIImage found under the effect transform, in
            // hierarchy order, so effect digit i is the i-th image found there.
            effDigitList = new List<UIImage>(this.effect.GetComponentsInChildren<UIImage>());
            wrapperGroup = wrapper.GetComponent<CanvasGroup>();
            wrapperGroup.alpha = 0;

            effectGroup = this.effect.GetComponent<CanvasGroup>();
            effectGroup.alpha = 0;
        }

        public void OnShowAnimation()
        {
            var tenNum = num.ToString();

            // Negative spacing makes the digit images overlap, while the rect width still grows
            // with the digit count.
            this.hLayout.spacing = -440f;
            (this.hLayout.transform as RectTransform).sizeDelta = new Vector2(300 + this.letterSpacing * tenNum.Length, 349);
            this.hLayout2.spacing = -440f;
            (this.hLayout2.transform as RectTransform).sizeDelta = new Vector2(300 + this.letterSpacing * tenNum.Length, 349);

            // All digits are hidden and only the first tenNum.Length are re-enabled, so when 100
            // is followed by 99 the stale third digit does not stay visible.
            foreach (UIImage digit in this.digitList)
            {
                digit.gameObject.SetActive(false);
            }
            foreach (UIImage digit in this.shadowDigitList)
            {
                digit.gameObject.SetActive(false);
            }
            foreach (UIImage digit in this.effDigitList)
            {
                digit.gameObject.SetActive(false);
            }

            // Fills digits left to right; each list needs at least as many entries as num has
            // digits, and num must be non-negative, since a '-' would make int.Parse throw.
            for (int i = 0; i < tenNum.Length; i++)
            {
                char s = tenNum[i];
                var n = int.Parse(s.ToString());

                // Shadow and effect digits take the sprite's native size; the main digit keeps its
                // own rect size.
                this.shadowDigitList[i].sprite = numSpriteList[n];
                this.shadowDigitList[i].SetNativeSize();
                this.shadowDigitList[i].gameObject.SetActive(true);

                this.digitList[i].sprite = numSpriteList[n];
                this.digitList[i].gameObject.SetActive(true);

                this.effDigitList[i].sprite = numSpriteList[n];
                this.effDigitList[i].SetNativeSize();
                this.effDigitList[i].gameObject.SetActive(true);
            }

            // Fades to 0.8 over 0.3 s, then back to 0 over 0.3 s, so the announcement clears
            // itself about 0.6 s after each call.
            LeanTween.alphaCanvas(wrapperGroup, 0.8f, 0.3f).setEase( LeanTweenType.easeOutExpo ).setOnComplete(() => {
                LeanTween.alphaCanvas(wrapperGroup, 0.0f, 0.3f).setEase( LeanTweenType.easeInSine );
            });
            wrapper.gameObject.transform.localScale = Vector3.one * 0.1f;
            LeanTween.scale(wrapper.gameObject, Vector3.one, 0.3f).setEase( LeanTweenType.easeInOutExpo );


            LeanTween.alphaCanvas(effectGroup, 0.6f, 0.3f).setEase( LeanTweenType.easeInOutExpo ).setOnComplete(() => {
                LeanTween.alphaCanvas(effectGroup, 0.0f, 0.3f).setEase( LeanTweenType.easeInSine );
            });
            // Scale is reset to 1 before growing to 1.3 over 0.6 s, so every call starts from the
            // same size and the growth spans both effect fades.
            effect.gameObject.transform.localScale = Vector3.one;
            LeanTween.scale(effect.gameObject, Vector3.one * 1.3f, 0.6f).setEase( LeanTweenType.easeInExpo );
        }

        public void Initialize()
        {
            this.num = 0;

            // 数字画像の取得
            this.numSpriteList = new List<Sprite>();
            string atlasPath = UIUtility.GetUIImageAtlasAssetBundlePath("battle");
            // Each callback appends, so list position follows the order in which the callbacks
            // run.
            for (int i = 0; i < 10; i++)
            {
                AssetLoader.GetSpriteOfAtlas(atlasPath, "battle", "hitNum" + i, sp =>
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

        public void OnDestroy()
        {
            // Non-null images release their asset references before each list is dropped.
            numSpriteList = null;
            if (digitList != null)
            {
                foreach (var image in digitList)
                {
                    if (image != null)
                    {
                        image.UnrefAsset();
                    }
                }
                digitList = null;
            }

            if (shadowDigitList != null)
            {
                foreach (var image in shadowDigitList)
                {
                    if (image != null)
                    {
                        image.UnrefAsset();
                    }
                }
                shadowDigitList = null;
            }

            if (effDigitList != null)
            {
                foreach (var image in effDigitList)
                {
                    if (image != null)
                    {
                        image.UnrefAsset();
                    }
                }
                effDigitList = null;
            }
        }
    }
}
