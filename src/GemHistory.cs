/*
 * Shows a paged list of gem transactions in a modal. It first runs a GemUpdate to completion to
 * refresh the balance, then queries history for the current page and builds the view. After that,
 * "prev", "next" and "update" events query again and redraw the same view. Any failure shows a
 * message and closes everything, and Update must be called until exited is true.
 */
namespace Jalsato.Service.Noraneco {
    public class GemHistory {
        public System.Collections.Generic.Queue<string> eventQueue;

        /// <summary>
        /// Entries per page. The query offset is page times 5, so page 2 asks for entries 10 to 14.
        /// </summary>
        private const int PAGE_SIZE = 5;

        private GemUpdate gemUpdate = null;

        private ModalWindowMController controller = null;

        private bool? gglSuccess = null;
        private JalsatoGameLib.TransactionHistory gglTransactionHistory = null;
        /// <summary>
        /// Code from the last failed history query. A GemUpdate failure is reported through that
        /// object's own gglCode.
        /// </summary>
        public int gglCode { get; private set; }
        public string gglError { get; private set; }

        /// <summary>
        /// Zero-based. "prev" stops it at 0, and "next" increases it with no upper bound checked
        /// here.
        /// </summary>
        private int page = 0;

        private Jalsato.Ville.StateMachine mStateMachine;

        public GemHistory()
        {
            this.eventQueue = new System.Collections.Generic.Queue<string>();

            this.initState();
        }

        public void Update()
        {
            this.execState();
        }

        private void ClearEvents()
        {
            this.eventQueue.Clear();
        }

        public bool exited
        {
            get
            {
                return this.mStateMachine.Exited;
            }
        }

        private void initState()
        {
            this.mStateMachine = new Jalsato.Ville.StateMachine("GemHistory");
            this.mStateMachine.Spawn(this.StateStart);
        }

        private void execState()
        {
            this.mStateMachine.Exec();
        }

        /// <summary>
        /// Takes one event per Update. Page changes, and "update", all query again. "prev" on page
        /// 0 keeps page 0 and still reloads it.
        /// </summary>
        private void StateDisplayTransactionHistory()
        {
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

                case "update":
                    this.mStateMachine.SwitchTo(this.StateGGLPQueryTransactionHistory);
                    break;

                case "prev":
                case "next":
                    if (action == "prev")
                    {
                        this.page = this.page > 0 ? this.page - 1 : 0;
                    }
                    else if (action == "next")
                    {
                        this.page = this.page + 1;
                    }

                    this.mStateMachine.SwitchTo(this.StateGGLPQueryTransactionHistory);
                    break;
            }
        }

        /// <summary>
        /// Stops the indicator and closes the modal if it was ever created, then exits the machine.
        /// </summary>
        private void StateDone()
        {
            GameSceneManager.Instance.StopUnderCommunication();

            if (this.controller != null)
            {
                this.controller.Close();
            }

            this.mStateMachine.Exit();
        }

        private void StateError()
        {
            this.mStateMachine.SwitchTo(this.StateDone);
        }

        private void StateGGLPQueryTransactionHistory()
        {
            GameSceneManager.Instance.PlayUnderCommunication(true);

            this.gglSuccess = null;
            // The offset and count arguments come last, after the two callbacks.
            GGLP.queryTransactionHistory(
                (JalsatoGameLib.TransactionHistory history) =>
                {
                    this.gglSuccess = true;
                    this.gglTransactionHistory = history;
                },
                (int code, string error) =>
                {
                    this.gglCode = code;
                    this.gglError = error;
                    this.gglSuccess = false;
                },
                this.page * GemHistory.PAGE_SIZE,
                GemHistory.PAGE_SIZE);

            this.mStateMachine.SwitchTo(this.StateWaitGGLPQueryTransactionHistory);
        }

        private void StateGemUpdate()
        {
            GameSceneManager.Instance.PlayUnderCommunication(true);

            this.gemUpdate = new GemUpdate();
            this.mStateMachine.SwitchTo(this.StateWaitGemUpdate);
        }

        private void StateStart()
        {
            this.mStateMachine.SwitchTo(this.StateGemUpdate);
        }

        /// <summary>
        /// The modal is created on the first successful query and reused afterwards. Events are
        /// cleared so clicks made during the query are not replayed.
        /// </summary>
        private void StateWaitGGLPQueryTransactionHistory()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            GameSceneManager.Instance.StopUnderCommunication();

            if (result == true)
            {
                this.ClearEvents();

                if (this.controller == null)
                {
                    this.controller = (ModalWindowMController)Common.UIManager.instance.AddView("modalWindowM");
                    this.controller.SetHcUsageHistoryMode(this);
                }

                // The balance comes from the GemUpdate that ran at start, so later reloads redraw
                // history against that same balance.
                this.controller.hcUsageHistoryWidget.SetBalance(this.gemUpdate.getCharge(), this.gemUpdate.getFree());
                this.controller.hcUsageHistoryWidget.BuildHistory(this.page, this.gglTransactionHistory);

                this.mStateMachine.SwitchTo(this.StateDisplayTransactionHistory);
            }
            else if (result == false)
            {
                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(this.gglCode));
                this.mStateMachine.SwitchTo(this.StateError);
            }
        }

        /// <summary>
        /// Runs the child GemUpdate one step per Update inside this machine. The indicator stays on
        /// until the child exits, then its success decides between error and the history query.
        /// </summary>
        private void StateWaitGemUpdate()
        {
            this.gemUpdate.Update();
            if (!this.gemUpdate.exited)
            {
                return;
            }

            GameSceneManager.Instance.StopUnderCommunication();

            if (!this.gemUpdate.success)
            {
                UIUtility.ShowMessage(Jalsato.Service.Noraneco.Master.MasterText.Localize("ggl_pa_migration_wrong_code_title"), GGL.GetGGLErrorString(this.gemUpdate.gglCode));
                this.mStateMachine.SwitchTo(this.StateError);
            }
            else if (this.gemUpdate.success)
            {
                this.mStateMachine.SwitchTo(this.StateGGLPQueryTransactionHistory);
            }
        }
    }
}
