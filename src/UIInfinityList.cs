/*
 * Shows a large, sorted data array through a small fixed grid of recycled UI nodes inside a scroll
 * view. Either Initialize method stores the callbacks and line sizes, then InitializeList wraps
 * each item in a ListData with precomputed sort keys, sorts them, sizes the container for every
 * line and wraps each node in a ListNode. After that, Update and the scroll listener call
 * UpdateListNodes, which turns the scroll position into a first visible line, moves nodes into
 * place and rebinds only the nodes whose data changed. Subclasses hook in through the virtual
 * InitializeListData, InitializeListNode, UpdateListNode and GetSortKey methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
	public abstract class UIInfinityList<TData, TNode, TSort> : MonoBehaviour
	where TNode : MonoBehaviour
	{
		/// <summary>
		/// Returns an integer key for one data item under one sort mode. Keys are compared by
		/// subtraction, so in ascending order a larger main key sorts later.
		/// </summary>
		public delegate int SortDelegate(TData data, TSort sort);

		/// <summary>
		/// Wraps one source item with the keys the comparers read: sortGroup, the main sortingOrder
		/// for the chosen mode, and one sub-key per TSort value. isDirty marks that the item's node
		/// must be rebound on the next vertical pass.
		/// </summary>
		protected class ListData
		{
			private int[] subSortingOrders;

			public ListData(TData data, TSort sortKey, SortDelegate sortKeyFunc)
			{
				this.data = data;
				sortGroup = 0;

				// There is one slot per TSort value. SetupSortingOrderValues indexes the array by
				// each enum value cast to int, so TSort's values must run from 0 to count-1 or the
				// write goes out of range.
				subSortingOrders = new int[Enum.GetValues(typeof(TSort)).Length];
				SetupSortingOrderValues(sortKey, sortKeyFunc);
			}

			public TData data { get; private set; }
			public int sortGroup { get; set; }

			public int sortingOrder { get; set; }
			public int GetSubSortingOrder(int index)
			{
				if (index < subSortingOrders.Length)
				{
					return subSortingOrders[index];
				}

				return 0;
			}

			public bool isDirty = true;

			/// <summary>
			/// With null data or no key function every key stays 0. Otherwise the key function runs
			/// once for the chosen mode and once for each TSort value, so comparisons never call
			/// back into subclass code.
			/// </summary>
			private void SetupSortingOrderValues(TSort sortKey, SortDelegate sortKeyFunc)
			{
				if (data == null)
				{
					return;
				}

				if (sortKeyFunc != null)
				{
					this.sortingOrder = sortKeyFunc((TData)data, sortKey);

					foreach (var value in Enum.GetValues(typeof(TSort)))
					{
						subSortingOrders[(int)value] = sortKeyFunc((TData)data, (TSort)value);
					}
				}
			}
		}

		/// <summary>
		/// Pairs one recycled view node with the data it currently shows. index is the sortedData
		/// position it was last bound to; it starts at -1, so the first pass never treats the node
		/// as already bound.
		/// </summary>
		protected class ListNode
		{
			public ListNode(TNode node)
			{
				this.node = node;
				index = -1;
			}

			public TNode node { get; private set; }
			public TData data { get; private set; }
			public Action onUpAction { get; set; }
			public Action onPressAction { get; set; }
			public CanvasGroup canvasGroup;
			public bool visible;
			public int index;

			public void SetData(TData data)
			{
				this.data = data;
			}

			/// <summary>
			/// With a CanvasGroup, hiding makes the node transparent and stops it taking raycasts
			/// while it stays active. Without one, the GameObject itself is deactivated.
			/// </summary>
			public void SetVisible(bool b)
			{
				visible = b;

				if (b)
				{
					if (canvasGroup != null)
					{
						canvasGroup.alpha = 1;
						canvasGroup.blocksRaycasts = true;
					}
					else
					{
						node.gameObject.SetActive(true);
					}
				}
				else if (canvasGroup != null)
				{
					canvasGroup.alpha = 0;
					canvasGroup.blocksRaycasts = false;
				}
				else
				{
					node.gameObject.SetActive(false);
				}
			}
		}

		public RectTransform listContainer = null;
		public UIScrollView scrollView = null;
		public RectOffset padding;
		public Vector2 cellSize = Vector2.zero;
		public Vector2 spacing = Vector2.zero;
		public bool horizontal = false;
		public bool vertical = true;

		protected TData[] source;
		protected List<ListData> sortedData = new List<ListData>();
		protected ListNode[,] listNodes;
		protected TData selectedData;
		protected TNode selectedNode;

		/// <summary>
		/// Pitch of one column and one row (cell plus spacing), set by both Initialize methods.
		/// Every node position and line index is derived by dividing by these.
		/// </summary>
		private float lineWidth;
		private float lineHeight;

		private Action<TData> onSelect;
		public Action<TData> onPress;
		public Action<TData, TNode> onUpdate;
		public Action<TData, TNode> onAnimation;

		private bool initialized = false;
		/// <summary>
		/// First visible line from the last pass. It is reset to -1 on initialization, so the first
		/// pass always sees a change.
		/// </summary>
		private int scrollIndex;

		/// <summary>
		/// Node grid indexed [row, column]. AddTail reads its dimensions, so one of the Initialize
		/// methods must run first.
		/// </summary>
		private TNode[,] listItems;

		public TSort sortType { get; set; }
		public SortOrder sortOrder { get; set; }

		public TData selected
		{
			get { return selectedData == null ? default(TData) : selectedData; }
		}

		protected virtual void InitializeListData(ListData data) { }
		protected virtual void InitializeListNode(ListNode node) { }
		protected virtual void UpdateListNode(ListNode node, TData data) { }
		protected virtual int GetSortKey(TData data, TSort sortKey) { return 0; }
		public virtual void Clear() { }

		public void Initialize(TData[] src, TNode[,] nodes, TSort sortType, SortOrder sortOrder, Action<TData> onSelect, Action<TData, TNode> onUpdate = null, Action<TData> onPress = null, bool isResetNormalizedPosition = true)
		{
			this.onSelect = onSelect;
			this.onUpdate = onUpdate;
			this.onPress = onPress;
			scrollIndex = -1;

			lineWidth = cellSize.x + spacing.x;
			lineHeight = cellSize.y + spacing.y;
			
			listItems = nodes;

			InitializeList(src, nodes, sortType, sortOrder, isResetNormalizedPosition);
		}

		public void InitializeWithInstantiate(TData[] src, TNode node, TSort sortType, SortOrder sortOrder, Action<TData> onSelect = null, Action<TData, TNode> onUpdate = null, Action<TData> onPress = null, bool isResetNormalizedPosition = true)
		{
			this.onSelect = onSelect;
			this.onUpdate = onUpdate;
			this.onPress = onPress;
			scrollIndex = -1;

			lineWidth = cellSize.x + spacing.x;
			lineHeight = cellSize.y + spacing.y;

			// Nodes are instantiated only on the first call, and later calls reuse the same grid.
			// The grid holds the whole lines that fit in the viewport plus two extra lines on each
			// scrolling axis; for example, a 500-high viewport with lineHeight 110 gives 4 + 2 = 6
			// rows.
			if (listItems == null)
			{
				int w = (int)((scrollView.transform as RectTransform).rect.width / lineWidth) + (horizontal ? 2 : 0);
				int h = (int)((scrollView.transform as RectTransform).rect.height / lineHeight) + (vertical ? 2 : 0);

				listItems = new TNode[h, w];

				for (int y = 0; y < h; ++y)
				{
					for (int x = 0; x < w; ++x)
					{
						// 新たに追加したノードを生成する
						var gobj = UnityEngine.Object.Instantiate(node.gameObject) as GameObject;
						gobj.transform.SetParent(listContainer.transform, false);

						listItems[y, x] = gobj.GetComponent<TNode>();
					}
				}
			}

			InitializeList(src, listItems, sortType, sortOrder, isResetNormalizedPosition);
		}

		private void InitializeList(TData[] src, TNode[,] nodes, TSort sortType, SortOrder sortOrder, bool isResetNormalizedPosition = true)
		{
			source = src;
			this.sortType = sortType;
			this.sortOrder = sortOrder;

			if (isResetNormalizedPosition)
			{
				scrollView.verticalNormalizedPosition = 1f;
				scrollView.horizontalNormalizedPosition = 0f;
			}
			// Scrolling and scrollbars start switched off. EnableScrollIfOverflowing turns them
			// back on only for axes where the container exceeds the viewport.
			scrollView.vertical = false;
			scrollView.horizontal = false;
			if (scrollView.verticalScrollbar != null)
			{
				scrollView.verticalScrollbar.gameObject.SetActive(false);
			}
			if (scrollView.horizontalScrollbar != null)
			{
				scrollView.horizontalScrollbar.gameObject.SetActive(false);
			}

			// Sort keys for each item are computed once here, for the sortType passed in.
			sortedData.Clear();
			for (int i = 0; i < src.Length; ++i)
			{
				sortedData.Add(CreateListData(src[i], sortType));
			}

			// A SortOrder other than Ascending or Descending leaves the items in source order.
			if (sortOrder == SortOrder.Ascending)
			{
				sortedData.Sort(CompareAscending);
			}
			else if (sortOrder == SortOrder.Descending)
			{
				sortedData.Sort(CompareDescending);
			}

			// The container is sized for every item, not just the nodes. In vertical mode the
			// column count is the grid's width and the row count is items divided by that width,
			// rounded up; for example, 25 items on a 3-wide grid give 9 rows. Horizontal mode does
			// the same using the grid's height.
			int width = horizontal ?
				Mathf.CeilToInt((float)src.Length / (float)nodes.GetLength(0)) :
				nodes.GetLength(1);

			int height = vertical ?
				Mathf.CeilToInt((float)src.Length / (float)nodes.GetLength(1)) :
				nodes.GetLength(0);

			RectTransform tr = listContainer.transform as RectTransform;
			tr.sizeDelta = new Vector2(
				width * lineWidth + padding.left + padding.right,
				height * lineHeight + padding.top + padding.bottom);

			// Wrappers are built only on the first call; later calls keep the existing ListNode
			// objects.
			if (listNodes == null)
			{
				listNodes = new ListNode[nodes.GetLength(0), nodes.GetLength(1)];
				for (int y = 0; y < nodes.GetLength(0); ++y)
				{
					for (int x = 0; x < nodes.GetLength(1); ++x)
					{
						listNodes[y, x] = CreateListNode(nodes[y, x]);
					}
				}
			}

			EnableScrollIfOverflowing(tr);
			
			// Setting initialized lets Update start repositioning. The first pass is forced so
			// that every visible node is bound to the freshly sorted data.
			initialized = true;
			UpdateListNodes(scrollView.normalizedPosition, true);
			scrollView.onValueChanged.AddListener((Vector2 vec) =>
			{
				UpdateListNodes(vec);
			});
		}

		private ListData CreateListData(TData data, TSort sortType)
		{
			var listData = new ListData(data, sortType, GetSortKey);
			InitializeListData(listData);
			return listData;
		}

		private ListNode CreateListNode(TNode node)
		{
			var listNode = new ListNode(node);

			// ボタン設定
			listNode.onUpAction = () =>
			{
				// Nothing is selected while the scroll view reports dragging, or when the node is
				// hidden because it lies beyond the data.
				if (!scrollView.isDragging && listNode.visible)
				{
					selectedNode = listNode.node;
					selectedData = listNode.data;
					if (onSelect != null)
					{
						onSelect(selectedData);
					}
				}
			};

			listNode.onPressAction = () =>
			{
				if (listNode.visible)
				{
					if (onPress != null)
					{
						onPress(listNode.data);
					}
				}
			};

			// The CanvasGroup is looked up only on nodes that are active now. An inactive node
			// gets none, so it is shown and hidden through SetActive.
			if (node.gameObject.activeSelf)
			{
				listNode.canvasGroup = node.gameObject.GetComponent<CanvasGroup>();
			}
			if (listNode.canvasGroup != null)
			{
				listNode.canvasGroup.alpha = 1;
			}
			listNode.visible = true;

			InitializeListNode(listNode);
			
			return listNode;
		}

		/// <summary>
		/// Marks every item dirty and forces a pass, so all visible nodes are rebound even if
		/// nothing has scrolled.
		/// </summary>
		public void Refresh()
		{
			SetDirty();
			UpdateListNodes(scrollView.normalizedPosition, true);
		}

		public void SetDirty()
		{
			for(int i = 0; i < sortedData.Count; ++i)
			{
				sortedData[i].isDirty = true;
			}
		}

		/// <summary>
		/// Runs every frame after initialization without forcing. Nodes are rebound only when the
		/// visible line moves, a node's index changes or its item is dirty.
		/// </summary>
		private void Update()
		{
			if (initialized)
			{
				UpdateListNodes(scrollView.normalizedPosition);
			}
		}

		/// <summary>
		/// The binding work (SetData, UpdateListNode, onUpdate) runs only when update is true,
		/// while onAnimation runs on every call.
		/// </summary>
		private void UpdateListItem(ListNode node, TData data, bool update)
		{
			if (update)
			{
				node.SetData(data);
				UpdateListNode(node, data);
				if (onUpdate != null)
				{
					onUpdate(data, node.node);
				}
			}

			// アニメーションは毎フレーム更新する
			if (onAnimation != null)
			{
				onAnimation(data, node.node);
			}
		}

		/// <summary>
		/// Converts the normalized scroll position into pixel offsets into the content, then into
		/// the first visible line. Each node is then placed on a line and bound to the matching
		/// sortedData item, or hidden when that item does not exist.
		/// </summary>
		private void UpdateListNodes(Vector2 normalizedPosition, bool forceUpdate = false)
		{
			var containerSize = listContainer.transform as RectTransform;
			var scrollSize = scrollView.transform as RectTransform;
			var diffSize = new Vector2(containerSize.rect.width - scrollSize.rect.width, containerSize.rect.height - scrollSize.rect.height);
			// Normalized y is 1 at the top, so it is inverted to measure pixels scrolled down. An
			// axis whose content is smaller than the view gets an offset of 0.
			var scrollPos = new Vector2(normalizedPosition.x * diffSize.x, (1f - normalizedPosition.y) * diffSize.y);
			if (diffSize.x < 0) { scrollPos.x = 0; }
			if (diffSize.y < 0) { scrollPos.y = 0; }

			// origin is the scroll offset rounded down to a whole line, then negated. For example,
			// scrollPos.y 130 with lineHeight 50 gives origin.y -100 and scrollIndexY 2.
			var origin = new Vector2(-scrollPos.x + scrollPos.x % lineWidth, -scrollPos.y + scrollPos.y % lineHeight);

			var scrollIndexX = (int)(scrollPos.x / lineWidth);
			var scrollIndexY = (int)(scrollPos.y / lineHeight);

			if (vertical)
			{
				bool dataUpdate = (scrollIndex != scrollIndexY || forceUpdate);
				scrollIndex = scrollIndexY;

				var node_h = listNodes.GetLength(0);
				var node_w = listNodes.GetLength(1);
				for (int nodeY = 0; nodeY < node_h; ++nodeY)
				{
					for (int nodeX = 0; nodeX < node_w; ++nodeX)
					{
						// Rows are recycled in a ring. viewOrigY is the visual row this node row
						// occupies, and viewInvY works out to scrollIndex % node_h. With 4 node
						// rows and scrollIndex 5, node rows 1, 2, 3 and 0 sit at visual rows 0, 1,
						// 2 and 3.
						var viewOrigY = (nodeY + node_h - scrollIndex % node_h) % node_h;
						var viewInvY = (nodeY - viewOrigY + node_h) % node_h;

						ListNode ln = listNodes[nodeY, nodeX];
						(ln.node.transform as RectTransform).anchoredPosition = new Vector2(
							origin.x + padding.left + lineWidth * nodeX + cellSize.x / 2,
							origin.y - padding.top - lineHeight * viewOrigY - cellSize.y / 2
						);

						// Continuing that example, node rows 1, 2 and 3 get data rows 5, 6 and 7.
						// Node row 0 computes 4, which is below scrollIndex, so it moves one ring
						// down to row 8.
						int viewIndex = scrollIndex - viewInvY + nodeY;
						if (viewIndex < scrollIndex)
						{
							viewIndex += node_h;
						}
						// Rows map to items in row-major order: data row 8 in column 2 of a 3-wide
						// grid is item 26.
						int dataIndex = viewIndex * node_w + nodeX;
						if (dataIndex >= 0 && dataIndex < sortedData.Count)
						{
							ln.SetVisible(true);
							bool dirty = dataUpdate;
							// A node still showing the same item keeps its binding unless the pass
							// is forced. The item's own isDirty can still trigger a rebind, and it
							// is cleared once the item has been handled.
							if (ln.index == dataIndex && !forceUpdate)
							{
								dirty = false;
							}
							ln.index = dataIndex;
							UpdateListItem(listNodes[nodeY, nodeX], sortedData[dataIndex].data, dirty || sortedData[dataIndex].isDirty);
							sortedData[dataIndex].isDirty = false;
						}
						else
						{
							ln.SetVisible(false);
						}
					}
				}
			}
			else if (horizontal)
			{
				// Horizontal mode fills each column top to bottom, so the item index is (first
				// visible column + node column) times the row count, plus the row. Nodes are
				// rebound only when the column changes or the pass is forced.
				bool update = (scrollIndex != scrollIndexX || forceUpdate);
				scrollIndex = scrollIndexX;

				for (int nodeY = 0; nodeY < listNodes.GetLength(1); ++nodeY)
				{
					for (int nodeX = 0; nodeX < listNodes.GetLength(0); ++nodeX)
					{
						ListNode ln = listNodes[nodeX, nodeY];
						(ln.node.transform as RectTransform).anchoredPosition = new Vector2(
							-origin.x + padding.left + lineWidth * nodeY + cellSize.x / 2,
							origin.y - padding.top - lineHeight * nodeX - cellSize.y / 2
						);

						int dataIndex = (scrollIndexX + nodeY) * listNodes.GetLength(0) + nodeX;
						if (dataIndex >= 0 && dataIndex < sortedData.Count)
						{
							ln.SetVisible(true);
							UpdateListItem(ln, sortedData[dataIndex].data, update);
						}
						else
						{
							ln.SetVisible(false);
						}
					}
				}
			}
		}

		/// <summary>
		/// Order is higher sortGroup first, then ascending sortingOrder, then each sub-key in TSort
		/// order with higher values first.
		/// </summary>
		private int CompareAscending(ListData a, ListData b)
		{
			if (a.sortGroup != b.sortGroup)
			{
				return (b.sortGroup - a.sortGroup);
			}

			if (a.sortingOrder != b.sortingOrder)
			{
				return (a.sortingOrder - b.sortingOrder);
			}

			foreach (var value in Enum.GetValues(typeof(TSort)))
			{
				if (a.GetSubSortingOrder((int)value) != b.GetSubSortingOrder((int)value))
				{
					return (b.GetSubSortingOrder((int)value) - a.GetSubSortingOrder((int)value));
				}
			}

			return 0;
		}

		/// <summary>
		/// Same as CompareAscending except that sortingOrder runs descending; group and sub-key
		/// order are unchanged.
		/// </summary>
		private int CompareDescending(ListData a, ListData b)
		{
			if (a.sortGroup != b.sortGroup)
			{
				return (b.sortGroup - a.sortGroup);
			}

			if (a.sortingOrder != b.sortingOrder)
			{
				return (b.sortingOrder - a.sortingOrder);
			}

			foreach (var value in Enum.GetValues(typeof(TSort)))
			{
				if (a.GetSubSortingOrder((int)value) != b.GetSubSortingOrder((int)value))
				{
					return (b.GetSubSortingOrder((int)value) - a.GetSubSortingOrder((int)value));
				}
			}

			return 0;
		}

		/// <summary>
		/// Returns pixel offsets into the content, x from the left and y from the top.
		/// SetScrollPosition takes the same units.
		/// </summary>
		public Vector2 GetScrollPosition()
		{
			var diffSize = new Vector2((listContainer.transform as RectTransform).rect.width - (scrollView.transform as RectTransform).rect.width, (listContainer.transform as RectTransform).rect.height - (scrollView.transform as RectTransform).rect.height);
			return new Vector2(scrollView.normalizedPosition.x * diffSize.x, (1f - scrollView.normalizedPosition.y) * diffSize.y);
		}

		public void SetScrollPosition(Vector2 pos)
		{
			// A zero difference, when the content exactly fits the viewport on an axis, maps to
			// the start position on that axis.
			var diffSize = new Vector2((listContainer.transform as RectTransform).rect.width - (scrollView.transform as RectTransform).rect.width, (listContainer.transform as RectTransform).rect.height - (scrollView.transform as RectTransform).rect.height);
			scrollView.normalizedPosition = new Vector2(diffSize.x != 0f ? pos.x / diffSize.x : 0f, diffSize.y != 0f ? 1f - pos.y / diffSize.y : 1f);
		}

		/// <summary>
		/// Yields items in their current sorted order; entries added by AddTail come at the end.
		/// </summary>
		public IEnumerable<TData> GetDataList()
		{
			foreach(var data in sortedData)
			{
				yield return data.data;
			}
		}

		/// <summary>
		/// Appends without sorting, then resizes the container and updates the scroll state. Nodes
		/// are not touched here, but the new entry starts dirty, so a later vertical pass that
		/// reaches it will bind it.
		/// </summary>
		public void AddTail(TData data)
		{
			sortedData.Add(CreateListData(data, this.sortType));

			int width = horizontal ?
				Mathf.CeilToInt((float)sortedData.Count / (float)listItems.GetLength(0)) :
				listItems.GetLength(1);

			int height = vertical ?
				Mathf.CeilToInt((float)sortedData.Count / (float)listItems.GetLength(1)) :
				listItems.GetLength(0);

			RectTransform tr = listContainer.transform as RectTransform;
			tr.sizeDelta = new Vector2(
				width * lineWidth + padding.left + padding.right,
				height * lineHeight + padding.top + padding.bottom);

			EnableScrollIfOverflowing(tr);
		}

		/// <summary>
		/// Turns scrolling and its scrollbar on along each axis where the container is larger
		/// than the view.
		/// </summary>
		private void EnableScrollIfOverflowing(RectTransform tr)
		{
			if (horizontal)
			{
				if (tr.rect.width > (scrollView.transform as RectTransform).rect.width)
				{
					scrollView.horizontal = true;
					if (scrollView.horizontalScrollbar != null)
					{
						scrollView.horizontalScrollbar.gameObject.SetActive(true);
					}
				}
			}
			if (vertical)
			{
				if (tr.rect.height > (scrollView.transform as RectTransform).rect.height)
				{
					scrollView.vertical = true;
					if (scrollView.verticalScrollbar != null)
					{
						scrollView.verticalScrollbar.gameObject.SetActive(true);
					}
				}
			}
		}
	}
}
