/*
 * Shows the login bonus view with the given bonus data stack and the background and character
 * sprite dictionaries. The view receives SetFinish as its callback, so the event ends only when
 * the view reports it is done.
 */
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    /// <summary>
    /// ログインボーナスイベント.
    /// </summary>
    public class LoginBonusEvent : UIEvent
    {
        /// <summary>
        /// Handed to the view as is; this class neither pushes nor pops it.
        /// </summary>
        Stack<LoginBonus.LoginBonusData> loginBonusStack;
        Dictionary<string, Sprite> loginBonusBgDict;
        Dictionary<string, Sprite> loginBonusCharaDict;

        public LoginBonusEvent(int sceneBitFlag, Stack<LoginBonus.LoginBonusData> loginBonusStack, Dictionary<string, Sprite> loginBonusBgDict, Dictionary<string, Sprite> loginBonusCharaDict)
        : base(sceneBitFlag, EventType.Cancellable)
        {
            this.loginBonusStack = loginBonusStack;
            this.loginBonusBgDict = loginBonusBgDict;
            this.loginBonusCharaDict = loginBonusCharaDict;
        }

        public override void Execute()
        {
            LoginBonusController loginBonus = Jalsato.Service.Common.UIManager.instance.AddView("loginBonus") as LoginBonusController;
            loginBonus.Init(loginBonusBgDict, loginBonusCharaDict, loginBonusStack, SetFinish);
        }
    }
}
