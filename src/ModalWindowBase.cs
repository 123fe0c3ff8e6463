/*
 * Generic base for modal windows. Open requires the Idle state and activates the object, builds
 * parts through CreateWidget, blocks input on child canvas groups and turns off the escape key. It
 * then plays the child widgets' entry animations and pushes a back-button callback. When the wait
 * finishes, input comes back and the state becomes Active. Close is accepted only in Active; it
 * pops the pushed callback, plays the exit animations, then returns to Idle and removes the view
 * from UIManager. animationState is the single gate, so Open and Close cannot overlap.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowBase<T> : NoranecoViewController, IModalWindow
	{
		/// <summary>
		/// States cycle Idle, Show, Active, Hide and back to Idle; Open checks for Idle and Close
		/// checks for Active.
		/// </summary>
		protected enum AnimationState
		{
			Idle = 0,
			Show,
			Active,
			Hide
		};

		protected AnimationState animationState;
		protected T modalType;
		protected Action onOpen;
		/// <summary>
		/// Set once Open has pushed a back-button callback. Close pops that callback only while
		/// this is true, so after OnBack clears it Close skips the pop.
		/// </summary>
		private bool shouldPopBackAction = false;

		/// <summary>
		/// Open has already checked for Idle, so resetting to Idle here only restates it. A null
		/// result from CreateWidget simply activates nothing.
		/// </summary>
		protected virtual void Initialize(T type)
		{
			modalType = type;
			animationState = AnimationState.Idle;

			Widget widget = CreateWidget(type);
			if(widget != null)
			{
				widget.gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// The base returns null, so Initialize activates no part unless a subclass overrides this.
		/// </summary>
		public virtual Widget CreateWidget(T type)
		{
			// 継承先でオーバーライドして下さい
			return null;
		}
		
		/// <summary>
		/// Looks only at direct children in child order and returns the first Animator found, or
		/// null; grandchildren are not searched.
		/// </summary>
		private Animator FindAnimator()
		{
			for (int i = 0; i < transform.childCount; i ++)
			{
				Animator animator = transform.GetChild(i).GetComponent<Animator>();
				
				if (animator != null)
				{
					return animator;
				}
			}
			
			return null;
		}
	
		/// <summary>
		/// State becomes Show at once. The wait callback runs onFinish before input is restored and
		/// the state becomes Active, so a Close call made inside onFinish still sees Show and is
		/// rejected.
		/// </summary>
		protected void OnEntryAnimation(Action onFinish)
		{
			// 子オブジェクトのアニメーションを再生する
			OnEntryAnimation();
			
			animationState = AnimationState.Show;
			
			StartCoroutine(WaitForAnimation(delegate
			{
				if (onFinish != null)
				{
					onFinish();
				}
				
				EnableInput();
				
				animationState = AnimationState.Active;
			}));
		}
		
		/// <summary>
		/// After the wait the state drops to Idle and the view is removed from UIManager before
		/// onFinish runs, so onFinish already sees IsIdle return true.
		/// </summary>
		private void OnExitAnimation(Action onFinish)
		{
			OnExitAnimation();
			
			animationState = AnimationState.Hide;
			
			StartCoroutine(WaitForAnimation(delegate
			{
				animationState = AnimationState.Idle;

				UIManager.instance.RemoveView(this);

				if (onFinish != null)
				{
					onFinish();
				}
			}));
		}

		/// <summary>
		/// Only direct children that carry both a Widget and an Animator are triggered, through
		/// Invoke by method name; children named with a Base or Header suffix are skipped.
		/// </summary>
		protected virtual void OnEntryAnimation()
		{			
			for (int i = 0; i < transform.childCount; ++i)
			{
				Widget widget = transform.GetChild(i).GetComponent<Widget>(); 
				
				if (widget != null && (widget.name.EndsWith("Base") || widget.name.EndsWith("Header"))) { continue; } // NOTE: ピンポイントで除外指定		

				if (widget != null && widget.GetComponent<Animator>() != null)
				{
					widget.Invoke("OnEntryAnimation", 0);
				}
			}
		}
		
		protected virtual void OnExitAnimation()
		{
			for (int i = 0; i < transform.childCount; ++i)
			{
				Widget widget = transform.GetChild(i).GetComponent<Widget>();				

				if (widget != null && (widget.name.EndsWith("Base") || widget.name.EndsWith("Header"))){ continue; } // NOTE: ピンポイントで除外指定

				if (widget != null && widget.GetComponent<Animator>() != null)
				{
					widget.Invoke("OnExitAnimation", 0);
				}
			}
		}
		
		/// <summary>
		/// Two empty frames run first, then WaitAnimation, so with the base delay onFinish runs no
		/// sooner than two frames plus 0.1 seconds.
		/// </summary>
		protected IEnumerator WaitForAnimation(Action onFinish)
		{
			// NOTE : 子Widget階層でキャンバスのアルファ値アニメーションを使用する場合を考え、
			//        猶予のフレームを付け加える
			
			yield return null;
			yield return null;
			
			yield return WaitAnimation();

			if (onFinish != null)
			{
				onFinish();
			}	
		}

		/// <summary>
		/// Override to match the real animation length; the base waits a fixed 0.1 seconds.
		/// </summary>
		protected virtual IEnumerator WaitAnimation()
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		// ポップアップを表示するメソッド
		protected void ActivatePartsPrefab<W>(ref W widget, string name) where W : Widget
		{
			// The prefab is loaded once from Prefabs/ModalWindow/ plus name and parented without
			// keeping its world position. Because widget is passed by ref, the caller's field
			// caches it and later calls only reactivate it.
			if (widget == null)
			{			
				GameObject prefab = Instantiate(Resources.Load("Prefabs/ModalWindow/" + name)) as GameObject;
				prefab.transform.SetParent(transform, false);
				widget = prefab.GetComponent<W>();
			}

			widget.gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Order matters: activate, Initialize, block input, run the caller's initializeWidget,
		/// disable escape, start the entry animation, then push the back callback. onOpen fires
		/// once after the entry animation and is then cleared.
		/// </summary>
		protected void Open(T type, Action initializeWidget = null)
		{
			if (animationState != AnimationState.Idle)
			{
				Debug.LogWarning("modal window is already open.");
				return;
			}
			
			// The object must be active before OnEntryAnimation, because Unity cannot start a
			// coroutine on an inactive GameObject.
			gameObject.SetActive(true);
			
			// パーツの初期化
			Initialize(type);

			DisableInput();
			
			if (initializeWidget != null) {
				initializeWidget();
			}

			// NOTE: エントリーアニメーションが始まったらバックボタンを無効化する
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			OnEntryAnimation(() => {
				// Clearing onOpen after one call means SetOnOpen has to be called again before
				// each Open.
				if (onOpen != null) {
					onOpen();
					onOpen = null;
				}
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			});

			UIUtility.PushBackButtonCallback(() =>{
				OnBack();
			});
			shouldPopBackAction = true;
		}

		/// <summary>
		/// Subclasses override this for back-button handling. Clearing the flag tells the next
		/// Close that the callback stack must not be popped.
		/// </summary>
		protected virtual void OnBack(){ 
			// よっぽどのことがない限りfalseにしてください！
			shouldPopBackAction = false;
		}

		public void Close()
		{
			Close(null);
		}
		
		public void Close(Action onExit)
		{
			// Calls made while opening, closing or idle only log a warning and return.
			if (animationState != AnimationState.Active)
			{
				Debug.LogWarning("modal window is already close.");
				return;
			}

			// Unity's overloaded equality makes this true once the component has been destroyed.
			if (this == null) 
			{
				return;
			}

			if(shouldPopBackAction){
				UIUtility.PopBackButtonCallback();
				shouldPopBackAction = false;
			}

			// NOTE: 退出アニメーションが始まったらバックボタンを無効化する
			SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(false);
			// Input stays blocked for the rest of the window's life; only a new Open followed by
			// its entry animation unblocks it.
			DisableInput();
			OnExitAnimation(() => {
				if (onExit != null) {
					onExit();
				}
				SingletonMonoBehaviour<GameSceneManager>.Instance.SetEnableEscapeKey(true);
			});
		}

		/// <summary>
		/// Sets blocksRaycasts on each direct child's CanvasGroup. Children whose names end in
		/// WindowBase are skipped and keep their own setting.
		/// </summary>
		private void EnableInput()
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);

				if (child.name.EndsWith("WindowBase")) { continue; } // NOTE: ピンポインで除外指定

				var canvasGroup = child.GetComponent<CanvasGroup>();

				if (canvasGroup != null)
				{
					canvasGroup.blocksRaycasts = true;
				}
			}
		}

		private void DisableInput()
		{
			if (this == null) 
			{
				return;
			}
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);

				if (child.name.EndsWith("WindowBase")) { continue; } // NOTE: ピンポインで除外指定

				var canvasGroup = child.GetComponent<CanvasGroup>();

				if (canvasGroup != null)
				{
					canvasGroup.blocksRaycasts = false;
				}
			}
		}
		
		/// <summary>
		/// True before the first Open and again after an exit animation completes.
		/// </summary>
		public bool IsIdle()
		{
			return animationState == AnimationState.Idle;
		}
		
		/// <summary>
		/// Holds a callback that runs once, after the next entry animation ends.
		/// </summary>
		public void SetOnOpen(Action onOpen)
		{
			this.onOpen = onOpen;
		}
	}
}
