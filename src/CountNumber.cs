/*
 * Animates an integer from a start value to a target over time. A StartCountup or StartCoundown
 * call sets the range, a delay of startTime seconds and a duration of countTime seconds on one
 * clock that starts at zero. Update must then run each frame, adding Time.deltaTime and
 * interpolating linearly once the delay has passed. Callers read currentNum while it moves and
 * isDone to know it ended, and Skip jumps straight to the target.
 */
namespace Jalsato.Service.Noraneco
{
    using System;
    using UnityEngine;

    public class CountNumber
    {
        private int startNum;
        private int targetNum;
        private float currentTime;
        private float startTime;
        private float countTime;
        /// <summary>
        /// Starts at Idle, so Update does nothing and isDone is false until a start call.
        /// </summary>
        private State state;
        private CountType countType;

        public CountNumber(int initNum = 0)
        {
            this.currentNum = initNum;
        }

        private void StartCount(int startNum, int targetNum, float startTime, float countupTime)
        {
            this.startNum = startNum;
            this.targetNum = targetNum;
            this.startTime = startTime;
            this.countTime = countupTime;
            this.currentNum = startNum;
            this.currentTime = 0f;
            // Equal start and target finish at once, with currentNum already at the target.
            if (startNum == targetNum)
            {
                this.state = State.Done;
            }
            else
            {
                this.state = State.Count;
            }
        }

        public void StartCountup(int startNum, int targetNum, float startTime, float countupTime)
        {
            this.countType = CountType.Countup;
            this.StartCount(startNum, targetNum, startTime, countupTime);
        }

        public void StartCoundown(int startNum, int targetNum, float startTime, float countupTime)
        {
            this.countType = CountType.Countdown;
            this.StartCount(startNum, targetNum, startTime, countupTime);
        }

        public void Skip()
        {
            this.currentTime = this.startTime + this.countTime;
            this.currentNum = this.targetNum;
            this.state = State.Done;
        }

        public void Update()
        {
            if (this.state == State.Count)
            {
                // During the delay only time advances; currentNum stays at startNum.
                if (this.currentTime < this.startTime)
                {
                    this.currentTime += Time.deltaTime;
                }
                else
                {
                    float num = this.startTime + this.countTime;
                    // The frame that passes the end already shows targetNum through Lerp's clamp
                    // of t, and the next frame sets Done, so isDone turns true one frame after the
                    // number arrives. A countTime of 0 finishes here without dividing by it.
                    if (this.currentTime >= num)
                    {
                        this.currentNum = this.targetNum;
                        this.state = State.Done;
                    }
                    else
                    {
                        this.currentTime += Time.deltaTime;
                        float num2 = this.currentTime - this.startTime;
                        // Example: start 0, target 100, startTime 0.5, countTime 2; at currentTime
                        // 1.5, t is 0.5 and currentNum is 50, and a value such as 33.7 floors to
                        // 33.
                        float t = num2 / this.countTime;
                        if (this.countType == CountType.Countup)
                        {
                            this.currentNum = Mathf.FloorToInt(Mathf.Lerp(this.startNum, this.targetNum, t));
                        }
                        else if (this.countType == CountType.Countdown)
                        {
                            // Countdown uses the same Lerp ends. So it starts at startNum and moves
                            // down to targetNum.
                            this.currentNum = Mathf.FloorToInt(Mathf.Lerp(this.startNum, this.targetNum, t));
                        }
                    }
                }
            }
        }

        public int currentNum { get; private set; }

        /// <summary>
        /// Signed distance moved from startNum, e.g. -25 when a countdown from 100 is at 75.
        /// </summary>
        public int countNum
        {
            get
            {
                return (this.currentNum - this.startNum);
            }
        }

        public bool isDone
        {
            get
            {
                return (this.state == State.Done);
            }
        }

        private enum State
        {
            Idle,
            WaitStart,
            Count,
            Done
        }

        private enum CountType
        {
            Countup,
            Countdown
        }
    }
}
