/*
 * Shows master-data tips in modal windows: L layout first, then M. It then records the
 * advanced-tutorial progress tied to those tips. Tips come from a tips type, or from a single tip
 * id when the type is Id. CreateTipsList keeps elements whose tip id maps to a progress that is
 * not yet done; forceFlag bypasses both checks and also skips recording. Preload builds the list
 * and loads one sprite per distinct bundle id into spriteCache. ShowTips rebuilds the list at run
 * time, loads sprites itself if Preload did not finish, shows each window in turn, then records
 * progress, finishes, and calls onComplete.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Service.Noraneco.GameData;
using Master=Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Common;
using System.IO;

namespace Jalsato.Service.Noraneco
{
	public class TutorialTipsEvent : UIEvent
	{
		private Master.Tips.Type tipsType;
		private int tipsId;

		private System.Collections.Generic.List<Master.Tips.Element> modalMTipsList;
		private System.Collections.Generic.List<Master.Tips.Element> modalLTipsList;
		private System.Collections.Generic.Dictionary<int, Sprite> spriteCache;
		private bool forceFlag;
		private System.Action onComplete;

		/// <summary>
		/// Set only at the end of a completed sprite load. ShowTips checks it to avoid loading
		/// twice.
		/// </summary>
		private bool preloaded = false;

		public TutorialTipsEvent(int sceneBitFlag, Master.Tips.Type tipsType, bool forceFlag = false) : base(sceneBitFlag, EventType.Cancellable)
		{
			this.forceFlag = forceFlag;
			this.tipsType = tipsType;
		}

		public TutorialTipsEvent(int sceneBitFlag, int tipsId, bool forceFlag = false) : base(sceneBitFlag, EventType.Cancellable)
		{
			this.tipsId = tipsId;
			this.forceFlag = forceFlag;
		}

		public override IEnumerator Preload()
		{
			// This list only drives sprite loading. ShowTips builds the list again, so what is
			// shown follows progress at execution time.
			var tipsList = CreateTipsList();
			yield return PreloadSprite(tipsList);
		}

		public override void Execute()
		{
			// UIEvent is not a MonoBehaviour, so the coroutine is hosted on UIEventManager.
			// base.Execute fires onStart right away, before any window opens.
			SingletonMonoBehaviour<UIEventManager>.Instance.StartCoroutine(ShowTips());
			base.Execute();
		}

		public void SetOnComplete(System.Action action)
		{
			this.onComplete = action;
		}

		private void SeparateTips(System.Collections.Generic.List<Master.Tips.Element> list, System.Collections.Generic.List<Master.Tips.Element> modalMList, System.Collections.Generic.List<Master.Tips.Element> modalLList)
		{
			if (list == null)
				return;

			foreach (var tips in list)
			{
				// Elements whose layout is neither M nor L are never shown, yet DoProgress still
				// records them because it uses the full list.
				switch(tips.layout)
				{
				case(int)TutorialManager.LayoutType.M:
					modalMList.Add(tips);
					break;
				case(int)TutorialManager.LayoutType.L:
					modalLList.Add(tips);
					break;
				}
			}
		}

		private IEnumerator PreloadSprite(System.Collections.Generic.List<Master.Tips.Element> list)
		{
			if (list == null)
				yield break;
			
			if (spriteCache == null)
				spriteCache = new System.Collections.Generic.Dictionary<int, Sprite>();
			// Cleared on each load so the cache only holds sprites for the latest list.
			spriteCache.Clear();

			int cnt = list.Count;

			System.Collections.Generic.List<int> idList = new System.Collections.Generic.List<int>();
			System.Collections.Generic.List<string> pathList = new System.Collections.Generic.List<string>();

			for(int i=0;i<cnt;i++)
			{
				Master.Tips.Element masterTips = list[i];
				// Elements with a zero tip id or bundle id get no sprite.
				if (masterTips.tipId == 0 || masterTips.assetbundleId == 0)
					continue;
				string resourceName = string.Format("tips_{0}", masterTips.assetbundleId);
				string assetPath = UIUtility.GetTipsAssetBundlePath(resourceName);
				// Repeated bundle ids are skipped so idList and pathList stay parallel, one entry
				// per bundle. For example, bundle ids 3, 3, 5 give idList [3, 5] and two paths.
				if (idList.Contains(masterTips.assetbundleId) == true)
					continue;
				idList.Add(masterTips.assetbundleId);
				pathList.Add(assetPath);					
			}

			string[] pathes = pathList.ToArray();
			AssetLoader.LoadAssets(pathes);

			while (!AssetLoader.allAssetsReady)
				yield return null;

			cnt = pathList.Count;
			for(int i=0;i<cnt;i++)
			{
				string bundlePath = pathList[i];
				int bundleId = idList[i];
				// The sprite is looked up by the bundle file's base name. For example, a resource
				// named tips_12 must contain a sprite with that name.
				string spritePath = System.IO.Path.GetFileNameWithoutExtension(bundlePath);
				string loadPath = bundlePath;

				Sprite sprt = AssetLoader.GetLoadedSprite(loadPath, spritePath);
				if (sprt == null)
				{
					Debug.LogError("Sprite: cannot load " + loadPath + "/" + spritePath);
					continue;
				}
				if (!spriteCache.ContainsKey(bundleId))
					spriteCache.Add(bundleId, sprt);
			}

			// Bundles are unloaded once sprites are taken. The cache is keyed by bundle id.
			AssetLoader.UnloadAssets(pathes);

			preloaded = true;
		}

		private System.Collections.Generic.List<Master.Tips.Element> CreateTipsList()
		{
			System.Collections.Generic.List<Master.Tips.Element> _list;
			if (tipsType != Master.Tips.Type.Id)
				_list = Master.MasterTips.GetByTipsType(tipsType);
			else
				_list = Master.MasterTips.GetByTipsId(tipsId);

			if (_list == null || _list.Count <= 0)
			{
				Debug.LogWarning("not found tips : tips type = " + tipsType);
				return null;
			}
			Master.Tips.Element element = null;

			var tipsList = new System.Collections.Generic.List<Master.Tips.Element>();

			int cnt = _list.Count;

			// Only a placeholder for the out parameter. With forceFlag it is never read.
			Player.AdvancedTutorial.Progress progress = Player.AdvancedTutorial.Progress.Tutorial01;
			for(int i=0;i<cnt;i++)
			{	
				element = _list[i];
				// forceFlagがtrueの場合、自動進行を無視して、直接progressを用いて取得する
				// tipsに直でidを記入したかったが、tipsTypeによって表示順序を変える必要がある場合を考慮してるので気を付けて
				if (forceFlag || Singleton<TutorialManager>.Instance.TryGetAdvanceTutorialProgress(element.tipId, out progress))
				{
					if (forceFlag || !GameDataManager.Instance.player.advancedTutorial.IsDone(progress))
					{
						tipsList.Add(element);
					}
				}
			}

			// An empty filtered list is treated like a missing one, so ShowTips finishes without
			// opening a window.
			if (tipsList.Count <= 0)
			{
				return null;
			}

			return tipsList;
		}

		private IEnumerator ShowTips()
		{
			// Escape is disabled while the list is built and sprites load, and re-enabled before
			// the windows open.
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			var tipsList = CreateTipsList();
			if (tipsList == null)
			{
				SetFinish();
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
				yield break;
			}

			modalMTipsList = new System.Collections.Generic.List<Master.Tips.Element>();
			modalLTipsList = new System.Collections.Generic.List<Master.Tips.Element>();

			SeparateTips(tipsList, modalMTipsList, modalLTipsList);

			if (!preloaded)
			{
				// A sprite load that happens here is wrapped in the
				// PlayUnderCommunication/StopUnderCommunication pair.
				SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
				yield return SingletonMonoBehaviour<UIEventManager>.Instance.StartCoroutine(PreloadSprite(tipsList));
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			}
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			bool isFinish = false;

			if (modalLTipsList.Count > 0)
			{
				var window = (ModalWindowLController)UIManager.instance.AddView(ModalWindowLVC.CLASS_NAME, "tips");
				window.SetTipsMode(modalLTipsList, spriteCache, () => 
				{
					isFinish = true;
				});
			}
			else
			{
				isFinish = true;
			}

			// The M window opens only after the L window reports it is done.
			while(!isFinish)
				yield return null;

			if (modalMTipsList.Count > 0)
			{
				var window = (ModalWindowMController)UIManager.instance.AddView(ModalWindowMVC.CLASS_NAME);

				// The flag is reset only when an M window actually opens. Otherwise it is still
				// true from the L step.
				isFinish = false;
				window.SetTipsMode(modalMTipsList, spriteCache, () =>
				{
					isFinish = true;
				});
			}
			else
			{
				isFinish = true;
			}

			while(!isFinish)
				yield return null;

			// Progress is recorded before SetFinish. onComplete runs last.
			DoProgress(tipsList);
			SetFinish();
			if (onComplete != null)
				onComplete();
		}

		private void DoProgress(System.Collections.Generic.List<Master.Tips.Element> tipsList)
		{
			// Forced showings record no progress.
			if (forceFlag == true)
				return;
			
			int cnt = tipsList.Count;
			Master.Tips.Element element = null;

			System.Collections.Generic.List<int> progressedIdList = new System.Collections.Generic.List<int>();
			int tipId = 0;
			Player.AdvancedTutorial.Progress progress = Player.AdvancedTutorial.Progress.Tutorial01;
			for(int i=0;i<cnt;i++)
			{
				element = tipsList[i];
				tipId = element.tipId;
				// Each tip id advances progress at most once, even if the list repeats it. Ids
				// with no mapped progress are skipped.
				if (progressedIdList.Contains(tipId) == false
					 && Singleton<TutorialManager>.Instance.TryGetAdvanceTutorialProgress(tipId, out progress))
				{
					GameDataManager.Instance.player.advancedTutorial.DoProgress(progress);
					progressedIdList.Add(tipId);
				}
			}
		}
    }
}
