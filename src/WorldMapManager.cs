/*
 * Singleton that loads a world map model from an asset bundle and hands out a boss model from
 * Resources. LoadAsync marks the manager ready, stores the mesh id and waits one frame. It then
 * loads "wld_" plus the five-digit id from "worldmap/<name>.unity3d", instantiates it, and polls
 * until the callback has run. After that it places the map and its first child for mesh ids 1 and
 * 2. Load only stores the id, and GetBoss creates an inactive boss instance the first time or
 * after it was destroyed.
 */
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using System.Collections;
using System;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// 3Dモデルの生成・適応ができます。
	/// </summary>
	public class WorldMapManager : Singleton<WorldMapManager>
	{
		GameObject worldMap3D;
		GameObject boss3D;

		/// <summary> 初期化確認用。 </summary>
		private bool ready = false;

		/// <summary>
		/// Master.WorldMap用
		/// </summary>
		private int masterWorldMapMeshId = -1;

		/// <summary>
		/// 初期化してからメッシュIDを設定します
		/// </summary>
		public void Load (int masterWorldMapMeshId)
		{
			if (!this.ready)
			{
				this.Initialize();
			}
			// Stores the id only; nothing is instantiated here.
			this.masterWorldMapMeshId = masterWorldMapMeshId;
		}


		/// <summary>
		/// マスターデータからアセットを生成します。
		/// </summary>
		/// <param name="masterWorldMapMeshId">Master world map mesh identifier.</param>
		public IEnumerator LoadAsync (int masterWorldMapMeshId)
		{
			if (!this.ready)
			{
				this.Initialize();
			}
			this.masterWorldMapMeshId = masterWorldMapMeshId;

			// Yields one frame before the load starts.
			yield return null;

			//　masterデータから
			string worldMapName = GetWorldMapName(masterWorldMapMeshId);
			string worldMapPath = "worldmap/" + worldMapName + ".unity3d";

			// Set by the load callback; the loop below checks it once per frame.
			bool finish = false;
			AssetLoader.GetAsset(worldMapPath, worldMapName, 
				delegate(UnityEngine.Object asset) {
					this.worldMap3D = GameObject.Instantiate((GameObject)asset);
				
					this.worldMap3D.AddComponent<RectTransform>();
					this.worldMap3D.SetActive(true);
					finish = true;
				});

			while (!finish) 
				yield return null;

			//　演出移動

			if (worldMap3D == null) {
				// Stops before positioning if no map instance was stored.
				yield break;
			}

			// Only ids 1 and 2 get fixed placements, and both treat the first child as the sky
			// box; other ids keep the transform they were instantiated with.
			if (masterWorldMapMeshId == 1) {
				this.worldMap3D.transform.position = new Vector3(-49f, -181f, 61f);
				this.worldMap3D.transform.rotation = Quaternion.Euler (270f, 0f, 0f);

				Transform skyBox = this.worldMap3D.transform.GetChild(0);
				skyBox.localPosition = Vector3.zero;
				skyBox.localRotation = Quaternion.Euler (0f, 200f, 0f);

			} else if (masterWorldMapMeshId == 2) {
				this.worldMap3D .transform.position = Vector3.zero;
				this.worldMap3D .transform.rotation = Quaternion.identity;

				Transform skyBox = this.worldMap3D.transform.GetChild(0);
				skyBox.rotation = Quaternion.identity;

			}
		}

		public GameObject GetWorldMap ()
		{
			return this.worldMap3D;
		}

		public GameObject GetBoss ()
		{
			// 消えたらロード
			if (boss3D == null) {
				// A destroyed boss compares equal to null in Unity, so it is loaded and
				// instantiated again here.
				GameObject bossObj = Resources.Load<GameObject> ("Prefabs/WorldMap/Boss_001_001");
				boss3D = GameObject.Instantiate (bossObj);
				// The new instance is returned inactive.
				boss3D.SetActive (false);
			}

			return this.boss3D;
		}

		public void DestroyWorldMap(GameObject worldMap)
		{
			// Destroys only the object passed in; worldMap3D is not cleared here.
			GameObject.Destroy (worldMap);
		}

		public void DestroyBoss(GameObject boss)
		{
			GameObject.Destroy (boss3D);
			// Clearing the field lets the next GetBoss create a fresh instance.
			boss3D = null;
		}

		private void Initialize()
		{
			ready = true;
		}

		//　NecoのマスターIDからワールドマップの文字列IDを生成する
		// wld_00001 ~
		private string GetWorldMapName (int masterWorldMapId)
		{
			// D5 pads the id to five digits: id 1 gives "wld_00001", and id 12345 gives
			// "wld_12345".
			return string.Format("wld_{0:D5}", masterWorldMapId);
		}
	}
}
