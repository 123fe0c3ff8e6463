using System;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// Data inheriting top: one button issues a code for this account, the other moves an account
    /// here with a code. The window stays open; the caller opens the next step.
    /// </summary>
    public class ModalWindowLDataInheritingWidget : Widget
    {
        public CommonButtonWidget setting;
        public CommonButtonWidget execution;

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

        public void Init(Action onSetting, Action onExec)
        {
            setting.button.onUpAction = () => { if (onSetting != null) onSetting(); };
            execution.button.onUpAction = () => { if (onExec != null) onExec(); };
        }
    }
}
