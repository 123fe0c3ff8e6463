/*
 * Drives a full-screen treasure box presentation. PreloadTreasureBox is a coroutine that loads the
 * box bundle and a sound bundle. It waits until AssetLoader reports that every asset is ready,
 * then gives the box prefab to the TreasureBox3D. Running it to the end before Init means the
 * prefab is already assigned when Setup runs. Init sets up the 3D box and its effect, hands both
 * to the widget, and passes on the rank and callbacks. The other public methods forward to the
 * widget.
 */
using UnityEngine;
using System.Collections;

namespace Jalsato.Service.Noraneco {

	using Map;

	public class OpenTreasureBoxController : NoranecoViewController {

		public Canvas canvas;
		public FullScreenTreasureBoxWidget fullScreenTreasureBoxWidget;

		public TreasureBox3D treasureBox;
		public TreasureBox3DEffect treasureBoxEffect;

		#region Public Method

		public void SetShowBg(bool flag)
		{
			fullScreenTreasureBoxWidget.SetShowBg(flag);
		}

		/// <summary>
		/// Rank R selects one box asset name, and any other rank selects the other.
		/// </summary>
		public IEnumerator PreloadTreasureBox(FullScreenTreasureBoxWidget.BoxRank rare)
		{
			// DLC からボックスプレハブをロードしておく
			string buildingName = rare == FullScreenTreasureBoxWidget.BoxRank.R ? "box_001_001" : "box_001_002";

			string[] assetNames = {
				BuildingModel.GetAssetBundlePath(buildingName),
				"sounds/se/home.unity3d"
			};

			AssetLoader.LoadAssets(assetNames, AssetLoader.AssetType.None, false, 0);

			// Polls once per frame. The wait is on AssetLoader's global ready flag, so it also
			// covers any other loads in progress.
			while (!AssetLoader.allAssetsReady)
			{
				yield return null;
			}

			GameObject prefab;
			
			// The prefab comes back through the out parameter and is assigned to the box
			// unchecked.
			BuildingModel.LoadBuildingAsset(buildingName, out prefab);

			this.treasureBox.box = prefab;
		}

		public void Init (FullScreenTreasureBoxWidget.BoxRank rare, System.Action onEntry, System.Action onExit = null)
		{
			canvas.sortingOrder = 9002;

			treasureBox.Setup();
			treasureBoxEffect.Init();
			fullScreenTreasureBoxWidget.treasureBoxEffect = treasureBoxEffect;

			fullScreenTreasureBoxWidget.treasureBox3D = treasureBox;
			fullScreenTreasureBoxWidget.Init(rare, onEntry, onExit);
		}
		public void OnEntryAnimation()
		{
			fullScreenTreasureBoxWidget.OnEntryAnimation();
		}

		public void OnExitAnimation()
		{
			fullScreenTreasureBoxWidget.OnExitAnimation();
		}
		#endregion
	}
}
