/*
 * Shows a loading spinner, optionally over a dimmed background, while communication runs. Play and
 * Stop are reference-counted: the first Play starts the display, and only the Stop that brings the
 * count to zero or below ends it. With the background, Stop fades it out and Update deactivates
 * the object once the fade time has passed; without it, Stop deactivates at once. Exit and
 * OnDisable both reset the count.
 */
namespace Jalsato.Service.Noraneco
{
    using Jalsato.Service.Common;
    using UnityEngine;

    public class UnderCommunicationController : NoranecoViewController
    {
        private const float ALPHA = 0.6f;
        private const float FADE = 0.2f;
        public CanvasGroup canvasGroup;
        private int counter;
        private bool useBlackBg;
        private State state;
        private float time;
        public LoadingSpinnerWidget loadingSpinnerWidget;

        protected override void Awake()
        {
            base.Awake();
            base.GetComponent<Canvas>().sortingOrder = 0x364c;
        }

        private void Exit()
        {
            this.counter = 0;
            base.gameObject.SetActive(false);
        }

        /// <summary>
        /// The object is activated on every call, but the animation and the background choice come
        /// only from the first Play in a run. Play, Play, Stop leaves the count at 1 and the
        /// spinner showing.
        /// </summary>
        public void Play(bool useBlackBg = true)
        {
            base.gameObject.SetActive(true);
            if (this.counter <= 0)
            {
                this.state = State.Play;
                this.useBlackBg = useBlackBg;
                if (useBlackBg)
                {
                    this.OnEntryAnimationBg();
                }
                else
                {
                    this.canvasGroup.alpha = 0f;
                }
                this.loadingSpinnerWidget.OnEntryAnimation();
            }
            this.counter++;
        }

        /// <summary>
        /// Resetting here means any deactivation clears the count, so the next Play starts fresh
        /// even after unbalanced calls.
        /// </summary>
        private void OnDisable()
        {
            this.counter = 0;
        }

        private void OnEnable()
        {
        }

        private void OnEntryAnimationBg()
        {
            LeanTween.alphaCanvas(this.canvasGroup, 0.6f, 0.2f);
        }

        private void OnExitAnimationBg()
        {
            LeanTween.alphaCanvas(this.canvasGroup, 0f, 0.2f);
        }

        /// <summary>
        /// A Stop with no matching Play drives the count to zero or below and still runs the exit
        /// path, and Exit then resets the count.
        /// </summary>
        public void Stop()
        {
            this.counter--;
            if (this.counter <= 0)
            {
                this.loadingSpinnerWidget.OnExitAnimation();
                this.time = 0f;
                if (this.useBlackBg)
                {
                    this.OnExitAnimationBg();
                    this.state = State.Stop;
                }
                else
                {
                    this.Exit();
                }
            }
        }

        /// <summary>
        /// Waits until more than 0.2 seconds, the fade length, have passed before deactivating. A
        /// Play during that wait sets the state to Play, so the pending deactivation is dropped.
        /// </summary>
        private void Update()
        {
            if (this.state == State.Stop)
            {
                if (0.2f < this.time)
                {
                    this.Exit();
                    this.state = State.None;
                    this.time = 0f;
                }
                this.time += Time.deltaTime;
            }
        }

        private enum State
        {
            None,
            Play,
            Stop
        }
    }
}
