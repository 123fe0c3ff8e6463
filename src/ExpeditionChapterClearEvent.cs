/*
 * Plays the chapter clear animation on the expedition map. Preload turns off the escape key and
 * prepares the animation. Execute starts a coroutine that disables the common frame, runs the
 * animation and waits for its callback, then enables the frame again, finishes the event and turns
 * the escape key back on. The escape key therefore stays off from Preload until the animation
 * ends.
 */
using System.Collections;
using UnityEngine;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco {
public class ExpeditionChapterClearEvent : UIEvent
{
    /// <summary>
    /// Holds the constructor's second argument; both methods look it up as a story episode and pass
    /// that episode's chapter id to the map.
    /// </summary>
    private int masterStoryEpisodeId;
	public ExpeditionChapterClearEvent (int sceneBitFlag, int masterStoryChapterId)
        : base((int)sceneBitFlag)
    {
        this.masterStoryEpisodeId = masterStoryChapterId;
	}
	
	public override IEnumerator Preload ()
	{
        GameSceneManager.Instance.SetEnableEscapeKey(false);
        var map = UIManager.instance.GetView("expeditionMap3D") as ExpeditionMap3DController;
        // Preparing is skipped when the map view is missing; CoroutineExec then finishes at
        // once.
        if (map != null) {

            var currentStoryEpisode = StoryEpisode.Get(masterStoryEpisodeId);
            map.PrepareStageClearAnimation(currentStoryEpisode.masterStoryChapterId);
        }
		yield return base.Preload();
	}

    public override void Execute ()
    {
        UIEventManager.Instance.StartCoroutine(CoroutineExec());
    }

    private IEnumerator CoroutineExec ()
    {
        // Set by the map's completion callback; the loop below polls it each frame.
        var isFinish = false;

        var commonFrame = UIManager.instance.GetView("commonFrame") as CommonFrameController;
        if (commonFrame != null) {
            commonFrame.Disable();
        }
        var map = UIManager.instance.GetView("expeditionMap3D") as ExpeditionMap3DController;
        if (map != null) {
            var currentStoryEpisode = StoryEpisode.Get(masterStoryEpisodeId);
            map.OnStageClearAnimation(currentStoryEpisode.masterStoryChapterId, 0, () =>
            {
                isFinish = true;
            });
        } else {
            // With no expedition map the event finishes right away instead of waiting forever.
            isFinish = true;
        }

        while (!isFinish) {
            yield return null;
        }

        if (commonFrame != null) {
            commonFrame.Enable();
        }

        SetFinish();
        GameSceneManager.Instance.SetEnableEscapeKey(true);
    }
}

}
