/*
 * Shows one story command at a time as dialogue or monologue that types itself out, and records it
 * in the log field. ShowCurrentFrame finishes any typing still running and lets AddDialogue work
 * out the text, speaker and side. It then starts a LeanTween value from 0 to the text length,
 * whose updates show that many characters. Initialize clears the texts and the tween handle.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
    public class StoryboardTextFieldWidget : Widget
    {
        public UIText characterDialogue;
        public UIText characterName;
        public UIText monologue;
        public GameObject characterDialogueGO;
        public GameObject monologueGO;
        public UIImage toNextIndicator;
        public SpeakerSide speakerSide;
        public StoryboardLogFieldWidget logField;
        public UIButton openLogButton;
        public string leftCharacterName;
        public string rightCharacterName;

        private bool isMonologue; //独り言とかもろもろ
        /// <summary>
        /// A typing tween lasts typeSpeed times the text length.
        /// </summary>
        private float typeSpeed = 0.01f;//1文字タイプするのに何秒必要か？
        private LTDescr typeTween;
        public string currentDialogue; //文章
        public string currentSpeaker; //その文章を喋った人

        public void Initialize()
        {
            typeTween = null;
            characterDialogue.text = string.Empty;
            characterName.text = string.Empty;
        }

        /// <summary>
        /// Called by the tween with the character count so far. The float is cut to an int, so a
        /// 12-character line grows one character at a time over 0.12 seconds.
        /// </summary>
        private void TypeText(float index)
        {
            if (currentDialogue.Length < index)
            {
                return;
            }
            characterDialogue.text = currentDialogue.Substring(0, (int)index);
        }

        private void TypeMonologue(float index)
        {
            if (currentDialogue.Length < index)
            {
                return;
            }
            monologue.text = currentDialogue.Substring(0, (int)index);
        }

        private void FinishMonologue()
        {
            monologue.text = currentDialogue;
            if (monologue.text == string.Empty)
            {
                toNextIndicator.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Runs when typing ends or is cut short and shows the full line; the next indicator is
        /// turned on only when the line is empty.
        /// </summary>
        private void TypeFinish()
        {
            characterDialogue.text = currentDialogue;
            if (characterDialogue.text == string.Empty)
            {
                toNextIndicator.gameObject.SetActive(true);
            }
        }

        public void ShowCurrentFrame(StoryData.StoryDataCommand command, bool shouldAddToLog = true)
        {
            // A command arriving mid-typing cancels the running tween by its id and completes the
            // dialogue text before the new line starts.
            if (typeTween != null && LeanTween.isTweening(typeTween.uniqueId))
            {
                LeanTween.cancel(characterDialogue.gameObject, typeTween.uniqueId);
                TypeFinish();
            }

            AddDialogue(command, shouldAddToLog);
            characterName.text = currentSpeaker;
            if (isMonologue)
            {
                monologueGO.SetActive(true);
                characterDialogueGO.SetActive(false);
                typeTween = LeanTween.value(monologue.gameObject, 0, currentDialogue.Length, typeSpeed * currentDialogue.Length).setOnUpdate(TypeMonologue).setOnComplete(FinishMonologue);
            }
            else
            {
                monologueGO.SetActive(false);
                characterDialogueGO.SetActive(true);
                typeTween = LeanTween.value(characterDialogue.gameObject, 0, currentDialogue.Length, typeSpeed * currentDialogue.Length).setOnUpdate(TypeText).setOnComplete(TypeFinish);
            }
        }

        /// <summary>
        /// 添えられた情報をから、テキスト表示用のstringをを作る
        /// </summary>
        /// <param name="cmd">元の文章</param>
        /// <param name="shouldAddToLog">履歴に表示するかどうか</param>
        private void AddDialogue(StoryData.StoryDataCommand cmd, bool shouldAddToLog)
        {
            // isMonologue is set only by the "Think" id below. The text is wrapped at 40 by
            // KinsokuWrap and then trimmed.
            isMonologue = false;

            //文章を区切ったりして、 最終的に表示される文章
            currentDialogue = UIUtility.KinsokuWrap(cmd.textArgument, 40).Trim();

            //文章の末端がどこかを判別し、誰が喋ったのかで分ける
            string resourceId = cmd.resourceId;
            //左のキャラか？
            if (resourceId.EndsWith("L"))
            {
                // An id ending in L or R takes that side's default speaker name.
                speakerSide = SpeakerSide.Left;
                currentSpeaker = leftCharacterName;
            }
            //右のキャラ？
            else if (resourceId.EndsWith("R"))
            {
                speakerSide = SpeakerSide.Right;
                currentSpeaker = rightCharacterName;
            }
            else
            {
                // Any other id leaves the side None; "Think" marks a monologue and logs it at
                // once, whatever shouldAddToLog says.
                speakerSide = SpeakerSide.None;
                if (resourceId == "Think")
                {
                    isMonologue = true;
                    logField.AddNewMonologueLog(currentDialogue);
                }
            }

            //IDから、キャラクターの名前を取得
            var id = cmd.argument1;
            // A cast name found for argument1 replaces the side's default name.
            var target = CastName.Get(id);
            if (target != null)
            {
                currentSpeaker = target.name;
            }

            //ログに登録
            if (speakerSide != SpeakerSide.None && shouldAddToLog)
            {
                // Only left or right lines reach this point, so monologues are not logged a second
                // time.
                logField.AddNewLog(currentSpeaker, currentDialogue);
            }
        }
    }
}
