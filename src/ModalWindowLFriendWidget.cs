/*
 * Builds a five-tab friend management modal. Init registers the tab menu to receive badge updates
 * from the shared FriendManager singleton, binds each tab button to a switch method and opens the
 * friend-list tab first. Every switch method stores the selected tab on FriendManager, updates the
 * tab visuals, deactivates all five menus and then initializes only the chosen one. Icon presses
 * in four of the menus open a separate "modalWindowM" view in profile mode for the pressed friend.
 * The modal's own visibility is driven through a CanvasGroup alpha, which Init sets to 1 and Close
 * sets to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// フレンド管理モーダルウィジェット
	/// </summary>
	public class ModalWindowLFriendWidget : Widget
	{
		//申請一覧
		public UIImage line;
		public UIText pendingNumValue;
		public UIText pendingNumLabel;
		public UIText pendingDescription;
		public UIButton pendingListScrollViewItem;
		public RectTransform pendingListContainer;
		public UIScrollView pendingList;
		public UIText pendingApplyTime;
		public CommonButtonWidget approval;
		public CommonButtonWidget denial;
		public UIText pendingLastLogin;
		public UIText pendingPlayerComment;
		public UIText pendingPlayerName;
		public UIText pendingPlayerRankNum;
		public UIText pendingPlayerRankLabel;
		public CommonIconWidget pendingCharaIcon;
		public RectTransform pendingListItem;
		public RectTransform pending;

		//申請中一覧
		public UIText applyingNumValue;
		public UIText applyingNumLabel;
		public UIText applyingDescription;
		public UIButton applyingListScrollViewItem;
		public RectTransform applyingListContainer;
		public UIScrollView applyingList;
		public UIText applyTime;
		public CommonButtonWidget applyRelease;
		public UIText applyingLastLogin;
		public UIText applyingPlayerComment;
		public UIText applyingPlayerName;
		public UIText applyingPlayerRankNum;
		public UIText applyingPlayerRankLabel;
		public CommonIconWidget applyingCharaIcon;
		public RectTransform applyingListItem;
		public RectTransform applying;

		//探す
		public UIText notApplicable;
		public UIButton searchListScrollViewItem;
		public RectTransform searchListContainer;
		public UIScrollView searchList;
		public CommonButtonWidget apply;
		public UIText searchLastLogin;
		public UIText searchPlayerComment;
		public UIText searchPlayerName;
		public UIText searchPlayerRankNum;
		public UIText searchPlayerRankLabel;
		public CommonIconWidget searchCharaIcon;
		public RectTransform searchListItem;
		public CommonButtonWidget searchStart;
		public UIText inputValue;
		public UIButton inputUser;
		public UIText searchLabel;
		public RectTransform search;

		//フレンド一覧
		public UIText friendNumValue;
		public UIText friendNumLabel;
		public UIButton listListScrollViewItem;
		public RectTransform listListContainer;
		public UIScrollView listList;
		public CommonButtonWidget friendRelease;
		public UIText listLastLogin;
		public UIText listPlayerComment;
		public UIText listPlayerName;
		public UIText listPlayerRankNum;
		public UIText listPlayerRankLabel;
		public CommonIconWidget listCharaIcon;
		public RectTransform listListItem;
		public RectTransform list;

		//通知
		public UIText onInviteLabel;
		public UIImage onInvite;
		public UIText switchInviteLabel;
		public UIButton switchInvite;
		public UIText batchInviteValue;
		public UIImage batchInvite;

		public UIText onPendingLabel;
		public UIImage onPending;
		public UIText switchPendingLabel;
		public UIButton switchPending;
		public UIText batchPendingValue;
		public UIImage batchPending;

		public UIText onWeeklyLabel;
		public UIImage onApplying;
		public UIText switchApplyingLabel;
		public UIButton switchApplying;
		public UIText batchApplyingValue;
		public UIImage batchApplying;

		public UIText onSearchLabel;
		public UIImage onSearch;
		public UIText switchSearchLabel;
		public UIButton switchSearch;
		public UIText batchSearchValue;
		public UIImage batchSearch;

		public UIText onListLabel;
		public UIImage onList;
		public UIText switchListLabel;
		public UIButton switchList;
		public UIText batchListValue;
		public UIImage batchList;

		public RectTransform switchButton;
		public UIText title;
		public UIFriendTabMenu tabMenu;
		public UIFriendInviteMenu friendInviteMenu;
		public UIFriendListMenu friendListMenu;
		public UIFriendSearchMenu friendSearchMenu;
		public UIFriendApplyingListMenu applyingListMenu;
		public UIFriendApprovalListMenu approvalListMenu;

		/// <summary>
		/// Init and Close change visibility only through this alpha. Init resets it to 1, so a
		/// modal hidden by Close shows again when it is initialized again.
		/// </summary>
		public CanvasGroup canvasGroup;

		/// <summary>
		/// モーダルのインとアゥトトランジションを制御する
		/// Animator で Show と Hide を分けているのは、初期表示のババを隠すため
		/// </summary>
		public void OnEntryAnimation ()
		{
			gameObject.GetComponent<Animator>().Play("ShowStart");
		}
		public void OnExitAnimation ()
		{
			gameObject.GetComponent<Animator>().Play("HideStart");
		}

		public void Init ()
		{
			// Plain assignment replaces any handler already set on the singleton, so only the most
			// recently initialized friend modal receives badge counts.
			Singleton<FriendManager>.Instance.onUpdateBadge = tabMenu.SetBadgeCount;
			friendListMenu.gameObject.SetActive(false);
			friendSearchMenu.gameObject.SetActive(false);
			applyingListMenu.gameObject.SetActive(false);
			approvalListMenu.gameObject.SetActive(false);
			friendInviteMenu.gameObject.SetActive(false);

			canvasGroup.alpha = 1.0f;

			// Each tab button gets the same first argument 0 and the switch method to run when it
			// is pressed.
			tabMenu.friendTab.Init (0, SwitchFriend);
			tabMenu.searchTab.Init (0, SwitchSearch);
			tabMenu.applyingTab.Init (0, SwitchApplying);
			tabMenu.approvalTab.Init (0, SwitchApproval);
			tabMenu.inviteTab.Init (0, SwitchInvite);

			//初期状態を設定
			SwitchFriend ();
		}

		/// <summary>
		/// メニュー全部隠す
		/// </summary>
		private void HideAll ()
		{
			friendListMenu.gameObject.SetActive(false);
			friendSearchMenu.gameObject.SetActive(false);
			applyingListMenu.gameObject.SetActive(false);
			approvalListMenu.gameObject.SetActive(false);
			friendInviteMenu.gameObject.SetActive(false);
		}

		/// <summary>
		/// Selects the friend-list tab. The tab is stored on FriendManager first, then the tab bar
		/// is updated, all menus are deactivated and the friend list menu is initialized with
		/// OnIconPush as its icon handler. The other four switch methods follow the same order.
		/// </summary>
		private void SwitchFriend ()
		{
			Singleton<FriendManager>.Instance.tab = FriendManager.Tab.FriendList;
			
			tabMenu.SetFriendTab ();
			// Hiding comes before Init so that the menu being opened is the last one touched.
			// Reversing the two calls would deactivate the menu that was just initialized.
			HideAll();
			
			friendListMenu.Init (OnIconPush);	// friendListMenu は enable されてから
		}

		private void SwitchSearch ()
		{
			Singleton<FriendManager>.Instance.tab = FriendManager.Tab.Search;
			
			tabMenu.SetSearchTab ();
			HideAll();
			
			friendSearchMenu.Init (OnIconPush);
		}

		private void SwitchApplying ()
		{
			Singleton<FriendManager>.Instance.tab = FriendManager.Tab.Applying;
			
			tabMenu.SetApplyingTab ();
			HideAll();
			
			applyingListMenu.Init (OnIconPush);
		}
		
		private void SwitchApproval ()
		{
			Singleton<FriendManager>.Instance.tab = FriendManager.Tab.Approve;
			
			tabMenu.SetApprovalTab ();
			HideAll();
			
			approvalListMenu.Init (OnIconPush);
		}
		
		private void SwitchInvite()
		{
			Singleton<FriendManager>.Instance.tab = FriendManager.Tab.Invite;
			
			tabMenu.SetInviteTab ();
			HideAll();
			
			// The invite menu gets null instead of OnIconPush, so no profile window is wired to it
			// from here.
			friendInviteMenu.Init (null);
		}

		/// <summary>
		/// 外側のキャンバスのモーダル外POPを消すとちらつかないので、
		/// ババが見えないように画面外に移動は互換性怪しいので（多分動く）、
		/// CanvasGroup を使って、これを消してババが見えないようにする
		/// </summary>
		public void Close ()
		{
			canvasGroup.alpha = 0.0f;
		}

		/// <summary>
		/// Opens a new "modalWindowM" view and fills its profile mode from the pressed friend.
		/// Status is passed as its integer enum value. Guild name, character level, master object,
		/// weapon level and master weapon are read through nested members of the friend data. The
		/// two nulls and the final true are passed as fixed arguments.
		/// </summary>
		private void OnIconPush (GameData.Friend friendData, GameData.FriendStatus status)
		{
			ModalWindowMController profileController = UIManager.instance.AddView ("modalWindowM", null) as ModalWindowMController;
			profileController.SetProfileMode (
				friendData.playerId,
				friendData.name,
				friendData.guild.name,
				(int)status,
				friendData.comment,
				friendData.rank,
				friendData.lastAccessedAt,
				friendData.character.level,
				friendData.character.masterObject,
				friendData.character.weapon.level,
				friendData.character.weapon.masterWeapon,
				null,
				null,
				true
				);
		}

		/// <summary>
		/// Shows or hides, as one unit, the CanvasGroup on this widget's parent and the CanvasGroup
		/// of the current "modalWindowM" view. True gives alpha 1 with input enabled; false gives
		/// alpha 0 with raycasts and interaction blocked. Each group is changed only if it exists,
		/// so a missing parent group or an absent profile view is skipped.
		/// </summary>
		private void ShowModal (bool flag)
		{
			var own = (transform.parent).GetComponent<CanvasGroup> ();
			if (own != null) {
				own.alpha = flag ? 1.0f : 0.0f;
				own.blocksRaycasts = flag;
				own.interactable = flag;
			}

			ViewController modal = UIManager.instance.GetView ("modalWindowM", null);
			if (modal != null) {
				own = modal.GetComponent<CanvasGroup>();
				if (own != null) {
					own.alpha = flag ? 1.0f : 0.0f;
					own.interactable = flag;
					own.blocksRaycasts = flag;
				}
			}
		}
	}
}
