using System;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Shows the issued inheriting id and takes the password twice.
    /// </summary>
    public class ModalWindowLDataInheritingSettingWidget : Widget
    {
        public UIText inheritingIdValue;
        public InputField password;
        public InputField passwordConfirm;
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
        /// onDecide gets the id, the password and its confirmation as typed; the caller checks them.
        /// </summary>
        public void Init(string inheritingId, Action onCancel, Action<string, string, string> onDecide)
        {
            inheritingIdValue.text = inheritingId;
            password.text = string.Empty;
            passwordConfirm.text = string.Empty;
            ok.button.onUpAction = () => { if (onDecide != null) onDecide(inheritingId, password.text, passwordConfirm.text); };
            cancel.button.onUpAction = () => { if (onCancel != null) onCancel(); };
        }
    }
}
