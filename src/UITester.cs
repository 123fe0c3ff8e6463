/*
 * Boots only what UI testing needs, in order: it fetches the meta data and initialises AssetLoader
 * with its CDN value. It then waits for asset loading to finish and loads the master data, polling
 * each step once per frame.
 */
using UnityEngine;
using System.Collections;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Service.Noraneco
{
	public class UITester : MonoBehaviour
	{
		IEnumerator Start ()
		{
			// アセットバンドルの初期化
			MetaAll metaAll = new MetaAll();

			CommunicationEngine.GetInstance().AddCommand(metaAll);

			while(metaAll.response == null)
			{
				yield return null;
			}

			AssetLoader.Instance.Init(metaAll.response.cdn);

			while(!AssetLoader.initialized)
			{
				yield return null;
			}

			while(!AssetLoader.allAssetsReady)
			{
				yield return null;
			}

			MasterManager.Instance.Load();

			while(!MasterManager.Instance.ready)
			{
				yield return null;
			}
		}
	}
}
