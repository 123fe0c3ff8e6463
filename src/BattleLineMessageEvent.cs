/*
 * Shows a battle event message taken from the game event master, formatted with an optional value.
 * The event stays open for at least three seconds and until the message widget reports it has
 * ended. Execute only starts a coroutine on the event manager, and that coroutine finishes at once
 * if no battle view is present. SetFinish also cancels the message widget, so finishing early
 * stops a message still on screen.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using static Jalsato.Service.Noraneco.NoranecoPlugin;
using GameEvent = Jalsato.Service.Noraneco.NoranecoPlugin.GameEvent;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// メッセージ表示
/// </summary>
public class BattleLineMessageEvent : UIEvent
{
    GameEvent gameEvent;
    int gameEventValue;
    BattleEventMessageWidget eventMessage;
    
    public BattleLineMessageEvent (GameEvent gameEvent, int gameEventValue = 0)
        : base((int)SceneBitFlag.Battle)
    {
        this.gameEvent = gameEvent;
        this.gameEventValue = gameEventValue;
    }

    public override void SetFinish ()
    {
        if (eventMessage != null) {
            eventMessage.Cancel ();
        }
        base.SetFinish ();
    }

    public override void Execute ()
    {
        UIEventManager.Instance.StartCoroutine (CoroutineExec ());
    }

    IEnumerator CoroutineExec ()
    {
        var battleController = UIManager.instance.GetView("battle") as BattleController;
        if (battleController == null) {
            SetFinish();
            yield break;
        }
        eventMessage = battleController.battleEventMessage;

        // A game event missing from the master shows no message, yet the coroutine still waits
        // three seconds and for the widget's end flag.
        var gameEvent = Master.GameEvent.Get((int)this.gameEvent);
        if (gameEvent != null) {
            // The localized text is a format string whose {0} receives gameEventValue, which
            // defaults to 0.
            eventMessage.ShowMessage (string.Format(MasterText.Localize(gameEvent.text), gameEventValue));

            // カウントのGameEventだったら表示
            if (gameEvent.id == 101) {
                battleController.battleAnnouncementCounter.num = gameEventValue;
                battleController.battleAnnouncementCounter.OnShowAnimation();
            }
        }
        
        yield return new WaitForSeconds (3);
        
        while(!eventMessage.isEnd) {
            yield return null;
        }
        battleController.battleEventMessage.isEnd = true;
        
        SetFinish ();
    }
}

}
