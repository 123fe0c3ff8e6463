/*
 * Fills the item screen's icon list from the player's stock, with one Init method for each tab
 * mode. Each Init method walks a player collection and skips entries with no quantity or no master
 * item. It also filters on the event type, then fills pooled UIItemData nodes in order. When the
 * pool runs out, it clones the template node under the same parent. Afterwards it shows the
 * empty-list text if nothing qualified and hides pool nodes that were not used this time. Awake
 * must run before any Init call, because it creates the pool.
 */
using System.Collections.Generic;
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco.Master;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIItemListMenu : MonoBehaviour
	{
		///////////////////////////////////////////////////////////////////////
		/// オブジェクト参照設定
		///////////////////////////////////////////////////////////////////////
		public UIItemData item;				/// アイテム用ノード.

		/// <summary>
		/// アイテムリスト.
		/// </summary>
		public List<UIItemData> itemList;

		/// <summary>
		/// Shown by every Init method only when no entry passed the filters, and hidden otherwise.
		/// </summary>
		public UIText noItemDescription; /// アイテムなし時のテキスト.

		///////////////////////////////////////////////////////////////////////
		/// メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		void Awake()
		{
			// Seeds the pool with the template node itself, so the first shown entry reuses the
			// scene object and clones are made only from the second entry on.
			itemList = new List<UIItemData>()
			{
				item
			};
		}

		/// <summary>
		/// 消費アイテム用で初期化する.
		/// </summary>
		public void InitForConsume()
		{
			int i = 0;
			// Pool size before the loop: slots below it are reused and slots at or above it are
			// cloned. For example, with 3 pooled nodes and 5 qualifying items, indices 3 and 4
			// become new clones.
			int size = itemList.Count;
			UIItemData iconItem = null;

			foreach (IItem missionItem in GameDataManager.Instance.player.itemCollection)
			{
				// Entries with zero or negative quantity are never shown.
				if (missionItem.quantity <= 0)
				{
					continue;
				}

				// Without a master item the icon has nothing to display, so the entry is skipped
				// rather than passed to Init.
				if (missionItem.masterItem == null)
				{
					continue;
				}

				/// イベントアイテムだったら除外
				if (missionItem.masterItem.type == Item.Type.Event)
				{
					continue;
				}

				if (i >= size)
				{
					// Clones are added to itemList and never destroyed, so the pool only grows
					// across calls and later calls reuse it.
					iconItem = GameObject.Instantiate(item) as UIItemData;
					// SetParent with worldPositionStays false places the clone in the same
					// container as the template, using local coordinates. The scale is then forced
					// to one.
					iconItem.transform.SetParent(item.transform.parent, false);
					iconItem.transform.localScale = Vector3.one;

					itemList.Add(iconItem);
				}
				else
				{
					iconItem = itemList[i];
				}

				// A reused node may have been hidden by an earlier call, so it is switched on
				// again here.
				iconItem.gameObject.SetActive(true);
				// The third argument is true only in this consume mode; the other three Init
				// methods pass false.
				iconItem.Init(missionItem.masterItem, missionItem.quantity, true);
				i++;
			}

			// i counts the nodes filled this call, so zero means the empty-list text is shown.
			noItemDescription.gameObject.SetActive(i <= 0);

			/// 使用されていないデータを非表示にする.
			size = itemList.Count;
			// Hides every pooled node past the last one used. For example, if an earlier call
			// showed 5 entries and this one shows 2, nodes 2 to 4 are hidden but stay in the pool.
			for (; i < size; i++)
			{
				itemList[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 更新用で初期化する.
		/// </summary>
		public void InitForUpgrade()
		{
			int i = 0;
			int size = itemList.Count;
			UIItemData iconItem = null;

			// Same flow as InitForConsume, but the entries come from the enhancement materials
			// instead of the item collection.
			foreach (IMaterial material in GameDataManager.Instance.player.materialCollection.GetEnhanceMaterials())
			{
				if (material.quantity <= 0)
				{
					continue;
				}

				if (material.masterItem == null)
				{
					continue;
				}

				/// イベントアイテムだったら除外
				if (material.masterItem.type == Item.Type.Event)
				{
					continue;
				}

				if (i >= size)
				{
					iconItem = GameObject.Instantiate(item) as UIItemData;
					iconItem.transform.SetParent(item.transform.parent, false);
					iconItem.transform.localScale = Vector3.one;

					itemList.Add(iconItem);
				}
				else
				{
					iconItem = itemList[i];
				}

				iconItem.gameObject.SetActive(true);
				iconItem.Init(material.masterItem, material.quantity, false);
				i++;
			}

			noItemDescription.gameObject.SetActive(i <= 0);

			/// 使用されていないデータを非表示にする.
			size = itemList.Count;
			for (; i < size; i++)
			{
				itemList[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 進化用で初期化する.
		/// </summary>
		public void InitForEvolve()
		{
			int i = 0;
			int size = itemList.Count;
			UIItemData iconItem = null;

			// Same flow again, drawing from the evolution materials.
			foreach (IMaterial material in GameDataManager.Instance.player.materialCollection.GetEvolveMaterials())
			{
				if (material.quantity <= 0)
				{
					continue;
				}

				if (material.masterItem == null)
				{
					continue;
				}

				/// イベントアイテムだったら除外
				if (material.masterItem.type == Item.Type.Event)
				{
					continue;
				}

				if (i >= size)
				{
					iconItem = GameObject.Instantiate(item) as UIItemData;
					iconItem.transform.SetParent(item.transform.parent, false);
					iconItem.transform.localScale = Vector3.one;

					itemList.Add(iconItem);
				}
				else
				{
					iconItem = itemList[i];
				}

				iconItem.gameObject.SetActive(true);
				iconItem.Init(material.masterItem, material.quantity, false);
				i++;
			}

			noItemDescription.gameObject.SetActive(i <= 0);

			/// 使用されていないデータを非表示にする.
			size = itemList.Count;
			for (; i < size; i++)
			{
				itemList[i].gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// イベントアイテム用で初期化する.
		/// </summary>
		public void InitForEvent()
		{
			int i = 0;
			int size = itemList.Count;
			UIItemData iconItem = null;

			// Walks the same item collection as InitForConsume with the event filter inverted.
			// Between the two tabs, each stocked item with a master item appears on exactly one of
			// them.
			foreach (IItem missionItem in GameDataManager.Instance.player.itemCollection)
			{
				if (missionItem.quantity <= 0)
				{
					continue;
				}

				if (missionItem.masterItem == null)
				{
					continue;
				}

				/// イベントアイテムの場合のみ表示する.
				if (missionItem.masterItem.type != Item.Type.Event)
				{
					continue;
				}

				if (i >= size)
				{
					iconItem = GameObject.Instantiate(item) as UIItemData;
					iconItem.transform.SetParent(item.transform.parent, false);
					iconItem.transform.localScale = Vector3.one;

					itemList.Add(iconItem);
				}
				else
				{
					iconItem = itemList[i];
				}

				iconItem.gameObject.SetActive(true);
				iconItem.Init(missionItem.masterItem, missionItem.quantity, false);
				i++;
			}

			noItemDescription.gameObject.SetActive(i <= 0);

			/// 使用されていないデータを非表示にする.
			size = itemList.Count;
			for (; i < size; i++)
			{
				itemList[i].gameObject.SetActive(false);
			}
		}
	}
}
