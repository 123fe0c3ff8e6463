/*
 * Plays the animations of one stage marker on a quest map, choosing the Animator state by the
 * marker's current stage state, and tints its particle effect on stage clear or when it becomes
 * the current stage.
 */
using Jalsato.Service.Noraneco;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class QuestMapSymbol : MonoBehaviour
    {
        public enum StageState
        {
            Still,
            Cleared,
            Current,
        }

        public StageState currentState;

        public ParticleSystem particle;

        private Animator animator;

        private void Awake()
        {
            // Cached here; the play methods rely on Awake having run.
            this.animator = GetComponent<Animator>();
        }

        public void OnShowStart()
        {
            // State name is prefix plus enum name, e.g. Cleared gives ShowStart_Cleared; layer 0
            // at normalized time 0 restarts from the start.
            this.animator.Play("ShowStart_" + this.currentState.ToString(), 0, 0.0f);
        }

        public void OnShowIdle()
        {
            this.animator.Play("ShowIdle_" + this.currentState.ToString(), 0, 0.0f);
        }

        public void OnHideStart()
        {
            this.animator.Play("HideStart_" + this.currentState.ToString(), 0, 0.0f);
        }

        public void OnSelectShowStart()
        {
            this.animator.Play("SelectShowStart_" + this.currentState.ToString(), 0, 0.0f);
        }

        public void OnSelectHideStart()
        {
            this.animator.Play("SelectHideStart_" + this.currentState.ToString(), 0, 0.0f);
        }

        public void OnStageClear()
        {
            var main = this.particle.main;
            main.startColor = new Color(0.6784314f, 1f, 0.9843137f);
            // currentState is left unchanged here, unlike OnChangeCurrent.
            this.animator.Play("StageClear", 0, 0.0f);
        }

        public void OnChangeCurrent()
        {
            var main = this.particle.main;
            main.startColor = new Color(1f, 0.6784314f, 0.6784314f);
            // Updated before playing, so later Show and Hide calls pick the _Current variants.
            this.currentState = StageState.Current;
            this.animator.Play("ChangeCurrent", 0, 0.0f);
        }
    }
}
