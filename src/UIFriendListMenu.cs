/*
 * Shows the player's friends. Init blocks input and makes the menu invisible through its
 * CanvasGroup. It then starts a coroutine that waits for FriendManager.readyFriendList before
 * lifting the block and calling Open. Open shows the menu only on tab 0, but it always builds the
 * list, which fills the "count/max" counter and the rows. Each row's button asks for confirmation
 * before breaking the friendship, and a successful break rebuilds the list.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;				// ウィジェットの名前空間
using Jalsato.Service.Noraneco.Master;

using Jalsato.Service.Noraneco.GameData;	// ゲームデータ

namespace Jalsato.Service.Noraneco {
	//フレンドメニュークラス
	public class UIFriendListMenu : Widget {

		public RectTransform listItem;//list生成テンプレートGameObjectを格納
		public RectTransform container;//container生成したGameObjectの親
		
		public Jalsato.Service.Common.UIText friendNumValue; // フレンド数

		public UIFriendList friendList; // 一覧リスト
		public UIFriendListNode friendListNode; // 一覧リスト
		
		private Action<Friend, FriendStatus> onIconPush;
		
		private CanvasGroup	canvasGroup;	// キャンバスグループ
		/// <summary>
		/// Hides the menu through alpha, interactable and blocksRaycasts instead of SetActive, so
		/// the GameObject stays active. Unity does not run coroutines on inactive objects, and
		/// LoadFriendList needs to run. A CanvasGroup must be on the same object.
		/// </summary>
		private void Show( bool flag ) {
			canvasGroup = GetComponent<CanvasGroup>();
			canvasGroup.alpha = flag ? 1.0f : 0.0f;
			canvasGroup.interactable = flag;
			canvasGroup.blocksRaycasts = flag;
		}
		
		public void Init(Action<Friend, FriendStatus> onIconPush) {
			
			gameObject.SetActive(true);
			
			this.onIconPush = onIconPush;
			
			// 更新必要なので操作不能に
			GameSceneManager.Instance.PlayUnderCommunication(true);
			
			// 見えなくしとく
			Show(false);
			// Hides the template row so it never shows on its own.
			listItem.gameObject.SetActive(false);
			
			StartCoroutine( LoadFriendList() );
		}
		
		// フレンドリストのロード.
		private IEnumerator LoadFriendList() {
			// Waits at least one frame, then polls once per frame until readyFriendList is true;
			// there is no timeout.
			yield return null;
			
			while( FriendManager.Instance.readyFriendList == false ) {
				yield return null;
			}
			
			GameSceneManager.Instance.StopUnderCommunication();

			Open();
		}
		
		public void Open() {
			
			// Unity's overloaded == treats a destroyed widget as null, so Open does nothing if the
			// menu was destroyed while the coroutine waited.
			if( this == null ) {
				return;
			}
			
			// On other tabs the list is still built but stays invisible.
			if (FriendManager.Instance.tab == 0) {	// フレンドタブの時のみ表示.
				Show(true);
			}
			
			
			BuildFriendList();
		}
		
		#region 内部実装
		
		// リストのビルド.
		private void BuildFriendList() {
			List<Friend> friends = FriendManager.Instance.GetFriendList();
			int friendsCount = friends.Count;
			
			// Example: 12 friends and a maximum of 50 give "12/50".
			friendNumValue.text = string.Format ("{0}/{1}", friendsCount, FriendManager.Instance.GetFriendCountMax());
			UpdateList(friends);
		}
		
		
		// フレンド解除ボタン押下.
		private void ConfirmBreakFriend(Friend friend) {
			
			ModalWindowSController modalWindow = (ModalWindowSController)Jalsato.Service.Common.UIManager.instance.AddView("modalWindowS", null);
			modalWindow.SetMessageYesNoMode( 
				MasterText.Localize("friend_desc_0002"), 	// フレンド解除
				string.Format(MasterText.Localize("friend_desc_0009"), friend.name),		// XX との フレンドを解除してよろしいでしょうか
				string.Empty, 
				delegate() {
					// The request sends the friend's playerId and name rather than the Friend
					// object.
					FriendManager.Instance.RequestBreakFriend(friend.playerId, friend.name, OnFinishBreakFriend);
				},
				delegate() {
									
				}
			);
		}
		// フレンド解除完了コールバック.
		private void OnFinishBreakFriend(ErrorCode errorCode) {
			// Failure codes show nothing, and the list is left as it was.
			if (errorCode == ErrorCode.Ok) {
				// フレンド解除成功
				BuildFriendList();
			}
		}
	    
		#endregion
		
		#region 部品
		
		// リスト情報更新.
		private void UpdateList(List<Friend> list) {
				
			// The template node is switched on only while the list is built from it, then switched
			// off again.
			friendListNode.gameObject.SetActive(true);
			
			// コールバックを割り当てたデータを作りinitializeWithInstantiateに渡す
			List<UIFriendListData> listData = new List<UIFriendListData>();
			foreach(Friend friend in list) {
				// Every row shares ConfirmBreakFriend as its button callback and receives the icon
				// callback given to Init.
				listData.Add(new UIFriendListData(friend, ConfirmBreakFriend, onIconPush));
			}
			
			friendList.InitializeWithInstantiate(	listData.ToArray(), 
											friendListNode,
											FriendSortType.TimeStamp, 
											SortOrder.None
																);
			friendListNode.gameObject.SetActive(false);
		}
		
		#endregion
	}
}
