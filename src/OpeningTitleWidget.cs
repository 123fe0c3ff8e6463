/*
 * Drives the opening title screen through three animators: the root, the title text and the
 * tap-to-start prompt. Each Show or Hide method restarts its state from the first frame. isDone
 * becomes true when OnShowTextAnimationDone is called, and nothing here resets it.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /**
     * オープニングタイトルクラス
     */
    public class OpeningTitleWidget : Widget
    {
        public Animator textAnimator;
        public Animator tapToStartAnimator;
        Animator animator;
        public bool isDone = false;

        public void Awake()
        {
            this.animator = GetComponent<Animator>();
            // Needs a UIText among the children. The filter mode is set on its font's texture, so
            // every text that shares that font is affected.
            var uiText = GetComponentInChildren<UIText>();
            var tex = uiText.font.material.mainTexture;
            tex.filterMode = FilterMode.Bilinear;
        }

        public void OnEntryAnimation()
        {
            this.animator.Play("ShowStart", 0, 0f);
        }

        public void OnShowTextAnimation ()
        {
            this.textAnimator.Play ("ShowStart", 0, 0f);
        }

        public void OnShowTextAnimationDone ()
        {
            this.isDone = true;
        }

        public void OnHideTextAnimation ()
        {
            this.textAnimator.Play ("HideStart", 0, 0f);
        }
                
        public void OnShowTapToStartAnimation ()
        {
            this.tapToStartAnimator.Play ("ShowStart", 0, 0f);
        }

        public void OnHideTapToStartAnimation ()
        {
            this.tapToStartAnimator.Play ("HideStart", 0, 0f);
        }
        
        public void OnExitAnimation()
        {
            this.animator.Play("HideStart", 0, 0f);
        }

    }
}
