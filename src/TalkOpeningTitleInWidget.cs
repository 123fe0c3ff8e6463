/*
 * Plays the title-in sequence on one Animator cached in Awake: ShowStart on entry, TitleIn when
 * called, and HideStart on exit, each from its first frame.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /**
     * タイトルインクラス
     */
    public class TalkOpeningTitleInWidget : Widget
    {
        Animator animator;
		
        public void Awake()
        {
            this.animator = GetComponent<Animator>();
        }
		
        public void OnEntryAnimation()
        {
            this.animator.Play("ShowStart", 0, 0f);
        }
		
        public void OnTitleInAnimation()
        {
            this.animator.Play("TitleIn", 0, 0f);
        }
		
        public void OnExitAnimation()
        {
            this.animator.Play("HideStart", 0, 0f);
        }
    }
}
