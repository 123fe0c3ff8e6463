/*
 * Drives a form for creating or editing a guild: a name, a play style picked from three dropdown
 * options, a comment and a join approval toggle. InitForCreate resets the form and InitForEdit
 * fills it from an existing guild, and each wires the yes button to its own coroutine. Each
 * coroutine snapshots the form, rejects a blank name, checks the name and then the comment with
 * Moderation, polling a flag once per frame until each callback sets it. It then sends a new Guild
 * through the player and shows a result dialog. The onYes callback is run by that dialog's OK
 * button only after the server reports success.
 */
namespace Jalsato.Service.Noraneco
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using Common;
    using GameData;
    using Master;

    public class ModalWindowLGuildOptionWidget : Widget
    {
        public CommonButtonWidget yes;
        public CommonButtonWidget no;
        public UIImage footerLine;
        public CommonButtonWidget on;
        public CommonButtonWidget off;
        public UIText guildApprovalSetteingLabel;
        public RectTransform guildApprovalSetteing;
        public UIImage line3;
        public UIImage guildMessageBg;
        public UIText guildMessageValue;
        public UIText guildMessageDescription;
        public UIText guildMessageLabel;
        public RectTransform guildMessage;
        public UIImage line2;
        public UIButton changeStyle;
        public UIText guildStyleValue;
        public UIText guildStyleLabel;
        public RectTransform guildStyle;
        public UIImage line1;
        public UIImage guildNameBg;
        public UIText guildNameValue;
        public UIText guildNameDescription;
        public UIText guildNameLabel;
        public RectTransform guildName;
        public CommonButtonWidget yesButton;
        public CommonButtonWidget noButton;
        public InputField guildNameInput;
        public Dropdown guildStyleDropdown;
        public InputField guildCommentInput;
        public UIButton approveOnButton;
        public UIButton approveOffButton;

        /// <summary>
        /// True maps to Guild.JoinApproval.Auto when the form is submitted and false maps to
        /// Manual; Off sets it to true and On sets it to false.
        /// </summary>
        private bool approveFlag;

        /// <summary>
        /// Set by either Init method and copied into each coroutine's local onOk, which is cleared
        /// on failure so this field itself never changes there.
        /// </summary>
        private Action onYes;

        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// Resets the form for a new guild: three localized style options, dropdown index 2 (play
        /// style 3 once 1 is added on submit), approval set by Off so the flag is true, and empty
        /// name and comment.
        /// </summary>
        public void InitForCreate(Action onYes, Action onNo)
        {
            this.onYes = onYes;
            this.yesButton.button.onUpAction = CreateGuild;
            // The no button runs the caller's onNo directly, with no check or dialog.
            this.noButton.button.onUpAction = onNo;

            var options = this.guildStyleDropdown.options;
            // Clearing first keeps the list at exactly three options when the widget is
            // initialized more than once.
            options.Clear();
            options.Add(new Dropdown.OptionData { text = MasterText.Localize("guild_desc_0017") });
            options.Add(new Dropdown.OptionData { text = MasterText.Localize("guild_desc_0018") });
            options.Add(new Dropdown.OptionData { text = MasterText.Localize("guild_desc_0019") });

            Off();

            this.guildStyleDropdown.value = 2;
            // The caption is written from the selected option's text, so it shows the localized
            // label of option 2.
            this.guildStyleDropdown.captionText.text = options[this.guildStyleDropdown.value].text;
            // Each toggle button switches to the other state: approveOnButton is visible while the
            // flag is false and calls Off, which hides it and shows approveOffButton, whose press
            // calls On.
            this.approveOnButton.onUpAction = Off;
            this.approveOffButton.onUpAction = On;

            this.guildNameInput.text = string.Empty;
            this.guildCommentInput.text = string.Empty;
        }

        /// <summary>
        /// The guild must be non-null, and playStyle must be 1 to 3 because it is stored one-based
        /// while the dropdown index is zero-based. For example, playStyle 1 selects index 0, and a
        /// value of 4 would index past the three options and throw.
        /// </summary>
        public void InitForEdit(Guild guild, Action onYes, Action onNo)
        {
            this.onYes = onYes;
            this.yesButton.button.onUpAction = EditGuild;
            this.noButton.button.onUpAction = onNo;

            var options = this.guildStyleDropdown.options;
            options.Clear();
            options.Add(new Dropdown.OptionData { text = MasterText.Localize("guild_desc_0017") });
            options.Add(new Dropdown.OptionData { text = MasterText.Localize("guild_desc_0018") });
            options.Add(new Dropdown.OptionData { text = MasterText.Localize("guild_desc_0019") });

            this.approveOnButton.onUpAction = Off;
            this.approveOffButton.onUpAction = On;

            this.guildStyleDropdown.value = guild.playStyle - 1;
            this.guildStyleDropdown.captionText.text = options[guild.playStyle - 1].text;

            this.guildNameInput.text = guild.name;
            this.guildCommentInput.text = guild.comment;
            // Auto calls Off and leaves the flag true; any other value calls On and leaves it
            // false, so submitting unchanged sends the same approval mode back.
            if (guild.joinApproval == Guild.JoinApproval.Auto)
            {
                Off();
            }
            else
            {
                On();
            }
        }

        /// <summary>
        /// Runs as a coroutine so it can wait across frames for the moderation and server
        /// callbacks.
        /// </summary>
        private void EditGuild()
        {
            StartCoroutine(CoroutineEditGuild());
        }

        private IEnumerator CoroutineEditGuild()
        {
            // All form values are read once here, so edits made while the checks run do not change
            // what is sent.
            string guildName = guildNameInput.text;
            // Converts the zero-based dropdown index back to the one-based play style; index 2
            // becomes 3.
            int guildStyle = guildStyleDropdown.value + 1;
            string guildMessage = guildCommentInput.text;
            bool guildApprove = approveFlag;
            // A blank name stops before the communication indicator is started, so this exit has
            // nothing to stop.
            if (UIUtility.IsNullOrWhiteSpace(guildName))
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0036"),
                    MasterText.Localize("guild_desc_0041"),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal);
                yield break;
            }

            // These locals are captured by the callbacks below and reused for both moderation
            // checks.
            bool done = false;
            bool errorFlag = false;
            string errorMessage = string.Empty;

            // Local copy of onYes that the server callback sets to null on failure, so the result
            // dialog then gets no OK action.
            var onOk = onYes;

            // One indicator spans both moderation checks and the edit request; each later exit
            // stops it, either in an error branch or in the EditGuild callback.
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            Moderation.Instance.ValidateWord(guildName, (success, error) =>
            {
                errorMessage = error;
                if (!success)
                {
                    errorFlag = true;
                }
                done = true;
            });
            // Waits one frame at a time until the callback sets done; if the callback already ran
            // during ValidateWord, the loop is skipped.
            while (!done)
            {
                yield return null;
            }
            if (errorFlag)
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0036"),
                    errorMessage,
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal);

                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                yield break;
            }
            // Reset before the second check, otherwise the first result would end the next wait at
            // once and reuse its error flag.
            done = false;
            errorFlag = false;

            // The comment is moderated but never checked for blank, so an empty comment goes on to
            // the server.
            Moderation.Instance.ValidateWord(guildMessage, (success, error) =>
            {
                errorMessage = error;
                if (!success)
                {
                    errorFlag = true;
                }
                done = true;
            });
            while (!done)
            {
                yield return null;
            }
            if (errorFlag)
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0036"),
                    errorMessage,
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal);
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                yield break;
            }

            // A fresh Guild carrying only the four form values is sent, with the approval flag
            // mapped back to Auto or Manual.
            var guild = new Guild();
            guild.SetName(guildName);
            guild.SetPlayStyle(guildStyle);
            guild.SetComment(guildMessage);
            guild.SetJoinApproval(guildApprove ? Guild.JoinApproval.Auto : Guild.JoinApproval.Manual);

            // Separate completion flag for the server call, set inside its callback in the same
            // way as done.
            bool f = false;
            string message = string.Empty;
            GameDataManager.Instance.player.EditGuild(guild, (error) =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                f = true;
                if (error == ErrorCode.Ok)
                {
                    message = MasterText.Localize("guild_desc_0033");
                }
                else
                {
                    // Starts from the general failure text and replaces it for three known error
                    // codes; the duplicate-name text includes the submitted name.
                    message = MasterText.Localize("guild_desc_0034");
                    if (error == ErrorCode.GuildNameDuplicated)
                    {
                        message = string.Format(MasterText.Localize("guild_desc_0038"), guildName);
                    }
                    else if (error == ErrorCode.NoPermission)
                    {
                        message = MasterText.Localize("guild_desc_0039");
                    }
                    else if (error == ErrorCode.InvalidGuildName)
                    {
                        message = MasterText.Localize("guild_desc_0040");
                    }

                    onOk = null;
                }
            });
            while (!f)
            {
                yield return null;
            }

            {
                // One result dialog serves both outcomes; only the message and whether onOk is
                // still set differ.
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(MasterText.Localize("guild_modal_title_0026"), message, MasterText.Localize("button_label_0001"),
                        CommonButtonWidget.CommonButtonType.Normal, onOk, null, null);
            }
        }

        /// <summary>
        /// Starts the create flow as a coroutine, so it can wait across frames for the moderation
        /// and server callbacks.
        /// </summary>
        private void CreateGuild()
        {
            StartCoroutine(CoroutineCreateGuild());
        }

        /// <summary>
        /// Follows the same steps as CoroutineEditGuild, but uses the creation dialog titles and a
        /// success message that includes the new guild's name.
        /// </summary>
        private IEnumerator CoroutineCreateGuild()
        {
            string guildName = this.guildNameInput.text;
            int guildStyle = this.guildStyleDropdown.value + 1;
            string guildMessage = this.guildCommentInput.text;
            bool guildApprove = this.approveFlag;
            // A blank name shows the error dialog and ends before the indicator starts.
            if (UIUtility.IsNullOrWhiteSpace(guildName))
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0035"),
                    MasterText.Localize("guild_desc_0041"),
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal);
                yield break;
            }

            // Copy of onYes that is cleared to null when creation fails, so the OK button then
            // runs nothing.
            var onOk = this.onYes;
            bool done = false;
            bool errorFlag = false;
            string errorMessage = string.Empty;

            // Started once here; each exit after this point stops it, either in an error branch or
            // in the CreateGuild callback.
            SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
            Moderation.Instance.ValidateWord(guildName, (success, error) =>
            {
                errorMessage = error;
                if (!success)
                {
                    errorFlag = true;
                }
                done = true;
            });

            while (!done)
            {
                yield return null;
            }
            if (errorFlag)
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0035"),
                    errorMessage,
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal);
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                yield break;
            }
            // Cleared so the comment check waits for its own callback rather than reusing the name
            // check's result.
            done = false;
            errorFlag = false;

            Moderation.Instance.ValidateWord(guildMessage, (success, error) =>
            {
                errorMessage = error;
                if (!success)
                {
                    errorFlag = true;
                }
                done = true;
            });

            while (!done)
            {
                yield return null;
            }
            if (errorFlag)
            {
                var modalS = UIManager.instance.AddView("modalWindowS", "msg") as ModalWindowSController;
                modalS.SetMessageOKMode(
                    MasterText.Localize("guild_modal_title_0035"),
                    errorMessage,
                    MasterText.Localize("button_label_0001"),
                    CommonButtonWidget.CommonButtonType.Normal);
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                yield break;
            }

            // A fresh Guild built from the snapshot, with true mapping to Auto approval and false
            // to Manual.
            var guild = new Guild();
            guild.SetName(guildName);
            guild.SetPlayStyle(guildStyle);
            guild.SetComment(guildMessage);
            guild.SetJoinApproval(guildApprove ? Guild.JoinApproval.Auto : Guild.JoinApproval.Manual);

            // done is reused as the completion flag for the create request, so it is cleared again
            // here.
            done = false;
            var message = string.Empty;
            GameDataManager.Instance.player.CreateGuild(guild, (error) =>
            {
                SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
                done = true;

                if (error == ErrorCode.Ok)
                {
                    // The success text is formatted with the submitted guild name.
                    message = string.Format(MasterText.Localize("guild_desc_0035"), guildName);
                }
                else
                {
                    message = MasterText.Localize("guild_desc_0034");
                    if (error == ErrorCode.GuildNameDuplicated)
                    {
                        message = string.Format(MasterText.Localize("guild_desc_0038"), guildName);
                    }
                    else if (error == ErrorCode.NoPermission)
                    {
                        message = MasterText.Localize("guild_desc_0039");
                    }
                    else if (error == ErrorCode.InvalidGuildName)
                    {
                        message = MasterText.Localize("guild_desc_0040");
                    }
                    // Clearing onOk keeps the result dialog from running onYes after a failed
                    // creation.
                    onOk = null;
                }
            });

            while (!done)
            {
                yield return null;
            }
            {
                var modalS = UIManager.instance.AddView("modalWindowS", null) as ModalWindowSController;
                modalS.SetMessageOKMode(MasterText.Localize("guild_modal_title_0027"), message, MasterText.Localize("button_label_0001"),
                            CommonButtonWidget.CommonButtonType.Normal, onOk, null, null);
            }
        }

        /// <summary>
        /// Sets the flag that becomes Manual approval on submit, and leaves only approveOnButton
        /// visible.
        /// </summary>
        private void On()
        {
            approveFlag = false;
            approveOnButton.gameObject.SetActive(true);
            approveOffButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the flag that becomes Auto approval on submit, and leaves only approveOffButton
        /// visible.
        /// </summary>
        private void Off()
        {
            approveFlag = true;
            approveOnButton.gameObject.SetActive(false);
            approveOffButton.gameObject.SetActive(true);
        }
    }
}
