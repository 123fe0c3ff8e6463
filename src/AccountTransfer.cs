/*
 * Runs the account data-inheritance dialogs as a polled state machine. View callbacks only push
 * string events into eventQueue, and each Update runs the current state, which takes at most one
 * event or checks a nullable result flag. From the top menu, one flow issues a migration code and
 * registers a password for it. The other takes another account's code and password, verifies them,
 * fetches that account's profile, asks for confirmation and requests the migration. Each
 * asynchronous call first resets its flag to null, and the waiting state moves on only once a
 * callback sets it; Update must keep being called until exited turns true.
 */
namespace Jalsato.Service.Noraneco {
    public class AccountTransfer {
        /// <summary>
        /// Filled only by view callbacks. Each state consumes one entry per Update, and ClearEvents
        /// drops leftover entries before a new view is opened.
        /// </summary>
        public System.Collections.Generic.Queue<string> eventQueue;

        private ModalWindowLController controller = null;

        /// <summary>
        /// Shared result of whichever GGLP request is in flight: null while pending, true or false
        /// once a callback has run. Every request resets it, so the waiting state for one request
        /// must finish before the next request starts.
        /// </summary>
        private bool? gglSuccess = null;
        private int gglCode = 0;
        private string gglError = null;
        private string gglMigrationCode = null;
        private string gglPassword1 = null;
        private string gglPassword2 = null;
        /// <summary>
        /// Filled by verifyMigrationCode. Later read for sourceXUID and balance, and passed
        /// unchanged to requestMigration.
        /// </summary>
        private JalsatoGameLib.MigrationCodeVerifyResult gglMigrationCodeVerifyResult;

        /// <summary>
        /// Null while the profile request is pending; afterwards it holds the response's error
        /// code, NONE on success.
        /// </summary>
        private Jalsato.Service.Noraneco.ServerAPI.Error? newUserNameSuccess = null;
        private string newUserName = null;

        /// <summary>
        /// The source player's basicTutorial value from the fetched profile. It is applied and
        /// saved only after the migration succeeds.
        /// </summary>
        private int tutorialProgress = 0;

        private Jalsato.Ville.StateMachine mStateMachine;

        public AccountTransfer()
        {
            this.eventQueue = new System.Collections.Generic.Queue<string>();

            this.ClearEvents();

            // The main modal exists from construction. Its three buttons become the "settings",
            // "transfer" and "close" events read by StateTop.
            this.controller = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL");
            this.controller.SetDataInheritingMode(
                () =>
                {
                    this.eventQueue.Enqueue("settings");
                },
                () =>
                {
                    this.eventQueue.Enqueue("transfer");
                },
                () =>
                {
                    this.eventQueue.Enqueue("close");
                });

            this.initState();
        }

        public void Update()
        {
            this.execState();
        }

        /// <summary>
        /// Treats null as empty, removes newlines and trims, then accepts lengths 8 to 32
        /// inclusive. Example: "  abc\n" becomes "abc", length 3 fails, and the message has {min}
        /// and {max} replaced by 8 and 32. validatedPass is set on both paths, so callers that pass
        /// the field itself as out get the normalised text even when the check fails.
        /// </summary>
        private bool ValidatePassword(string pass, out string error, out string validatedPass)
        {
            int passwordMinLength = 8;
            int passwrodMaxLength = 32;

            validatedPass = (pass ?? string.Empty).Replace("\n", string.Empty).Trim();

            if (passwordMinLength > validatedPass.Length || validatedPass.Length > passwrodMaxLength)
            {
                error = Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_password1");
                error = error.Replace("{min}", passwordMinLength.ToString());
                error = error.Replace("{max}", passwrodMaxLength.ToString());
                return false;
            }
            else
            {
                error = null;
                return true;
            }
        }

        private void ClearEvents()
        {
            this.eventQueue.Clear();
        }

        /// <summary>
        /// Becomes true once StateDone has called Exit on the state machine.
        /// </summary>
        public bool exited
        {
            get
            {
                return this.mStateMachine.Exited;
            }
        }

        private void initState()
        {
            this.mStateMachine = new Jalsato.Ville.StateMachine("AccountTransfer");
            this.mStateMachine.Spawn(this.StateStart);
        }

        private void execState()
        {
            this.mStateMachine.Exec();
        }

        /// <summary>
        /// Tears everything down in one pass. It stops the communication indicator, removes the
        /// three sub-views by name, closes the main modal and exits the machine, which makes exited
        /// true.
        /// </summary>
        private void StateDone()
        {
            GameSceneManager.Instance.StopUnderCommunication();

            Common.UIManager.instance.RemoveView("modalWindowL_execConfirm");
            Common.UIManager.instance.RemoveView("modalWindowL_exec");
            Common.UIManager.instance.RemoveView("modalWindowL_setting");

            if (this.controller != null)
            {
                this.controller.Close();
            }

            this.mStateMachine.Exit();
        }

