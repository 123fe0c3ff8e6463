/*
 * Plays the clear effect for a finished story part on the quest map. Preload disables the escape
 * key and loads the part's clear asset bundle, waiting until the loader reports every asset ready.
 * Execute then shows the map clear, waits for its callback, finishes the event and re-enables the
 * escape key.
 */
using System.Collections;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco {

public class ExpeditionPartClearEvent : UIEvent
{
    private Player.Part currentPart;
    public ExpeditionPartClearEvent (Player.Part part, int sceneBitFlag)
        : base((int)sceneBitFlag)
    {
        this.currentPart = part;
    }
	
	public override IEnumerator Preload ()
	{
        GameSceneManager.Instance.SetEnableEscapeKey(false);
        string[] assets = {
            UIUtility.GetStoryPartClearAssetBundlePath(string.Format("story_part_{0:D}", currentPart.masterStoryPart.id))
        };
        AssetLoader.LoadAssets(assets, AssetLoader.AssetType.NoBattle);
        while (!AssetLoader.allAssetsReady) {
            yield return null;
        }
	}

    public override void Execute () {
        UIEventManager.Instance.StartCoroutine (CoroutineExec ());
    }

    IEnumerator CoroutineExec ()
    {
        var isFinish = false;
        var questMap = UIManager.instance.GetView ("questMap") as QuestMapController;
        if (questMap != null) {
            questMap.ShowMapClear (currentPart.masterStoryPart.id, () => {
                isFinish = true;
            });
        } else {
            isFinish = true;
        }
        while (!isFinish) {
            yield return null;
        }
        SetFinish ();
        GameSceneManager.Instance.SetEnableEscapeKey(true);
    }
}

}
