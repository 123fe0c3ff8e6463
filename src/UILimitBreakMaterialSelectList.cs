/*
 * Infinite-scroll list of limit-break material rows. Each data row carries an item id plus owned
 * and required counts, and the list draws the icon from that id.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public class LimitBreakMaterialSelectListData
	{
		public int masterItemId;
		public int possesionNum;
		public int requiredNum;
	}

	public class UILimitBreakMaterialSelectList : UIInfinityList<LimitBreakMaterialSelectListData, UILimitBreakMaterialSelectListNode, ItemSortType>
	{
		protected override void InitializeListNode(ListNode node)
		{
			// The row's decide button is routed to the list node's own up action, so taps go
			// through the list's handling.
			node.node.decide.button.onUpAction = node.onUpAction;
		}

		protected override void UpdateListNode(ListNode node, LimitBreakMaterialSelectListData data)
		{
			CommonIconWidget iconWidget = node.node.icon;
			// Rows without an icon widget are left as they are.
			if (iconWidget == null)
			{
				return;
			}

			iconWidget.InitializeItemMode(data.masterItemId);
		}

		protected override int GetSortKey(LimitBreakMaterialSelectListData data,  ItemSortType sortKey)
		{
			// Only NewUnsorted has a key, which is the master item id; any other sort type reports
			// an error and sorts as 0.
			switch (sortKey)
			{
			case ItemSortType.NewUnsorted:
				return data.masterItemId;
			}

			Debug.LogError("undefined sortType:" + sortKey);
			return 0;
		}
	}
}
