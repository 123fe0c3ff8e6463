/*
 * Refreshes the player's gem balance through GGLP. It confirms pending purchase transactions and
 * restores an unfinished order if one is reported, then queries the balance and stores its total
 * in player data. Callers call Update until exited, then read success, gglCode, getCharge and
 * getFree.
 */
namespace Jalsato.Service.Noraneco {
    public class GemUpdate {
        /// <summary>
        /// Shared pending/true/false result for whichever GGLP call is running; each request state
        /// resets it to null first.
        /// </summary>
        private bool? gglSuccess = null;
        private bool gglHasUnfinishedOrder = false;
        private JalsatoGameLib.Balance gglBalance = null;
        public int gglCode { get; private set; }
        public string gglError { get; private set; }
        /// <summary>
        /// Set true in StateStart and made false only by StateError.
        /// </summary>
        public bool success { get; private set; }

        private Jalsato.Ville.StateMachine mStateMachine;

        public GemUpdate()
        {
            this.initState();
        }

        /// <summary>
        /// Returns 0 until a balance query has succeeded; getFree follows the same rule.
        /// </summary>
        public int getCharge()
        {
            if (this.gglBalance != null)
            {
                return this.gglBalance.getCharge();
            }
            else
            {
                return 0;
            }
        }

        public int getFree()
        {
            if (this.gglBalance != null)
            {
                return this.gglBalance.getFree();
            }
            else
            {
                return 0;
            }
        }

        public void Update()
        {
            this.execState();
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
            this.mStateMachine = new Jalsato.Ville.StateMachine("GemUpdate");
            this.mStateMachine.Spawn(this.StateStart);
        }

        private void execState()
        {
            this.mStateMachine.Exec();
        }

        private void StateDone()
        {
            this.mStateMachine.Exit();
        }

        private void StateError()
        {
            this.success = false;
            this.mStateMachine.SwitchTo(this.StateDone);
        }

        /// <summary>
        /// First step. The callback reports whether an unfinished order exists, which chooses
        /// between restoring it and going straight to the balance query.
        /// </summary>
        private void StateGGLPConfirmPurchaseTransaction()
        {
            this.gglSuccess = null;
            GGLP.confirmPurchaseTransaction(
                (bool hasUnfinishedOrder) =>
                {
                    this.gglHasUnfinishedOrder = hasUnfinishedOrder;
                    this.gglSuccess = true;
                },
                (int code, string error) =>
                {
                    this.gglCode = code;
                    this.gglError = error;
                    this.gglSuccess = false;
                });

            this.mStateMachine.SwitchTo(this.StateWaitGGLPConfirmPurchaseTransaction);
        }

        private void StateGGLPQueryBalance()
        {
            this.gglSuccess = null;
            // The final argument -1 is passed as given.
            GGLP.queryBalance(
                (JalsatoGameLib.Balance balance) =>
                {
                    this.gglBalance = balance;
                    this.gglSuccess = true;
                },
                (int code, string error) =>
                {
                    this.gglCode = code;
                    this.gglError = error;
                    this.gglSuccess = false;
                },
                -1);

            this.mStateMachine.SwitchTo(this.StateWaitGGLPQueryBalance);
        }

        private void StateGGLPRestoreOrder()
        {
            this.gglSuccess = null;
            GGLP.restoreOrder(
                () =>
                {
                    this.gglSuccess = true;
                },
                (int code, string error) =>
                {
                    this.gglCode = code;
                    this.gglError = error;
                    this.gglSuccess = false;
                });

            this.mStateMachine.SwitchTo(this.StateWaitGGLPRestoreOrder);
        }

        private void StateStart()
        {
            this.success = true;
            this.mStateMachine.SwitchTo(this.StateGGLPConfirmPurchaseTransaction);
        }

        /// <summary>
        /// A failure goes to StateError. A success goes to the balance query when no order is
        /// unfinished, or to restoreOrder when one is.
        /// </summary>
        private void StateWaitGGLPConfirmPurchaseTransaction()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            if (result == false)
            {
                this.mStateMachine.SwitchTo(this.StateError);
            }
            else if (result == true && !this.gglHasUnfinishedOrder)
            {
                this.mStateMachine.SwitchTo(this.StateGGLPQueryBalance);
            }
            else if (result == true && this.gglHasUnfinishedOrder)
            {
                this.mStateMachine.SwitchTo(this.StateGGLPRestoreOrder);
            }
        }

        private void StateWaitGGLPQueryBalance()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            if (result == true)
            {
                // Only the balance total is written to player data. The charge and free parts stay
                // available through getCharge and getFree.
                GameDataManager.Instance.player.UpdateHc(this.gglBalance.getTotal());
                this.mStateMachine.SwitchTo(this.StateDone);
            }
            else if (result == false)
            {
                this.mStateMachine.SwitchTo(this.StateError);
            }
        }

        /// <summary>
        /// A restore failure with code 17000 continues to the balance query just like success. Any
        /// other failure code ends in StateError.
        /// </summary>
        private void StateWaitGGLPRestoreOrder()
        {
            bool? result = this.gglSuccess;
            if (!result.HasValue)
            {
                return;
            }

            if (result == false && this.gglCode != 17000)
            {
                this.mStateMachine.SwitchTo(this.StateError);
            }
            else if (result == true || (result == false && this.gglCode == 17000))
            {
                this.mStateMachine.SwitchTo(this.StateGGLPQueryBalance);
            }
        }
    }
}
