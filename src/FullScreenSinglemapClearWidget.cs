/*
 * Plays a full-screen clear banner. StartAnimation stores a callback and plays ShowStart; timed
 * Invoke calls then play HideStart after 2 seconds and call the callback 0.2 seconds after that.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class FullScreenSingleMapClearWidget : Widget
    {
        public Animator animator;
        System.Action onFinish;
        public UIImage partImage;
        public ParticleSystem particle;

        public void StartAnimation(System.Action onFinish)
        {
			this.onFinish = onFinish;
            OnEntryAnimation();
        }

        /*
		 * アニメーション
         */
        public void OnEntryAnimation()
        {
            animator.Play("ShowStart");
            // Invoke finds the method by its string name, so renaming OnNextModal or
            // OnEntryNextModal breaks the chain without any compile error.
            Invoke("OnNextModal", 2.0f);
        }

        public void OnExitAnimation()
        {
            OnExitNextModal();
        }

        /*
         * 次のモーダル
         */
        void OnNextModal()
        {
            animator.Play("HideStart");
            Invoke("OnEntryNextModal", 0.2f);
        }

        void OnEntryNextModal()
        {
            this.onFinish();
        }

        void OnExitNextModal()
        {
        }

        public void OnParticlePlay()
        {
            this.particle.Play();
        }
    }
}
