/*
 * Scrolling list of upgrade material icons built on UIInfinityList. Each
 * CharaUpgradeMaterialListData holds a master item id with possesionNum and requiredNum.
 * UpdateListNode shows the item icon from masterItemId with tapping disabled.
 */
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	using UnityEngine;

	public class CharaUpgradeMaterialListData
	{
		public int masterItemId;
		public int possesionNum;
		public int requiredNum;
	}

	public class UICharaUpgradeMaterialIconList : UIInfinityList<CharaUpgradeMaterialListData, UICharaUpgradeMaterialIconListNode, ItemSortType>
	{
		protected override void InitializeListNode(ListNode node)
		{
		}

		protected override void UpdateListNode(ListNode node, CharaUpgradeMaterialListData data)
		{
			CommonIconWidget iconWidget = node.node.icon;

			if (iconWidget == null)
			{
				return;
			}

			iconWidget.InitializeItemMode(data.masterItemId);
			iconWidget.DisableTap();
		}

		/// <summary>
		/// Only CreateTime is handled, and it orders by masterItemId; any other sort type logs an
		/// error and gives every item key 0.
		/// </summary>
		override protected int GetSortKey(CharaUpgradeMaterialListData data, ItemSortType sortKey)
		{
			switch (sortKey)
			{
			case ItemSortType.CreateTime:
				return data.masterItemId;
			}

			Debug.LogError("undefined sortType:" + sortKey);

			return 0;
		}
	}
}
