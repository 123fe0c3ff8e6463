/*
 * Tracks one asset load from a bundle in two stages polled by Update: first the
 * AssetBundleLoadRequest passed to SetRequest, then an asynchronous load of the named asset. State
 * runs Idle, WaitDownLoad, WaitAsyncLoad, Ready, and skips the asset stage when there is no asset
 * name. Init resets progress, state, result and callbacks for reuse. SetRequest must precede
 * Update, which reads the bundle request.
 */
using UnityEngine;

namespace LANVETIA.AssetBundle
{
	/// <summary>
	/// Asset load request.
	/// </summary>
	public class AssetLoadRequest<T> : IAssetLoadRequest where T : UnityEngine.Object
	{
		AssetBundleLoadRequest assetBundleLoadRequest;
		AssetBundleRequest assetBundleRequest;
		System.Action<UnityEngine.Object> loadedCallback;

		public string assetBundleName { get; private set;}
		public string assetName { get; private set;}
		public string subAssetName { get; private set;}
		public T asset { get; private set;}
		public UnityEngine.Object GetAsset()
		{
			return asset as UnityEngine.Object;
		}	

		bool loadsSubAsset;

		float assetBundleProgress;
		float asyncLoadProgress;

		public bool ready { get { return state == AssetBundleManager.AssetLoadRequestState.Ready; } }

		public AssetBundleManager.AssetLoadRequestState state { get; private set;}

		public float progress 
		{
			get
			{
				if (ready) {
					return 1f;
				}
				
				if (assetBundleLoadRequest == null) {
					return 0f;
				}

				// Each stage weighs half: bundle done (1) with the asset load at 0.4 gives 0.7.
				return (assetBundleProgress + asyncLoadProgress) / 2;
			}
		}


		public AssetLoadRequest( string assetBundleName, string assetName, string subAssetName = null )
		{
			this.assetBundleName = assetBundleName;
			this.assetName = assetName;
			this.subAssetName = subAssetName;

			// A sub-asset name switches loading to the whole asset with its sub-assets, from which
			// the named one is picked.
			loadsSubAsset = ! string.IsNullOrEmpty( subAssetName );
		}

		public void Init()
		{
			asset = null;
			loadedCallback = null;
			state = AssetBundleManager.AssetLoadRequestState.Idle;
			assetBundleLoadRequest = null;
			assetBundleRequest = null;
			assetBundleProgress = 0f;
			asyncLoadProgress = 0f;
		}

		public void SetRequest( AssetBundleLoadRequest request )
		{
			assetBundleLoadRequest = request;

			state = AssetBundleManager.AssetLoadRequestState.WaitDownLoad;
		}

		public void AddLoadedCallback( System.Action<UnityEngine.Object> callback )
		{
			// Callbacks combine as a multicast delegate and fire on completion; ones added after
			// Ready are never called here.
			loadedCallback += callback;
		}

		public void Update()
		{
			if( ready ) {
				return;
			}

			if( assetBundleRequest == null ) {
				if( assetBundleLoadRequest.isDone ) {
					assetBundleProgress = 1f;

					// With no asset name only the bundle is awaited: state becomes Ready with
					// asset null, and no callback runs.
					if( ! string.IsNullOrEmpty( assetName ) ) {
						if( loadsSubAsset ) {
							assetBundleRequest = assetBundleLoadRequest.LoadAssetWithSubAssetsAsync<T>( assetName );
						}
						else {
							assetBundleRequest = assetBundleLoadRequest.LoadAssetAsync<T>( assetName );
						}

						asyncLoadProgress = 0f;
						state = AssetBundleManager.AssetLoadRequestState.WaitAsyncLoad;
					}
					else {
						state = AssetBundleManager.AssetLoadRequestState.Ready;
					}
				}
				else {
					assetBundleProgress = assetBundleLoadRequest.progress;
				}
			}

			if( assetBundleRequest != null ) {
				if( assetBundleRequest.isDone ) {
					asyncLoadProgress = 1f;
					// LoadAllしてリストにはいっている
					if( loadsSubAsset ) {
						var assets = assetBundleRequest.allAssets;
						if( assets != null ) {
							// Searched from the end, so among same-named sub-assets the last wins;
							// with no match the asset is not set, and a type other than T gives
							// null.
							for( int i = assets.Length - 1; i >= 0 ; --i ) {
								if( assets[i].name == subAssetName ) {
									asset = assets[i] as T;
									break;
								}
							}
						}
					}
					else {
						asset = assetBundleRequest.asset as T;
					}

					// A null asset is only logged; callbacks still receive it, and they run before
					// state turns Ready.
					TestNull( asset );

					if( loadedCallback != null ) {
						loadedCallback( asset );
					}

					state = AssetBundleManager.AssetLoadRequestState.Ready;
				}
				else {
					asyncLoadProgress = assetBundleRequest.progress;
				}
			}
		}

		bool TestNull( T asset )
		{
			if( asset == null ) {
				Debug.LogError( string.Format( "cannot load asset {0} in {1}", assetName, assetBundleName ) );
			}

			return ( asset != null );
		}
	}


}
