/*
 * Turns rendering, behaviour and collision on or off for a GameObject, either across its active
 * descendants or on the object alone.
 */
using UnityEngine;

public class UnityUtility {

	public static void SetEnabledRecursively(GameObject pGameObject, bool pEnabled) {
		//ゲームオブジェクトがNULLならば何もしない
		if (pGameObject == null) return;
				
		bool mAlreadyExit = false;
		// Only objects that carry a Renderer are touched; on each one, the renderer, the first
		// MonoBehaviour found and the first Collider are set.
		foreach (Renderer mRenderer in pGameObject.GetComponentsInChildren<Renderer>()){
			
			if (!mAlreadyExit) mAlreadyExit = true;    
			
			mRenderer.enabled = pEnabled;
			
			GameObject mComponentObject = mRenderer.gameObject;
			
			MonoBehaviour mMono = mComponentObject.GetComponent<MonoBehaviour>();
			if (mMono != null) mMono.enabled = pEnabled;
						
			Collider mCollider = mComponentObject.GetComponent<Collider>();
			if (mCollider != null) mCollider.enabled = pEnabled;
		}
	}


	/// <summary>
	/// 指定したゲームオブジェクトのEnable変更
	/// </summary>
	public static void SetEnabled(GameObject pGameObject, bool pEnabled) {
		//ゲームオブジェクトがNULLならば何もしない
		if (pGameObject == null) return;
		
		bool mAlreadyExit = false;
		// Same as SetEnabledRecursively, but limited to renderers on pGameObject itself.
		foreach (Renderer mRenderer in pGameObject.GetComponents<Renderer>()){
			
			if (!mAlreadyExit) mAlreadyExit = true;    
			
			mRenderer.enabled = pEnabled;
			
			GameObject mComponentObject = mRenderer.gameObject;
			
			MonoBehaviour mMono = mComponentObject.GetComponent<MonoBehaviour>();
			if (mMono != null) mMono.enabled = pEnabled;
			
			Collider mCollider = mComponentObject.GetComponent<Collider>();
			if (mCollider != null) mCollider.enabled = pEnabled;
		}
	}
}
