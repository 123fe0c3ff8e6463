/*
 * Queues scenario text lines and shows them one at a time in two speech images, left and right.
 * Awake creates the queue and AddTextData appends lines to it. Each ChangeNextText call takes one
 * line and animates the speaking side in front of the other.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
    public class ScenarioWidget : Widget
    {
        public UIImage scenarioLeft;
        public UIImage scenarioRight;
        private Queue<ScenarioEngine.TextData> dataQueue;

        private const float DEFAULT_HEIGHT = 266;

        public bool isDataEmpty
        {
            get
            {
                return dataQueue == null || dataQueue.Count == 0;
            }
        }

        /// <summary>
        /// Drains the given queue into the widget's own, so the caller's queue is empty afterwards;
        /// Awake must have run first.
        /// </summary>
        public void AddTextData(Queue<ScenarioEngine.TextData> data)
        {
            while (data.Count != 0)
            {
                dataQueue.Enqueue(data.Dequeue());
            }
        }

        public void Awake()
        {
            dataQueue = new Queue<ScenarioEngine.TextData>();
        }

        public void ChangeNextText()
        {
            if (dataQueue.Count == 0)
            {
                return;
            }
            var data = dataQueue.Dequeue();

            UIImage enterSide;
            UIImage exitSide;

            if (data.position == Scenario.Position.Left)
            {
                enterSide = scenarioLeft;
                exitSide = scenarioRight;
            }
            else
            {
                enterSide = scenarioRight;
                exitSide = scenarioLeft;
            }

            // The exiting side goes behind and the entering side in front. The entering side is
            // then reset to DEFAULT_HEIGHT, and both slide up 100 units over 0.15 seconds.
            exitSide.transform.SetAsFirstSibling();
            enterSide.transform.SetAsLastSibling();
            enterSide.transform.localPosition = new Vector3(enterSide.transform.localPosition.x, DEFAULT_HEIGHT, enterSide.transform.localPosition.z);
            LeanTween.moveY(enterSide.gameObject, enterSide.transform.position.y + 100, 0.15f);
            LeanTween.moveY(exitSide.gameObject, exitSide.transform.position.y + 100, 0.15f);
            enterSide.gameObject.SetActive(true);
            var text = enterSide.GetComponentInChildren<UIText>();
            text.text = data.text;
        }
    }
}
