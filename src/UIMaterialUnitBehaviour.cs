/*
 * One row of a material table: a group label and up to three icon and quantity pairs.
 * UIMaterialIconList turns each UIMaterialListData into a row by calling Initialize with the group
 * name and materials, then disables tapping on all three icons. Rows are ordered by the stored
 * sortingOrder whatever sort key is asked for. Setup can swap in other label, icon and text
 * references before Initialize runs.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// マテリアルアイコンテーブルに表示されるユニット.
	/// </summary>
	public class UIMaterialUnitBehaviour : MonoBehaviour
	{
		public CommonIconWidget materialIconLeft;

		public CommonIconWidget materialIconCenter;

		public CommonIconWidget materialIconRight;

		public UIText groupName;

		public UIText quntityLeft;

		public UIText quntityCenter;

		public UIText quntityRight;

		/// <summary>
		/// 情報をセットアップする.
		/// </summary>
		/// <param name="groupName">Group name.</param>
		public void Setup(UIText groupName,
							CommonIconWidget iconLeft,
							CommonIconWidget iconCenter,
							CommonIconWidget iconRight,
							UIText quntityLeft,
							UIText quntityCenter,
							UIText quntityRight)
		{
			// Only replaces references; nothing is drawn until Initialize runs.
			this.groupName = groupName;

			materialIconLeft = iconLeft;
			materialIconCenter = iconCenter;
			materialIconRight = iconRight;

			this.quntityLeft = quntityLeft;
			this.quntityCenter = quntityCenter;
			this.quntityRight = quntityRight;
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		public void Initialize(string name, IMaterial[] materalList)
		{
			groupName.text = name;

			CommonIconWidget[] icons = new CommonIconWidget[] { materialIconLeft, materialIconCenter, materialIconRight };
			UIText[] quantitys = new UIText[] { quntityLeft, quntityCenter, quntityRight };

			// A fourth or later material is ignored. With fewer than three, the unused slots are
			// not touched and keep whatever they showed before; two materials fill only the left
			// and center slots.
			for (int i = 0, size = materalList.Length; i < size; ++i)
			{
				IMaterial m = materalList[i];
				if (i < icons.Length && i < quantitys.Length)
				{
					quantitys[i].text = m.quantity.ToString();
					// Each material needs a non-null master item, because it is read here without
					// a check.
					icons[i].InitializeItemMode(m.masterItem.id);
				}
			}
		}
	}

	public class UIMaterialListData
	{
		public int sortingOrder;
		public string groupName;
		public IMaterial[] materials;

		public UIMaterialListData(int sortingOrder, string groupName, IMaterial[] materials)
		{
			this.sortingOrder = sortingOrder;
			this.groupName = groupName;
			this.materials = materials;
		}
	}

	public class UIMaterialIconList : UIIconList<UIMaterialListData, ItemSortType>
	{

		protected override void InitializeListItem(ListNode node)
		{
			UIMaterialUnitBehaviour unit = node.obj.GetComponent<UIMaterialUnitBehaviour>();
			// Nodes without this component are skipped.
			if (unit == null)
			{
				return;
			}
			unit.Initialize(node.data.groupName, node.data.materials);
			unit.materialIconLeft.DisableTap();
			unit.materialIconCenter.DisableTap();
			unit.materialIconRight.DisableTap();
		}

		protected override int GetSortingOrderValue(UIMaterialListData data, ItemSortType sortKey)
		{
			// The sort key is not consulted; sortingOrder alone decides the order.
			return data.sortingOrder;
		}
	}
}
