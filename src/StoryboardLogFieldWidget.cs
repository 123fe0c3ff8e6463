/*
 * Builds a scrolling log of story text by cloning a template item for each line. Initialize clears
 * the container. Each add clones the template, shows only its monologue or dialogue part, sizes it
 * by the number of text lines and resets the scroll position.
 */
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class StoryboardLogFieldWidget : Widget
    {
        public UIScrollView list;
        public RectTransform listContainer;
        public StoryboardTextLogItemWidget logItem;
        public CommonButtonWidget closeButton;

        /// <summary>
        /// Indexed by line count: one line gets 95 for a monologue or 170 for dialogue, up to three
        /// lines; longer text keeps the prefab's height.
        /// </summary>
        private static float[] monologueFieldHeight = new float[] { 0, 95, 140, 210 };
        private static float[] dialogueFieldHeight = new float[] { 0, 170, 245, 310 };

        public void Initialize()
        {
            TransformEx.Clear(listContainer);
        }

        public void AddNewMonologueLog(string monologueText)
        {
            var logItemWidget = Instantiate(logItem) as StoryboardTextLogItemWidget;

            logItemWidget.name = logItem.name;

            // Monologue text is wrapped in italic rich text tags.
            logItemWidget.monologueText.text = "<i>" + monologueText + "</i>";
            logItemWidget.transform.SetParent(listContainer);
            logItemWidget.transform.localScale = Vector3.one;
            logItemWidget.gameObject.SetActive(true);
            //DialogueGameObject
            logItemWidget.dialogueText.transform.parent.parent.gameObject.SetActive(false);

            // Leading and trailing newlines are trimmed before counting, so "a\nb\n" counts as 2
            // lines and gets 140, while empty text counts as 1.
            var monologueRowNo = monologueText.Trim('\n').Split('\n').Length;
            var layout = logItemWidget.GetComponent<LayoutElement>();
            if (monologueFieldHeight.Length > monologueRowNo)
            {
                layout.minHeight = monologueFieldHeight[monologueRowNo];
            }

            // The scroll position is reset to (0, 0) after every add.
            list.normalizedPosition = new Vector2(0, 0);
        }

        public void AddNewLog(string speakerName, string dialogueText)
        {
            var logItemWidget = Instantiate(logItem) as StoryboardTextLogItemWidget;

            logItemWidget.name = logItem.name;

            logItemWidget.speakerName.text = speakerName;
            logItemWidget.dialogueText.text = dialogueText;
            logItemWidget.transform.SetParent(listContainer);
            logItemWidget.transform.localScale = Vector3.one;
            logItemWidget.gameObject.SetActive(true);
            //MonologueGameObject
            logItemWidget.monologueText.transform.parent.gameObject.SetActive(false);

            var dialogueRowNo = dialogueText.Trim('\n').Split('\n').Length;
            var layout = logItemWidget.GetComponent<LayoutElement>();
            if (dialogueFieldHeight.Length > dialogueRowNo)
            {
                layout.minHeight = dialogueFieldHeight[dialogueRowNo];
            }

            list.normalizedPosition = new Vector2(0, 0);
        }

    }
}
