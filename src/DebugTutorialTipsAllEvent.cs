/*
 * Shows tips from the tips master in modal windows, for debugging. A tip is shown if forceFlag is
 * set, or if it has an advanced-tutorial progress bit that the player has not done yet. Execute
 * starts ShowTips on the UIEventManager coroutine host. ShowTips filters the tips and splits them
 * by layout into the modalM and modalL fields. It runs PreloadSprite under the under-communication
 * indicator, opens the modalL window, and opens the modalM window only after the first one reports
 * it is finished. DoProgress then marks the shown tips done unless forceFlag is set, and SetFinish
 * ends the event.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using Tips = Jalsato.Service.Noraneco.Master.Tips;
using CommonButtonType = Jalsato.Service.Noraneco.CommonButtonWidget.CommonButtonType;

namespace Jalsato.Service.Noraneco {
	
	public class DebugTutorialTipsAllEvent : UIEvent {

		/// <summary>
		/// Filled only by SeparateTips from the filtered list: this list goes to modalWindowM and
		/// the next to modalWindowL.
		/// </summary>
		private List<Tips.Element> modalMTipsList;
		private List<Tips.Element> modalLTipsList;
		/// <summary>
		/// Keyed by the id that PreloadSprite stores, which is each tip's assetbundleId; both modal
		/// windows receive this same dictionary.
		/// </summary>
		private Dictionary<int /* TipsId */, Sprite> spriteCache;

		// 進捗にかかわらずデバッグ用に強制表示するかどうか
		private bool forceFlag;

		public DebugTutorialTipsAllEvent(int sceneBitFlag, bool forceFlag = false) : base(sceneBitFlag, EventType.Cancellable) {
			this.forceFlag = forceFlag;
		}

		public override void Execute() {
			SingletonMonoBehaviour<UIEventManager>.Instance.StartCoroutine(ShowTips());
		}

		/// <summary>
		/// Tips whose layout is neither modalM nor modalL are dropped and never shown; a null list
		/// adds nothing.
		/// </summary>
		private void SeparateTips(List<Tips.Element> list, List<Tips.Element> modalMList, List<Tips.Element> modalLList) {
			if (list != null) {
				foreach (Tips.Element item in list) {
					if (item.layout == Tips.Layout.modalM) {
						modalMList.Add(item);
					} else if (item.layout == Tips.Layout.modalL) {
						modalLList.Add(item);
					}
				}
			}
		}

		/*
		 * 画像表示したときに表示されなかったので、画像を読み込んでおいて、とっておく
		 */
		private IEnumerator PreloadSprite(List<Tips.Element> list, Dictionary<int, Sprite> spriteDict) {
			if (spriteDict == null) {
				spriteDict = new Dictionary<int, Sprite>();
			}
			spriteDict.Clear();
			int cnt = list.Count;
			List<int> idList = new List<int>();
			List<string> pathList = new List<string>();
			for (int i = 0; i < cnt; i++) {
				Tips.Element masterTips = list[i];
				// Tips with a zero tipId or a zero assetbundleId get no sprite. Tips that share a
				// bundle load it once: bundle ids 3, 5, 3 give idList [3, 5] and two paths.
				if ((masterTips.tipId != 0) && (masterTips.assetbundleId != 0)) {
					string bundleName = string.Format("tips_{0}", masterTips.assetbundleId);
					string bundlePath = UIUtility.GetTipsAssetBundlePath(bundleName);
					if (idList.Contains(masterTips.assetbundleId)) {
						continue;
					}
					idList.Add(masterTips.assetbundleId);
					pathList.Add(bundlePath);
				}
			}
			// Load assetBundles
			AssetLoader.LoadAssets(pathList.ToArray(), AssetLoader.AssetType.None, false, 0);

			// Wait until all assetBundles have been downloaded.
			while (!AssetLoader.allAssetsReady) {
				yield return null;
			}
			// idList and pathList were filled in step, so index i pairs a bundle id with its
			// bundle path.
			cnt = pathList.Count;
			for (int i = 0; i < cnt; i++) {
				string bundlePath = pathList[i];
				int tipsId = idList[i];
				// The sprite inside each bundle is looked up by the bundle path's file name
				// without extension.
				string spriteName = Path.GetFileNameWithoutExtension(bundlePath);
				string loadOwner = bundlePath;
				Sprite sprite = AssetLoader.GetLoadedSprite(loadOwner, spriteName);
				if (sprite == null) {
					Debug.LogError("Sprite: cannot load " + loadOwner + "/" + spriteName);
					continue;
				}
				if (!spriteDict.ContainsKey(tipsId)) {
					spriteDict.Add(tipsId, sprite);
				}
				AssetLoader.UnloadAsset(loadOwner, spriteName);
			}
		}

		private IEnumerator ShowTips() {
			Dictionary<int, Jalsato.Service.Noraneco.Master.Tips.Element> tipsList = Tips.GetAll();
			// A missing or empty master ends the event at once, without showing a window.
			if ((tipsList == null) || (tipsList.Count <= 0)) {
				SetFinish();
				yield break;
			}
			Tips.Element tips = null;
			List<Tips.Element> tmp = new List<Tips.Element>();
			int id = 0;
			GameData.Player.AdvancedTutorial.Progress progressBit = GameData.Player.AdvancedTutorial.Progress.Tutorial01;
			// With forceFlag every tip passes. Otherwise TutorialManager must map the tipId to a
			// progress bit, and the player must not have done that bit yet.
			foreach (KeyValuePair<int /* id */ , Tips.Element> pair in tipsList) {
				tips = pair.Value;
				id = tips.tipId;
				// advanced_tutorialのマスタデータにあるのもののみを表示できる
				if ((forceFlag == true) || Singleton<TutorialManager>.Instance.TryGetAdvanceTutorialProgress(id, out progressBit)) {
					// 未達成のものを対象とする
					if ((forceFlag == true) || (GameDataManager.Instance.player.advancedTutorial.IsDone(progressBit) == false)) {
						// 表示
						tmp.Add(tips);
					}
				}
			}
			// If no tip passes the filter, the event ends without loading sprites or opening a
			// window.
			if (tmp.Count <= 0) {
				SetFinish();
				yield break;
			}
			modalMTipsList = new List<Tips.Element>();
			modalLTipsList = new List<Tips.Element>();
			spriteCache = new Dictionary<int, Sprite>();

			SeparateTips(tmp, modalMTipsList, modalLTipsList);
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication(true);
			// ShowTips waits here until every bundle is downloaded and its sprite is cached, so
			// both windows get the sprites before they open.
			yield return SingletonMonoBehaviour<UIEventManager>.Instance.StartCoroutine(PreloadSprite(tmp, spriteCache));
			SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
			bool isFinish = false;
			// The modalL window goes first. isFinish is set by its callback, or right away when
			// there are no modalL tips, so the loop below waits only while a window is open.
			if (modalLTipsList.Count > 0) {
				ModalWindowLController modalLWindow = (ModalWindowLController)UIManager.instance.AddView("modalWindowL");
				modalLWindow.SetTipsMode(modalLTipsList, spriteCache, () => {
					isFinish = true;
					return;
				});
			} else {
				isFinish = true;
			}
			while (!isFinish) {
				yield return null;
			}
			if (modalMTipsList.Count > 0) {
				ModalWindowMController modalWindow = (ModalWindowMController)UIManager.instance.AddView("modalWindowM");
				// isFinish is reset before the modalM window opens, so the second loop waits for
				// this window's own callback.
				isFinish = false;
				modalWindow.SetTipsMode(modalMTipsList, spriteCache, () => {
					isFinish = true;
					return;
				});
			} else {
				isFinish = true;
			}
			while (!isFinish) {
				yield return null;
			}
			// Progress is recorded only after both windows have reported they are finished.
			DoProgress(tmp);
			SetFinish();
		}

		/// <summary>
		/// Marks the progress bit done once for each distinct tipId, so these tips fail the filter
		/// next time. Tips with no mapped bit are skipped.
		/// </summary>
		private void DoProgress(List<Tips.Element> tipsList) {
			// 強制表示させたtipsに対しては進捗を反映させない
			if (forceFlag == true) {
				return;
			}
			int cnt = tipsList.Count;
			Tips.Element tips = null;
			List<int> idList = new List<int>();
			int id = 0;
			GameData.Player.AdvancedTutorial.Progress progressBit = GameData.Player.AdvancedTutorial.Progress.Tutorial01;
			for (int i = 0; i < cnt; i++) {
				tips = tipsList[i];
				id = tips.tipId;
				if (idList.Contains(id) == false) {
					if (Singleton<TutorialManager>.Instance.TryGetAdvanceTutorialProgress(id, out progressBit) == true) {
						GameDataManager.Instance.player.advancedTutorial.DoProgress(progressBit);
						idList.Add(id);
					}
				}
			}
		}
	}
}
