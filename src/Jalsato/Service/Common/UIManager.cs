/*
 * Loads, registers and tears down UI view prefabs through a single lazily created manager. Each
 * view is instantiated from Resources under Prefabs/UI and parented under the scene object named
 * UIContainer. It is stored under a lowercased key made of its name plus an optional instance id,
 * and stays inactive until AddView or AddViewAsync activates it. Views whose name starts with
 * "modal" get increasing canvas sorting orders from 9011, which go down again on removal. The
 * async path groups loads by asset path and polls them from one coroutine run on GameSceneManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Common
{

public class UIManager
{
	Dictionary<string , ViewController > ViewControllerList;

	public Transform Container
	{
		get
		{
			// Found by name once and then cached. GameObject.Find only returns active objects.
			if( cachedContainer == null )
			{
				cachedContainer = GameObject.Find( "UIContainer" ).transform;
			}

			return cachedContainer;
		}

		private set
		{
			cachedContainer = value;
		}
	}

	private int modalSortingOrder;

	private Transform cachedContainer;

	private static UIManager mInstance;
	public static UIManager instance
	{
		get
		{
			if( mInstance == null )
			{
				mInstance = new UIManager();
			}
			
			return mInstance;
		}
	}

	/// <summary>
	/// True from the first read of instance until DestroyInstance.
	/// </summary>
	public static bool isActive
	{
		get	
		{
			return mInstance != null;
		}
	}

	private UIManager()
	{
		ViewControllerList = new Dictionary< string , ViewController >();
		// Base order for modal canvases. Each added modal takes the current value and increments
		// it, so later modals draw above earlier ones.
		modalSortingOrder = 9011;
	}
	public ViewController AddView( string viewName , string instanceId = null )
	{
		ViewController viewController = CreateView( viewName , instanceId );
		
		if( viewController != null )
		{
			// The check runs on the name as passed, before lowercasing, so only names that already
			// start with lowercase "modal" count. An existing view returned by CreateView gets a
			// new order here as well.
			if( viewName.StartsWith( "modal" ) )
			{
				( viewController.GetComponent< Canvas >() as Canvas ).sortingOrder = modalSortingOrder ++;
			}
			viewController.gameObject.SetActive( true );
		}
		
		return viewController;
	}


	private ViewController CreateView( string viewName , string instanceId )
	{
		viewName = viewName.ToLower();
		// Key example: ("ShopList", "A1") gives "shoplist_a1". Without an id, the key is just the
		// lowercased name.
		string t = instanceId == null ? viewName + "" : ( viewName + "_" + instanceId ).ToLower();

		// もしもすでに存在していたらInstanceのほうを返すこと
		if( ViewControllerList.ContainsKey( t ) )
		{
			ViewController existController = GetView( viewName , instanceId );

			return existController;
		}

		
		// Loaded synchronously. The prefab path uses only the view name, so views with different
		// instance ids share one prefab.
		GameObject obj = GameObject.Instantiate( Resources.Load< GameObject >( GetUIPath( viewName ) ) );
		
		ViewController controller = obj.GetComponent< ViewController >();
		
		if( obj == null )
		{
			return null;
		}

		//名前を付けて判別できるようにしておく
		obj.name = t;

		
		if( !ViewControllerList.ContainsKey( t ) )
		{
			ViewControllerList.Add( t , controller );
		}
		
		// 存在しているUIの子に這わす
		obj.transform.SetParent( Container , false );


		// 追加元から開く瞬間に見られるのは落ち着かないので非表示
		controller.gameObject.SetActive( false );
		
		return controller;
	}


	public ViewController GetView( string viewName , string instanceId = null )
	{
		ViewController controller;
		string t = ( instanceId == null ? viewName : viewName + "_" + instanceId ).ToLower();
		
		if( !ViewControllerList.TryGetValue( t , out controller ) )
		{
			return null;
		}
		
		return controller;
	}

	public void DestroyAll()
	{
		modalSortingOrder = 9011;

		if (ViewControllerList == null) {
			return;
		}

		// Iterates over a copy because RemoveView deletes from ViewControllerList, and changing a
		// Dictionary during foreach throws.
		Dictionary<string, ViewController> copyed = new Dictionary<string, ViewController>(ViewControllerList);

		foreach( ViewController controller in copyed.Values )
		{
			// Views with externalManageFlag set survive DestroyAll.
			if( controller.externalManageFlag == true )
			{
				continue;
			}
			
			RemoveView( controller );
		}
	}


	public void RemoveView( string viewName , string instanceId = null )
	{
		ViewController controller = GetView( viewName , instanceId );
		
		RemoveView( controller );
	}


	public void RemoveView( ViewController viewController )
	{
		if( viewController != null )
		{
			// Clamped at 9011, so removing more modals than were added never takes the order below
			// the base.
			if( viewController.viewName.StartsWith( "modal" ) )
			{
				modalSortingOrder --;
				modalSortingOrder = Mathf.Max( modalSortingOrder , 9011 );
			}
			
			// OnRemove runs while the view is still registered; the entry removed afterwards is
			// the one keyed by viewName.
			viewController.OnRemove();


			ViewControllerList.Remove( viewController.viewName );
			
			DestroyView( viewController );
		}
	}

	// closeアニメーションだったら、viewControllerを操作するのではなく、AnimationControllerからこのメソッドを叩くべき
    public void RemoveView(ViewController viewController, Action<Action> onRemoveStart)
    {
        // Nothing is removed until onRemoveStart invokes the action it receives.
        onRemoveStart(() => RemoveView(viewController));
    }


	private void DestroyView( ViewController view )
	{
		view.Destroy();
		
		GameObject.Destroy( view.gameObject );
	}

	//アプリ終了
	public static void DestroyInstance()
	{
		// Only drops the reference. Existing view objects stay in the scene, and the next access
		// to instance builds an empty manager.
		if( mInstance != null )
		{
			// 擬似的なdestroy
			mInstance = null;
		}
	}

	private string GetUIPath( string viewName )
	{
		return "Prefabs/UI/" + viewName.ToLower();
	}
	
	public void OnRestart()
	{
		if( ViewControllerList == null )
		{
			return;
		}
		
		// Unlike DestroyAll, this destroys every view, including externally managed ones. It skips
		// OnRemove and leaves modalSortingOrder unchanged.
		foreach( KeyValuePair< string , ViewController > pair in ViewControllerList )
		{
			Debug.LogError( pair.Key );
			
			DestroyView( pair.Value );
		}

		ViewControllerList.Clear();
	}
	public void AddViewAsync( string viewName, Action<ViewController> callback, string instanceId = null) {
		
		// If loading fails, OnLoad returns without invoking its callback, so the callback given
		// here is not called either.
		CreateViewAsync(viewName , instanceId, (view) => {
			if( view != null )
			{
				if( viewName.StartsWith( "modal" ) )
				{
					( view.GetComponent< Canvas >() as Canvas ).sortingOrder = modalSortingOrder ++;
				}
				view.gameObject.SetActive( true );
			}

			callback( view );
		});
 	
	}
	
	private void CreateViewAsync( string viewName , string instanceId , Action<ViewController> callback)
	{
		viewName = viewName.ToLower();
		string objectKey = instanceId == null ? viewName + "" : ( viewName + "_" + instanceId ).ToLower();

		if (this.ViewControllerList.ContainsKey(objectKey)) {
			callback(this.ViewControllerList[objectKey]);
			return;
		}

		// Several instance ids of the same view share this path and therefore one load, but each
		// callback instantiates its own copy under its own key.
		string assetPath = GetUIPath( viewName );

		// A path already being loaded gets one more callback, so every caller waiting on it is
		// served from the single load.
		if( this.loadRequests.ContainsKey( assetPath ) )
		{
			this.loadRequests[ assetPath ].callbacks.Add( ( asset ) => {
				OnLoad(objectKey, asset, callback);
			});

			return;
		}
		
		var loadRequest = new LoadRequest();
		loadRequest.assetPath = assetPath;
		loadRequest.callbacks.Add( ( asset ) => {
			OnLoad(objectKey, asset, callback);
		});

		// A coroutine starts only when the queue is empty. A running LoadResourceAsync keeps
		// looping while any request is queued and picks up new ones on the next frame.
		if( this.loadRequests.Count <= 0)
		{
			// 1つもリクエストがないなら、コルーチンを走らせる
			this.loadRequests.Add( assetPath , loadRequest );
			SingletonMonoBehaviour< GameSceneManager >.Instance.StartCoroutine( this.LoadResourceAsync() );
		}
		else
		{
			// リクエストリストに追加する
			this.loadRequests.Add( assetPath , loadRequest );
		}
	}
    
	private void OnLoad( string name, UnityEngine.Object asset, Action<ViewController> callback )
	{
		// Checked again because the key may have been registered while the load was pending, for
		// example by AddView or an earlier callback for the same key.
		if( this.ViewControllerList.ContainsKey( name ) )
		{
			callback( this.ViewControllerList[ name ] );
			return;
		}

		var prefab = asset as GameObject;
		var obj = prefab == null ? null : GameObject.Instantiate(prefab);
		var controller = obj == null ? null : obj.GetComponent< ViewController >();

		if( controller == null )
		{
			Debug.LogError( "not found ViewController compoernent:" + name );
			if( obj != null )
			{
				GameObject.Destroy( obj );
			}
			return;
		}

		//名前を付けて判別できるようにしておく
		obj.name = name;

		if( !this.ViewControllerList.ContainsKey( name ) )
		{
			this.ViewControllerList.Add( name , controller );
		}

		// 存在しているUIの子に這わす
		obj.transform.SetParent( this.Container , false );


		// 追加元から開く瞬間に見られるのは落ち着かないので非表示
		controller.gameObject.SetActive( false );
		callback( controller );
	}

    /// <summary>
    /// リクエストがある間、毎フレーム読み込みの完了を確認してコールバックを呼ぶ
    /// </summary>
    private IEnumerator LoadResourceAsync()
    {
        // Each pass starts loads for new requests, collects the finished ones, removes them from
        // the queue and then runs their callbacks. The loop ends on the first frame the queue is
        // found empty.
        while( this.loadRequests.Count > 0 )
        {
            List< LoadRequest > removeList = new List< LoadRequest >();

            foreach( LoadRequest request in this.loadRequests.Values )
            {
                if( request.request == null )
                {
                    request.request = Resources.LoadAsync< GameObject >( request.assetPath);
                }

                if( !request.request.isDone )
                {
                    continue;
                }

                removeList.Add( request );
            }
            
            // Finished requests leave the queue before any callback runs. A callback that asks for
            // the same path therefore starts a new load instead of joining the finished one.
            foreach( LoadRequest request in removeList )
            {
                this.loadRequests.Remove( request.assetPath );
            }

            foreach( LoadRequest request in removeList )
            {
                foreach( Action< UnityEngine.Object > callback in request.callbacks )
                {
                    callback( request.request.asset );
                }
            }

            yield return null;
        }
    }

    private System.Collections.Generic.Dictionary< string , LoadRequest > loadRequests = new System.Collections.Generic.Dictionary< string , LoadRequest >();

    private class LoadRequest
    {
        public string assetPath;
        public ResourceRequest request;
        public List< Action<UnityEngine.Object> > callbacks = new List< Action<UnityEngine.Object> >();
    }

}

}