        /// <summary>
        /// Runs once per entry. It shows the indicator, clears any earlier code and asks GGLP for a
        /// new migration code, then hands over to StateSettingsWaitGGLTransferId.
        /// </summary>
        private void StateSettings()
        {
            GameSceneManager.Instance.PlayUnderCommunication(true);

            this.gglSuccess = null;
            this.gglMigrationCode = null;
            GGLP.requestMigrationCode(
                0,
                (string code) =>
                {
                    this.gglMigrationCode = code;
                    this.gglSuccess = true;
                },
                (int code, string error) =>
                {
                    this.gglCode = code;
                    this.gglError = error;
                    this.gglSuccess = false;

                    Debug.LogWarning("GGL: " + this.gglCode + "/" + this.gglError);
                });

            this.mStateMachine.SwitchTo(this.StateSettingsWaitGGLTransferId);
        }

        /// <summary>
        /// Handles the password-setting view. Both entries must pass ValidatePassword and must be
        /// equal after normalisation before gglPassword1 is registered. Each failed check shows a
        /// message and returns without switching, so this state waits for the next "set".
        /// </summary>
        private void StateSettingsInputPassword()
        {
            if (this.eventQueue.Count == 0)
            {
                return;
            }

            var action = this.eventQueue.Dequeue();
            switch (action)
            {
                case "close":
                case "cancel":
                    this.mStateMachine.SwitchTo(this.StateDone);
                    break;

                case "set":
                    string validationError;
                    // The out argument writes the normalised text back into the field, so "pass
                    // word1 " and "pass word1" compare as equal below.
                    if (!this.ValidatePassword(this.gglPassword1, out validationError, out this.gglPassword1))
                    {
                        UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), validationError);
                        return;
                    }

