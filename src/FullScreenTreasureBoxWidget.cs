/*
 * Shows the full-screen treasure-box opening for one BoxRank. Init stores the rank and the entry
 * and exit callbacks, and puts the render textures of the 3D box and its effect into RawImages.
 * OnEntryAnimation then passes the rank to the 3D box, plays that rank's show state, and calls
 * onEntry about 1.5 seconds later through two Invoke steps of 1.3 and 0.2 seconds. OnExitAnimation
 * calls onExit before it plays HideStart.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{

    public class FullScreenTreasureBoxWidget : Widget
    {
        public enum BoxRank {
            Normal,
            Rare,
            // Separate values, as the animator states are named after the rank's name.
            R,
            NORMAL,
            Gold,
            BIG,
        }

        public TreasureBox3D treasureBox3D;
        public TreasureBox3DEffect treasureBoxEffect;
        public BoxRank currentRank;
        Animator animator;
        public System.Action onEntry;
        public System.Action onExit;

        public RawImage chest;
        public RawImage particleRenderTex;
        public UIImage black;

        private void Awake()
        {
            this.animator = GetComponent<Animator>();
        }

        public void OnEntryAnimation()
        {
            this.treasureBox3D.currentRank = currentRank;
            // The state name is built from the enum name; for example, Gold gives
            // "ShowStart_Gold". Each rank therefore needs an animator state with that exact name.
            animator.Play("ShowStart_" + currentRank.ToString(), 0, 0);
            if (currentRank == BoxRank.Rare)
            {
                Invoke("OnNextModal", 1.3f);
            }
            else
            {
                Invoke("OnNextModal", 1.3f);
            }
        }

        public void OnExitAnimation()
        {
            OnExitNextModal();
            animator.Play("HideStart", 0, 0);
        }

        public void On3DPlay()
        {
            this.treasureBox3D.OnPlay();
        }

        public void OnParticlePlay()
        {
            treasureBoxEffect.particle.Play();
            var mainModule = treasureBoxEffect.particle.main;
            if (currentRank == BoxRank.Rare)
            {
                // Rare tints the burst pale yellow. Every other rank sets it back to white,
                // because the particle system keeps the last start color it was given.
                mainModule.startColor = new Color(1f,1f,0.8f);
            }
            else
            {
                mainModule.startColor = Color.white;
            }
        }
        
        public void OnRareParticle()
        {
            treasureBoxEffect.rareParticle.Play();
        }

        void OnNextModal()
        {
            Invoke("OnEntryNextModal", 0.2f);
        }

        void OnEntryNextModal()
        {
            // A null callback is skipped, so Init may be given null for either action.
            if (onEntry != null) onEntry();
        }

        void OnExitNextModal()
        {
            if (onExit != null) onExit();
        }

        public void SetShowBg(bool flag)
        {
            this.black.gameObject.SetActive(flag);
        }

        public void Init(BoxRank rank, System.Action onEntry, System.Action onExit)
        {
            this.onEntry = onEntry;
            this.onExit = onExit;
            this.currentRank = rank;
            this.chest.texture = treasureBox3D.GetRenderTexture();
            this.particleRenderTex.texture = treasureBoxEffect.GetRenderTexture();
        }
    }
}
