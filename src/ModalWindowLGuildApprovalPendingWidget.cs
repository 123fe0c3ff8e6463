/*
 * Lists the players waiting to join the guild and lets the viewer approve or reject each one. Init
 * resets the counter, hides the rows built earlier and asks GuildDataManager for the request list.
 * The callback then does one of three things: it shows an error dialog, shows an empty count, or
 * sorts the requests by creation time and builds one UIGuildRequestUserItem row per request. Rows
 * are cloned from a template and pooled, so repeated Init calls reuse earlier clones. A successful
 * approve or reject hides its row and lowers the shown count.
 */
using System;
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;
using UnityEngine.UI ;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// ギルドに加入申請まちのユーザー一覧モーダルウインドウ
	/// </summary>
	public class ModalWindowLGuildApprovalPendingWidget : Widget
	{
		//左側のエリア
		public UIText memberNumValue;
		public UIText memberNumLabel;
		public RectTransform memberNum;
		
		//右側のエリア
		public UIButton listScrollViewItem;
		public RectTransform listContainer;
		public UIScrollView list;

		//リストアイテム
		public CommonButtonWidget rejection;
		public CommonButtonWidget approval;
		public CommonButtonWidget openProfile;
		public UIText lastLogin;
		public UIText playerComment;
		public UIText playerName;
		public UIText playerRankNum;
		public UIText playerRankLabel;
		public CommonIconWidget charaIcon;
		public RectTransform listItem;

		public UIText approvalDescription;
		public UIText notApplicable;

		/// <summary>
		/// This is the template row. BuildRequestList activates it briefly while cloning and
		/// deactivates it again afterwards.
		/// </summary>
		public UIGuildRequestUserItem item;
		public Transform container;	//listItemの親
		
		private List<Jalsato.Service.Noraneco.GameData.GuildJoinRequest> requestList;
		/// <summary>
		/// Pool of row GameObjects kept across Init calls; entry i is reused for the i-th request.
		/// </summary>
		private List<GameObject> gameObjectList;

		/// <summary>
		/// モーダルのインとアゥトトランジションを制御する
		/// Animator で Show と Hide を分けているのは、初期表示のババを隠すため
		/// </summary>
		public void OnEntryAnimation ()
		{
			gameObject.GetComponent<Animator>().Play ("ShowStart");
		}
		public void OnExitAnimation ()
		{
			gameObject.GetComponent<Animator>().Play ("HideStart");
		}

		private void Awake ()
		{
			// The maximum is read from the master parameter once per Awake and becomes the
			// denominator of the "count/max" text.
			requestMax = MasterParameter.Get("guild_join_request_wait_count_max").GetValue<int>();
			
			memberNumValue.text = string.Empty;
		}

		private Action onDecide;
		/// <summary>
		/// Passed unchanged to every row's Init, so each row decides when to call it.
		/// </summary>
		private Action<string, GameData.Guild.Member, Action> onShowDetail;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init (Action onDecide, Action<string, GameData.Guild.Member, Action> onShowDetail)
		{
			requestCount = 0;
			this.onShowDetail = onShowDetail;
			this.onDecide = onDecide;
			
			if (gameObjectList == null) {
				gameObjectList = new List<GameObject>();
			}
			
			// The container stays hidden until BuildRequestList runs, so an error or an empty
			// result shows no rows.
			container.gameObject.SetActive(false);
			HideList();
			GetApprovalList();
		}
		
		/// <summary>
		/// 既存リストを隠す
		/// </summary>
		private void HideList ()
		{
			foreach (GameObject obj in gameObjectList) {
				obj.SetActive (false);
			}
		}

		/// <summary>
		/// 申請待ちリストをサーバーから取ってきます
		/// </summary>
		private void GetApprovalList ()
		{
			Singleton<GuildDataManager>.Instance.GetJoinRequestListTo(true, FinishGetApprovalList);
		}

		private void FinishGetApprovalList (GameData.ErrorCode errorCode, IList<GameData.GuildJoinRequest> reqList)
		{
			// GuildRequestNotFound is let through to the list handling below, so only other
			// non-zero codes show this error dialog, whose OK button runs onDecide.
			if ((errorCode != 0) && errorCode != GameData.ErrorCode.GuildRequestNotFound) {
				// 申請待ち＆エラー
				ModalWindowSController controller = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
				// Puts the dialog canvas at a fixed high sorting order so it draws above canvases
				// with a lower order, as OnApprove and OnDeny also do.
				controller.GetComponent<Canvas>().sortingOrder	= 9013;
				controller.SetMessageOKMode (
					MasterText.Localize("guild_modal_title_0015"),
					MasterText.Localize("guild_desc_0022"),
					MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
					onDecide);

				return;
			}

			requestList = new List<GameData.GuildJoinRequest> (reqList);

			//申請を申請日時で並び変える古いものから
			requestList.Sort (
				delegate (Jalsato.Service.Noraneco.GameData.GuildJoinRequest a, Jalsato.Service.Noraneco.GameData.GuildJoinRequest b) {
					// The result is positive when a was created later, so the list ends up
					// ascending. For example, requests created at 200 and 100 end up as 100 then
					// 200, oldest first.
					return a.createdAt - b.createdAt;
				} );

			if (requestList == null || requestList.Count <= 0) {
				// With zero requests the text reads "0/max" and no rows are built, because the
				// container is still hidden from Init.
				memberNumValue.text = string.Format("{0}/{1}", requestList.Count.ToString(), requestMax);
				return;
			}

			BuildRequestList ();
		}

		private int requestCount;

		/// <summary>
		/// For example, 3 pending requests with a maximum of 10 show "3/10".
		/// </summary>
		private void SetRequestCount (int count)
		{
			// guild_join_request_wait_count_max パラメーター = ギルドへの参加申請１からの情報を取得できる件数
			memberNumValue.text = string.Format("{0}/{1}", count.ToString(), requestMax);
		}
		private int requestMax;

		/// <summary>
		/// リクエストリストを構築
		/// </summary>
		private void BuildRequestList ()
		{
			requestCount = requestList.Count;
			HideList();
			SetRequestCount(requestCount);
			
			container.gameObject.SetActive(true);
			item.gameObject.SetActive(true);
			
			int i = 0;
			int size = gameObjectList.Count;
			UIGuildRequestUserItem clone = null;
			// Requests whose index is below the pool size reuse an existing GameObject; for higher
			// indexes a new clone of the template is made and added to the pool. With 2 pooled
			// rows and 3 requests, rows 0 and 1 are reused and row 2 is cloned. Pooled rows beyond
			// the request count stay hidden from HideList.
			foreach (GameData.GuildJoinRequest gjr in requestList) {
				if (size > i) {
					clone = gameObjectList[i].GetComponent<UIGuildRequestUserItem>();
				} else {
					clone = GameObject.Instantiate(item) as UIGuildRequestUserItem;
					gameObjectList.Add(clone.gameObject);
				}
				clone.gameObject.SetActive(true);
				RectTransform t = clone.GetComponent<RectTransform> ();
				t.transform.SetParent (container);
				// SetParent keeps world scale by default, which can change the local scale, so the
				// scale is reset to one here.
				t.localScale = Vector3.one;
				clone.Init (gjr, OnApprove, OnDeny, onShowDetail);
				i++;
			}
			
			// The template is hidden again so only clones appear in the container.
			item.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// 承認
		/// </summary>
		/// <param name="go">Go.</param>
		/// <param name="request">Request.</param>
		private void OnApprove(GameObject go, GameData.GuildJoinRequest request)
		{
			// The communication indicator shows while the approval is sent and stops in the
			// callback. On a zero error the row is hidden, the count is lowered and a success
			// dialog appears whose OK runs onDecide. Any other error shows a failure dialog with
			// the requester's name and an OK that does nothing.
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication (true);
			
			Singleton<GuildDataManager>.Instance.ApproveJoinGuild(request,
			                                                      delegate(GameData.ErrorCode error) {
				SingletonMonoBehaviour<GameSceneManager> .Instance.StopUnderCommunication ();
				
				if (error == 0) {
					go.SetActive(false);
					requestCount--;
					SetRequestCount(requestCount);
					ModalWindowSController controller = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
					controller.GetComponent<Canvas> ().sortingOrder = 9013;
					controller.SetMessageOKMode (
						MasterText.Localize("guild_modal_title_0016"),
						string.Format(MasterText.Localize("guild_desc_0023"), request.name),
						MasterText.Localize("button_label_0001"), CommonButtonWidget.CommonButtonType.Normal,
						onDecide);
				} else {
					ModalWindowSController controller = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
					controller.GetComponent<Canvas> ().sortingOrder = 9013;
					controller.SetMessageOKMode (
						MasterText.Localize("guild_modal_title_0017"),
						string.Format(MasterText.Localize("guild_desc_0024"), request.name),
						MasterText.Localize("button_label_0001"),
						CommonButtonWidget.CommonButtonType.Normal,
						() => { return; });
				}
			});
		}
		
		/// <summary>
		/// 拒否
		/// </summary>
		/// <param name="go">Go.</param>
		/// <param name="request">Request.</param>
		private void OnDeny(GameObject go, GameData.GuildJoinRequest request)
		{
			// Same flow as OnApprove but using RejectJoinGuild, except that the OK of the success
			// dialog does nothing instead of running onDecide.
			SingletonMonoBehaviour<GameSceneManager>.Instance.PlayUnderCommunication (true);
			
			Singleton<GuildDataManager>.Instance.RejectJoinGuild(request, delegate(GameData.ErrorCode error) {
				SingletonMonoBehaviour<GameSceneManager>.Instance.StopUnderCommunication();
				
				if (error == 0) {
					go.SetActive(false);
					requestCount--;
					SetRequestCount(requestCount);
					ModalWindowSController controller = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
					controller.GetComponent<Canvas> ().sortingOrder = 9013;
					controller.SetMessageOKMode (
						MasterText.Localize("guild_modal_title_0018"),
						string.Format(MasterText.Localize("guild_desc_0025"), request.name),
						MasterText.Localize("button_label_0001"),
						CommonButtonWidget.CommonButtonType.Normal,
						() => { return; });
				} else {
					ModalWindowSController controller = UIManager.instance.AddView ("modalWindowS", null) as ModalWindowSController;
					controller.GetComponent<Canvas> ().sortingOrder = 9013;
					controller.SetMessageOKMode (
						MasterText.Localize("guild_modal_title_0019"),
						string.Format(MasterText.Localize("guild_desc_0026"), request.name),
						MasterText.Localize("button_label_0001"),
						CommonButtonWidget.CommonButtonType.Normal,
						() => { return; });
				}
			});
		}
	}
}
