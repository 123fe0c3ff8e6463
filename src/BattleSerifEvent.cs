/*
 * Shows one in-play line of speech for a character in the battle serif view and finishes once the
 * view stops showing it. The coroutine handle is kept so SetFinish can stop it. SetFinish also
 * cancels the serif view, so finishing the event from outside ends both the wait and the message.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco {

/// <summary>
/// バトル シナリオ 会話
/// </summary>
public class BattleSerifEvent : UIEvent
{
    int characterId;
    string serifText;
    BattleCharaSerifController battleSerif;
    Coroutine coroutine;
    
    public BattleSerifEvent (int characterId, string serifText)
        : base((int)SceneBitFlag.Battle)
    {
        this.characterId = characterId;
        this.serifText = serifText;
    }

	public override void SetFinish ()
	{
        // The running coroutine is stopped here.
        if (coroutine != null) {
            UIEventManager.Instance.StopCoroutine (coroutine);
        }
		if (battleSerif != null) {
            battleSerif.Cancel ();
        }
		base.SetFinish ();
	}

    public override void Execute ()
    {
        coroutine = UIEventManager.Instance.StartCoroutine (CoroutineExec ());
    }

    IEnumerator CoroutineExec ()
    {
        battleSerif = UIManager.instance.GetView ("battleCharaSerif") as BattleCharaSerifController;
        if (battleSerif == null) {
            Debug.LogWarning ("battleCharaSerifController not found");
            yield break;
        }

        battleSerif.ShowMessageInPlay (characterId, serifText);
        
        // Polled once per frame, so the view alone decides how long the line stays up.
        while(battleSerif.IsShowInPlay()) {
            yield return null;
        }
        battleSerif.Hide ();

        SetFinish ();
    }
}

}
