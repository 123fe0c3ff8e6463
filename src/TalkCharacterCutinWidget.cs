/*
 * Shows a character cut-in. Setup puts one sprite into the background, shadow and main images,
 * writes the name and description texts, and caches the Animator, so it must run before
 * OnEntryAnimation or OnExitAnimation.
 */
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /**
     * キャラ名口上クラス
     */
    public class TalkCharacterCutinWidget: Widget
    {
        public UIImage bgChara;
        public UIImage charaShadow;
        public UIImage charaImage;
        public UIText contentText;
        public UIText nameText;

        public Sprite charaSprite;
        public string contentString;
        public string nameString;
        Animator animator;

        public void Setup(Sprite characterSprite, string name, string description)
        {
            var sprite = characterSprite;
            this.charaImage.sprite = sprite;
            this.charaShadow.sprite = sprite;
            this.bgChara.sprite = sprite;
            this.contentText.text = description;
            this.nameText.text = name;

            animator = GetComponent<Animator>();
        }
		
        public void OnEntryAnimation()
        {
            // Layer 0 and time 0 restart ShowStart from its first frame, even if it is already
            // playing.
            animator.Play("ShowStart", 0, 0f);
        }

        public void OnExitAnimation()
        {
            animator.Play("HideStart", 0, 0f);
        }
    }
}
