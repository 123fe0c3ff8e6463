/*
 * Describes one named asset load from a bundle, with its state, progress and ready flag, Init,
 * Update and SetRequest hooks, and callbacks taking the loaded Object.
 */
using UnityEngine;

namespace LANVETIA.AssetBundle
{
	public interface IAssetLoadRequest
	{
		bool ready { get; }
		AssetBundleManager.AssetLoadRequestState state { get; }

		string assetBundleName { get; }
		string assetName { get; }
		string subAssetName { get; }

		float progress { get; }

		void Update();

		void Init();

		void SetRequest(AssetBundleLoadRequest request);

		UnityEngine.Object GetAsset();

		void AddLoadedCallback(System.Action<Object> callback);
	}
}
