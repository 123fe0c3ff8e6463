/*
 * Builds a list of helper entries by cloning a hidden template item once per helper. The entries
 * are ordered by friend status first and most recent access next. Picking a helper stores it in
 * the shared BattleInfo and calls the close callback. UpdateFriendMark recomputes friend marks
 * against a friend list and re-sorts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;

namespace Jalsato.Service.Noraneco
{
    public class HelperListHelperListViewWidget : Widget
    {
		public CommonButtonWidget selectFriend;
		public UIText criticalValue;
		public UIText criticalLabel;
		public UIText spChargeValue;
		public UIText spChargeLabel;
		public UIText defenseValue;
		public UIText defenseLabel;
		public UIText attackValue;
		public UIText attackLabel;
		public UIText hpValue;
		public UIText hpLabel;
		public UIText friendLabel;
		public UIImage friendMark;
		public UIText playerName;
		public UIText playerRankNum;
		public UIText playerRankLabel;
		public CommonIconWidget characterIcon;
		public UIButton helperListScrollViewItem;
		public RectTransform listContainer;
		public UIScrollView list;
		public RectTransform item;
		public RectTransform container;

		private List<Jalsato.Service.Noraneco.GameData.Helper> helperList;
		/// <summary>
		/// Item widgets created by BuildHelpers, kept in sorted display order. The list is created
		/// in Awake, so Awake must run before Init.
		/// </summary>
		private List<UIHelperItem> gameObjectList;

		private BattleInfo battleInfo;

		Action onClose;
		public HelperListHelperListViewWidget()
		{
		}

		void Awake()
		{
			gameObjectList = new List<UIHelperItem> ();
			item.gameObject.SetActive (false);
		}

		public bool AlreadyExistHelperList()
		{
			return helperList != null && helperList.Count > 0;
		}
		public void SetBattleInfo (BattleInfo info)
		{
			battleInfo = info;
		}
		public void Init (BattleInfo info, List<Helper> list, Action<Helper> onIconPush, Action onClose)
		{
			this.onClose = onClose;
			battleInfo = info;
			helperList = list;
			
			item.gameObject.SetActive (false);

			this.BuildHelpers (onIconPush);

		}
		private void BuildHelpers (Action<Helper> onIconPush)
		{ 
			// The template is briefly activated while it is cloned and hidden again at the end.
			item.gameObject.SetActive (true);
			foreach(var helper in helperList)
			{
				var instance = (GameObject)GameObject.Instantiate(item.gameObject);
				instance.SetActive(true);
				var transform = instance.GetComponent<RectTransform>();
				// Each clone is parented to container, with its scale reset to one.
				transform.transform.SetParent(container);
				transform.localScale = Vector3.one;
				var widget = instance.GetComponent<UIHelperItem>();
				gameObjectList.Add(widget);
				widget.Init(helper, OnPushHelper, onIconPush);
			}

			//並び替え
			SortHelper ();

			//元はヘルパー情報がどう足りなかったため、先に非表示
			item.gameObject.SetActive (false);
		}
		/// <summary>
		/// The chosen helper is written into the BattleInfo given to Init or SetBattleInfo before
		/// the close callback runs.
		/// </summary>
		private void OnPushHelper(Helper helper)
		{
			battleInfo.helper = helper;
			if(this.onClose != null)
			{
				onClose();
			}
		}

		/// <summary>
		/// Compares each item's player id with every friend's id, scanning both lists in full, and
		/// then re-sorts the items.
		/// </summary>
		public void UpdateFriendMark(List<Friend> friendList)
		{
			bool isFriend = false;
			foreach(var helper in gameObjectList)
			{
				isFriend = false;
				foreach(var friend in friendList)
				{
					if(helper.GetPlayerId() == friend.playerId)
					{
						isFriend = true;
						break;
					}
				}
				helper.UpdateFriendMark(isFriend);
			}
			SortHelper();

		}
		/// <summary>
		/// Sibling order follows the sorted list, so the visible order matches CompareHelper.
		/// </summary>
		void SortHelper()
		{
			gameObjectList.Sort(CompareHelper);
			foreach(var helper in gameObjectList)
			{
				helper.transform.SetAsLastSibling();
			}

		}
		/// <summary>
		/// Higher friendStatus comes first, and ties go to the larger lastAccessedAt. Two items
		/// with equal status and times 200 and 100 put 200 first.
		/// </summary>
		private static int CompareHelper(UIHelperItem a, UIHelperItem b)
		{
			int c = b.friendStatus - a.friendStatus;
			if( c != 0)
			{
				return c;
			}
			return b.lastAccessedAt - a.lastAccessedAt;
		}
    }
}
