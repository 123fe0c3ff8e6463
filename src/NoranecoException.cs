/*
 * An application exception that carries a log string and the autoClose and delay values given at
 * construction; the base message joins message and log with "/".
 */
using System;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// RM共通Exception
    /// </summary>
    public class NoranecoException : ApplicationException, IAppException
    {
        public bool autoClose { get; protected set; }
        public string log
        {
            get;
            protected set;
        }
        public float delay
        {
            get;
            protected set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="message">エラーメッセージ</param>
        public NoranecoException(string message, bool autoClose = false, float delay = 0f)
            : this(message, string.Empty, autoClose, delay)
        {
        }
        /// <summary>
        /// Example: ("Timeout", "code 5") gives the message "Timeout/code 5". The one-string
        /// constructor passes an empty log, which gives "Timeout/".
        /// </summary>
        public NoranecoException(string message, string log, bool autoClose = false, float delay = 0f)
            : base(message + "/" + log)
        {
            this.autoClose = autoClose;
            this.log = log;
            this.delay = delay;
        }
    }
}
