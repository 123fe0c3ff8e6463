using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Takes the inheriting id and password of the account to move here.
    /// </summary>
    public class ModalWindowLDataInheritingExecutionWidget : Widget
    {
        public InputField inheritingId;
        public InputField password;
        public CommonButtonWidget ok;
        public CommonButtonWidget cancel;

        /// <summary>
        /// アニメーション：出現演出
        /// </summary>
        public void OnEntryAnimation()
        {
            GetComponent<Animator>().Play("ShowStart");
        }

        /// <summary>
        /// アニメーション：消失演出
        /// </summary>
        public void OnExitAnimation()
        {
            GetComponent<Animator>().Play("HideStart");
        }

        /// <summary>
        /// The fields start with the given values; onDecide gets what they hold when OK is pressed.
        /// </summary>
        public void Init(string inheritingIdStr, string password, Action<string, string> onDecide, Action onCancel)
        {
            inheritingId.text = inheritingIdStr;
            this.password.text = password;
            ok.button.onUpAction = () => { if (onDecide != null) onDecide(inheritingId.text, this.password.text); };
            cancel.button.onUpAction = () => { if (onCancel != null) onCancel(); };
        }
    }
}
