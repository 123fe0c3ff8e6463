/*
 * Announces a newly unlocked expedition part in an OK-only modal window with a fixed title and a
 * message built from the part's localized title. A coroutine polls until OK is pressed, then
 * removes the modal and finishes the event.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using System.Collections;

namespace Jalsato.Service.Noraneco {

public class ExpeditionNewStageOpenEvent : UIEvent
{
    private Player.Part newPart;
    public ExpeditionNewStageOpenEvent (Player.Part newPart, int sceneBitFlag)
        : base((int)sceneBitFlag)
    {
        this.newPart = newPart;
    }
    
    public override void Execute () {
        UIEventManager.Instance.StartCoroutine (CoroutineExec ());
    }

    IEnumerator CoroutineExec ()
    {
        // モーダルウィンドウ生成
        var isFinish = false;
        var modal = UIManager.instance.AddView ("modalWindowS") as ModalWindowSController;
        modal.SetMessageOKMode ("遠征ステージ追加", string.Format ("{0}が解放されました", MasterText.Localize (newPart.masterStoryPart.partTitle)), "OK", CommonButtonWidget.CommonButtonType.Normal, () => {
            // Only the OK callback ends the wait; the second callback does nothing.
            isFinish = true;
        }, () => {
        });
        
        while (!isFinish) {
            yield return null;
        }

        UIManager.instance.RemoveView (modal);
        SetFinish ();
    }
}

}
