/*
 * Plays a battle conversation of one dialogue type through a storyboard view, then hides the view
 * and finishes the event. The view is added in the constructor, before Execute runs. Execute
 * finishes at once when the story collection has no dialogue of that type. Otherwise it sets up,
 * loads and shows the storyboard, and only the storyboard's completion callback finishes the event
 * and calls onFinishDialogues.
 */
using System;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco {
/// <summary>
/// バトル シナリオ 会話
/// </summary>
public class BattleDialogueEvent : UIEvent
{
    private StoryCollection storyCollection;
    private StoryboardController storyboardController;
    private StoryCommands.DialogueType dialogueType;
    private System.Action onFinishDialogues;
    private bool isFirstTime;

    public BattleDialogueEvent(StoryCollection storyCollection, StoryCommands.DialogueType type, System.Action onFinishDialogues, bool isFirstTime)
        : base((int)SceneBitFlag.Battle)
    {
        this.storyCollection = storyCollection;
        this.dialogueType = type;
        this.onFinishDialogues = onFinishDialogues;
        this.isFirstTime = isFirstTime;
        this.storyboardController = UIManager.instance.AddView("Storyboard") as StoryboardController;
    }

    public override void Execute()
    {
        if (!storyCollection.ContainsDialogue(dialogueType)) {
            SetFinish();
        } else {
            // A first-time play marks the story as unseen; a replay marks it as seen.
            storyboardController.isStorySeen = !isFirstTime;
            storyboardController.Setup(storyCollection, dialogueType, false, () => {
                // フェードアウトで閉じる
                storyboardController.FadeSelf(0f, 0.1f, () => {
                    storyboardController.gameObject.SetActive(false);
                    // SetFinish runs before onFinishDialogues, so the event is already done when
                    // the caller's callback runs.
                    SetFinish();
                    onFinishDialogues();
                });
            });
            storyboardController.LoadFrame(true);
            storyboardController.Show();
        }
    }
}

}
