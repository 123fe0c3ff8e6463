/*
 * Plays the opening wake-up sequence: entry starts ShowStart1, OnNextAnimation advances it through
 * the NextTrigger trigger, and exit plays HideStart.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /**
     * オープニング目覚めまでクラス
     */
    public class TalkOpeningAwakeWidget : Widget
    {
        Animator animator;
        void Awake()
        {
            animator = GetComponent<Animator>();
        }
		
        public void OnEntryAnimation()
        {
            animator.Play("ShowStart1", 0, 0f);
        }

        public void OnNextAnimation()
        {
            // A trigger stays set until a transition uses it.
            animator.SetTrigger("NextTrigger");
        }

        public void OnExitAnimation()
        {
            animator.Play("HideStart", 0, 0f);
        }
    }
}