                    if (!this.ValidatePassword(this.gglPassword2, out validationError, out this.gglPassword2))
                    {
                        UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), validationError);
                        return;
                    }

                    if (this.gglPassword1 != this.gglPassword2)
                    {
                        UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_password2"));
                        return;
                    }

                    GameSceneManager.Instance.PlayUnderCommunication(true);

                    this.gglSuccess = null;
                    GGLP.registerMigrationPassword(
                        this.gglPassword1,
                        () =>
                        {
                            this.gglSuccess = true;
                        },
                        (int code, string error) =>
                        {
                            this.gglCode = code;
                            this.gglError = error;
                            this.gglSuccess = false;

                            Debug.LogWarning("GGL: " + this.gglCode + "/" + this.gglError);
                        });

                    this.mStateMachine.SwitchTo(this.StateSettingsWaitGGLPasswordSpecified);
                    break;
            }
        }

        /// <summary>
        /// On success the whole flow ends. On failure it shows the error text for gglCode and
        /// returns to password input, where the setting view is still open for another try.
        /// </summary>
        private void StateSettingsWaitGGLPasswordSpecified()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            GameSceneManager.Instance.StopUnderCommunication();

            if (result == true)
            {
                this.mStateMachine.SwitchTo(this.StateDone);
            }
            else if (result == false)
            {
                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(this.gglCode));
                this.mStateMachine.SwitchTo(this.StateSettingsInputPassword);
            }
        }

        /// <summary>
        /// Waits for the issued code. On failure it shows the error and returns to StateTop.
        /// </summary>
        private void StateSettingsWaitGGLTransferId()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            GameSceneManager.Instance.StopUnderCommunication();

            if (result == true)
            {
                // Drops events queued while the request was pending, such as an extra "settings"
                // click, so the new state does not read them.
                this.ClearEvents();

                // The setting view displays the issued code. Its submit callback stores both
                // password entries before enqueueing "set", so they are in place when
                // StateSettingsInputPassword dequeues it.
                var c = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", "setting");
                c.SetDataInheritingSettingMode(
                    this.gglMigrationCode,
                    (string id, string password, string passwordConfirm) =>
                    {
                        this.gglPassword1 = password;
                        this.gglPassword2 = passwordConfirm;
                        this.eventQueue.Enqueue("set");
                    },
                    () =>
                    {
                        this.eventQueue.Enqueue("cancel");
                    },
                    () =>
                    {
                        this.eventQueue.Enqueue("close");
                    });

                this.mStateMachine.SwitchTo(this.StateSettingsInputPassword);
            }
            else if (result == false)
            {
                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(this.gglCode));
                this.mStateMachine.SwitchTo(this.StateTop);
            }
        }

        private void StateStart()
        {
            this.mStateMachine.SwitchTo(this.StateTop);
        }

        /// <summary>
        /// Dispatches one main-menu event per Update. "settings" starts the code-issuing flow, and
        /// "close" finishes.
        /// </summary>
        private void StateTop()
        {
            // Cleared on every tick, so values left by an abandoned flow are gone before either
            // flow starts again.
            this.gglMigrationCode = null;
            this.gglPassword1 = null;
            this.gglPassword2 = null;

            if (this.eventQueue.Count == 0)
            {
                return;
            }

            var action = this.eventQueue.Dequeue();
            switch (action)
            {
                case "close":
                    this.mStateMachine.SwitchTo(this.StateDone);
                    break;

                case "settings":
                    this.mStateMachine.SwitchTo(this.StateSettings);
                    break;

                case "transfer":
                    {
                        this.ClearEvents();

                        // The execution view opens with empty fields. Its submit callback stores
                        // the entered code and password before enqueueing "confirm".
                        var c = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", "exec");
                        c.SetDataInheritingExecutionMode(
                            string.Empty,
                            string.Empty,
                            (string id, string password) =>
                            {
                                this.gglMigrationCode = id;
                                this.gglPassword1 = password;
                                this.eventQueue.Enqueue("confirm");
                            },
                            () =>
                            {
                                this.eventQueue.Enqueue("cancel");
                            },
                            () =>
                            {
                                this.eventQueue.Enqueue("close");
                            });

                        this.mStateMachine.SwitchTo(this.StateTransfer);
                    }
                    break;
            }
        }

        /// <summary>
        /// Handles the execution view. "confirm" needs a non-empty code. The password is checked
        /// and normalised only when it is non-empty, so an empty password goes to
        /// verifyMigrationCode unchanged. Each rejected input shows a message and stays in this
        /// state.
        /// </summary>
        private void StateTransfer()
        {
            if (this.eventQueue.Count == 0)
            {
                return;
            }

            var action = this.eventQueue.Dequeue();
            switch (action)
            {
                case "close":
                case "cancel":
                    this.mStateMachine.SwitchTo(this.StateDone);
                    break;

                case "confirm":
                    if (string.IsNullOrEmpty(this.gglMigrationCode))
                    {
                        UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code"));
                        return;
                    }

                    string validationError;
                    if (!string.IsNullOrEmpty(this.gglPassword1) && !this.ValidatePassword(this.gglPassword1, out validationError, out this.gglPassword1))
                    {
                        UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), validationError);
                        return;
                    }

                    GameSceneManager.Instance.PlayUnderCommunication(true);

                    this.gglSuccess = null;
                    GGLP.verifyMigrationCode(
                        this.gglMigrationCode,
                        this.gglPassword1,
                        (JalsatoGameLib.MigrationCodeVerifyResult result) =>
                        {
                            this.gglMigrationCodeVerifyResult = result;
                            this.gglSuccess = true;
                        },
                        (int code, string error) =>
                        {
                            this.gglCode = code;
                            this.gglError = error;
                            this.gglSuccess = false;

                            Debug.LogWarning("GGL: " + this.gglCode + "/" + this.gglError);
                        });

                    this.mStateMachine.SwitchTo(this.StateTransferWaitGGLConfirmationData);
                    break;
            }
        }

        /// <summary>
        /// Waits on the execConfirm view. "confirm" sends the stored verification result to
        /// requestMigration, and the success callback also sets the tutorial progress before the
        /// waiting state reacts.
        /// </summary>
        private void StateTransferConfirm()
        {
            if (this.eventQueue.Count == 0)
            {
                return;
            }

            var action = this.eventQueue.Dequeue();
            switch (action)
            {
                case "close":
                case "cancel":
                    this.mStateMachine.SwitchTo(this.StateDone);
                    break;

                case "confirm":
                    GameSceneManager.Instance.PlayUnderCommunication(true);

                    this.gglSuccess = null;
                    GGLP.requestMigration(
                        this.gglMigrationCodeVerifyResult,
                        () =>
                        {
                            this.gglSuccess = true;

                            Singleton<TutorialManager>.Instance.SetProgress((GameData.Player.BasicTutorial.Progress)this.tutorialProgress);
                        },
                        (int code, string error) =>
                        {
                            this.gglCode = code;
                            this.gglError = error;
                            this.gglSuccess = false;

                            Debug.LogWarning("GGL: " + this.gglCode + "/" + this.gglError);
                        });

                    this.mStateMachine.SwitchTo(this.StateTransferWaitGGLTransfer);
                    break;
            }
        }

        /// <summary>
        /// On failure it stops the indicator, shows the error and returns to StateTransfer for a
        /// new code. On success the indicator stays on while the source player's profile is
        /// fetched.
        /// </summary>
        private void StateTransferWaitGGLConfirmationData()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            if (result == false)
            {
                GameSceneManager.Instance.StopUnderCommunication();

                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(this.gglCode));
                this.mStateMachine.SwitchTo(this.StateTransfer);
            }
            else if (result == true)
            {
                // Reset so StateTransferWaitUserName waits for this response and not for an
                // earlier one.
                this.newUserNameSuccess = null;
                this.newUserName = null;

                var r = new ServerAPI.PlayerProfileGet();
                // sourceXUID is parsed as an integer player id for the profile lookup.
                r.request.targetPlayerId = int.Parse(this.gglMigrationCodeVerifyResult.sourceXUID);
                r.onReceiveResponse = ((ServerAPI.PlayerProfileGet.Response response) =>
                {
                    // The error is recorded first so the waiting state always sees a value. Name
                    // and tutorial progress are copied only when it is NONE.
                    this.newUserNameSuccess = response.error;
                    if (response.error != Jalsato.Service.Noraneco.ServerAPI.Error.NONE)
                    {
                        this.newUserName = null;
                        return;
                    }

                    // Player fields are read by parsing the response's json text again.
                    var arg = LitJson.JsonMapper.ToObject<ServerAPI.PlayerProfileGet.Response>(response.json);
                    this.newUserName = arg.player.name;
                    this.tutorialProgress = arg.player.basicTutorial;
                });

                CommunicationEngine.GetInstance().AddCommand(r);

                this.mStateMachine.SwitchTo(this.StateTransferWaitUserName);
            }
        }

        /// <summary>
        /// On success it resets GGLK authorization, sets DoAllLogins, saves the source tutorial
        /// progress, restarts, and then finishes. On failure it returns to StateTransferConfirm,
        /// where the next "confirm" retries with the same verification result.
        /// </summary>
        private void StateTransferWaitGGLTransfer()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            GameSceneManager.Instance.StopUnderCommunication();

            if (result == true)
            {
                GGLK.ResetAuthorization();
                Initialize.DoAllLogins = true;

                Singleton<TutorialManager>.Instance.SaveProgress((GameData.Player.BasicTutorial.Progress)this.tutorialProgress, null);

                NoranecoMain.Instance.Restart(false);

                this.mStateMachine.SwitchTo(this.StateDone);
            }
            else if (result == false)
            {
                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(this.gglCode));
                this.mStateMachine.SwitchTo(this.StateTransferConfirm);
            }
        }

        /// <summary>
        /// On a profile error it shows the message text for code 0 and goes back to StateTransfer.
        /// On NONE it gathers the current player's id, name and HC and the source player's id, name
        /// and HC for the confirmation view.
        /// </summary>
        private void StateTransferWaitUserName()
        {
            Jalsato.Service.Noraneco.ServerAPI.Error? result = this.newUserNameSuccess;
            if (!result.HasValue)
            {
                return;
            }

            GameSceneManager.Instance.StopUnderCommunication();

            if (result != Jalsato.Service.Noraneco.ServerAPI.Error.NONE)
            {
                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(0));
                this.mStateMachine.SwitchTo(this.StateTransfer);
            }
            else if (result == Jalsato.Service.Noraneco.ServerAPI.Error.NONE)
            {
                int userId = NoranecoMain.Instance.UserId;
                string userName = GameDataManager.Instance.player.name;
                int userCurrentHc = GameDataManager.Instance.player.hc.amount;

                int sourceUserId = int.Parse(this.gglMigrationCodeVerifyResult.sourceXUID);
                string sourceUserName = this.newUserName;
                // The source amount is the total of the verified balance. The current amount is
                // taken from local player data.
                int sourceUserCurrentHc = this.gglMigrationCodeVerifyResult.balance.getTotal();

                // Clears clicks made on the execution view while the requests ran, so they cannot
                // reach StateTransferConfirm.
                this.ClearEvents();

                var c = (ModalWindowLController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowL", "execConfirm");
                c.SetDataInheritingExecutionConfirmMode(
                    this.gglMigrationCode,
                    this.gglPassword1,
                    userId,
                    userName,
                    userCurrentHc,
                    sourceUserId,
                    sourceUserName,
                    sourceUserCurrentHc,
                    (string id, string password) =>
                    {
                        // The entered id and password are ignored here; the stored
                        // gglMigrationCodeVerifyResult is what gets sent.
                        this.eventQueue.Enqueue("confirm");
                    },
                    () =>
                    {
                        this.eventQueue.Enqueue("cancel");
                    },
                    () =>
                    {
                        this.eventQueue.Enqueue("close");
                    });

                this.mStateMachine.SwitchTo(this.StateTransferConfirm);
            }
        }
    }
}
