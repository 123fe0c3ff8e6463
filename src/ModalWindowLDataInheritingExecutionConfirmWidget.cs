using System;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Last check before inheriting: this device's account (before) and the account that replaces
    /// it (after), with their ids, names and gem counts.
    /// </summary>
    public class ModalWindowLDataInheritingExecutionConfirmWidget : Widget
    {
        public UIText beforePlayerIdValue;
        public UIText beforePlayerNameValue;
        public UIText beforeHcValue;
        public UIText afterPlayerIdValue;
        public UIText afterPlayerNameValue;
        public UIText afterHcValue;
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
        /// onDecide gets back the inheriting id and password given here, unchanged. A null callback
        /// leaves its button doing nothing, and each call replaces both buttons' actions.
        /// </summary>
        public void Init(string inheritingIdStr, string password, int beforePlayerId, string beforePlayerName, int beforeHcNum, int afterPlayerId, string afterPlayerName, int afterHcNum,
            Action<string, string> onDecide, Action onCancel)
        {
            beforePlayerIdValue.text = beforePlayerId.ToString();
            beforePlayerNameValue.text = beforePlayerName;
            // N0 adds the current culture's digit grouping and no decimals, so 1234567 shows as
            // 1,234,567 under an English or Japanese culture.
            beforeHcValue.text = beforeHcNum.ToString("N0");
            afterPlayerIdValue.text = afterPlayerId.ToString();
            afterPlayerNameValue.text = afterPlayerName;
            afterHcValue.text = afterHcNum.ToString("N0");
            ok.button.onUpAction = () => { if (onDecide != null) onDecide(inheritingIdStr, password); };
            cancel.button.onUpAction = () => { if (onCancel != null) onCancel(); };
        }
    }
}
