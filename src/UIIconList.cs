/*
 * Builds a scrollable list of icons from an array of data, sorted by a chosen key, and records
 * which icon was tapped. CreateList stores the key, order and callbacks and starts a coroutine
 * that clears any earlier build, wraps each item in a ListNode with its sort values, sorts a copy
 * of the nodes and instantiates the prefab for each in sorted order. Subclasses supply
 * GetSortingOrderValue for each key and InitializeListItem to fill each instance, and may hook
 * InitializeListNode. Node tap handlers set selectedNode and notify the caller unless the view is
 * being dragged. Clear stops the build and destroys the instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalsato.Service.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Jalsato.Service.Noraneco
{
//-----------------------------------------------------------------------
// <summary>
// アイコン一覧を表示する場合に利用するクラス
// </summary>
//-----------------------------------------------------------------------
public abstract class UIIconList<DATA, SORT> : MonoBehaviour
{
	/// <summary>
	/// リストのソートキーです。
	/// </summary>
	public SORT sortType { get; set; }

	/// <summary>
	/// リストの並べ方(昇順・降順)です。
	/// </summary>
	public SortOrder sortOrder { get; set; }

	/// <summary>
	/// 選択されたアイテムです。
	/// </summary>
	public DATA selected
	{
		// default(DATA) when nothing has been tapped yet or after Clear.
		get
		{
			return selectedNode != null ? selectedNode.data : default(DATA);
		}
	}

	[SerializeField]
	public RectTransform listContainer;

	/// <summary>
	/// スクロールビューです。
	/// </summary>
	[SerializeField]
	public UIScrollView scrollView;

	/// <summary>
	/// アイコン一覧の各アイテムのプレハブです。
	/// </summary>
	[SerializeField]
	public GameObject listItem;

	/// <summary>
	/// 初期化済みを示すフラグです。
	/// </summary>
	public bool initialized { get; private set; }

	/// <summary>
	/// 縦スクロール可能な場合はtrueを指定します。
	/// </summary>
	[SerializeField]
	public bool vertical;

	/// <summary>
	/// 横スクロール可能な場合はtrueを指定します。
	/// </summary>
	[SerializeField]
	public bool horizontal;

	/// <summary>
	/// Read by the node handlers built in AddListNode at the moment an item is tapped.
	/// </summary>
	protected Action onSelect;
    protected Action<DATA> onPress;
	/// <summary>
	/// Holds the running build so Clear can stop it.
	/// </summary>
	protected Coroutine createListCoroutine;

	/// <summary>
	/// アイコン一覧にアイテムを追加するデータリストです。
	/// </summary>
	protected List<ListNode> nodeList = new List<ListNode>();

	/// <summary>
	/// Set by a node's onUpAction when it is tapped outside a drag; Clear resets it.
	/// </summary>
	protected UIIconList<DATA, SORT>.ListNode selectedNode;

	/// <summary>
	/// Both comparers return b.sortGroup minus a.sortGroup, so Equipping (1) sorts before Default
	/// (0) whichever order is chosen.
	/// </summary>
	protected enum SortGroup
	{
		Default = 0,
		Equipping = 1
	}

	protected class ListNode
	{
		/// <summary>
		/// One value per SORT member, indexed by the member's int value, used as tie-breakers after
		/// sortingOrder.
		/// </summary>
		public int[] subSortingOrders;

		public ListNode(int index, DATA data, SORT sortType)
		{
			this.index = index;
			this.data = data;
			this.sortGroup = (int)SortGroup.Default;
		}

		public DATA data { get; private set; }

		public GameObject obj { get; private set; }

		public int sortGroup { get; set; }

		public int sortingOrder { get; set; }

		public Action onUpAction;
        public Action<DATA> onPressAction;

		public int index { get; private set; }

		public void RegisterObject(GameObject obj)
		{
			this.obj = obj;
		}

		public int GetSubSortingOrder(int index)
		{
			// A short or missing array yields 0 for out-of-range keys; subSortingOrders stays null
			// when the data is null, and such a node yields 0 for every key.
			if (subSortingOrders != null && index < subSortingOrders.Length)
			{
				return subSortingOrders[index];
			}
			return 0;
		}
	}

    public void Initialize(DATA[] src, SORT sortType, SortOrder sortOrder, Action onSelect, Action<DATA> onPress = null)
	{
		CreateList(src, sortType, sortOrder, onSelect, onPress);
	}

    public void CreateList(DATA[] src, SORT sortType, SortOrder sortOrder, Action onSelect, Action<DATA> onPress)
	{
		this.sortType = sortType;
		this.sortOrder = sortOrder;
		this.onSelect = onSelect;
        this.onPress = onPress;

		this.scrollView.verticalNormalizedPosition = 1.0f;
		this.scrollView.horizontalNormalizedPosition = 0.0f;

		// StartCoroutine runs the body up to its first yield before returning, so in that first
		// step createListCoroutine still names the previous build, and that earlier build is the
		// one Clear stops.
		createListCoroutine = StartCoroutine(CreateListCorutine(src, sortType, sortOrder));
	}

	/// <summary>
	/// アイコン一覧にアイテムを追加してソートしてインスタンスを生成します。
	/// </summary>
	private IEnumerator CreateListCorutine(DATA[] src, SORT sortType, SortOrder sortOrder)
	{
		/// 初期化済みの場合は、リストを一度クリアしてから初期化を行う。
		if (this.initialized == true)
		{
			this.Clear();
		}

		this.initialized = true;

		// Nodes are created in source order, so each index matches the item's position in src.
		for (int i = 0; i < src.Length; i++)
		{
			this.AddListNode(i, src[i], sortType);
		}

		// ノードのインスタンスを生成して内容を入力します。
		List<ListNode> iconList = new List<ListNode>(this.nodeList);

		if (sortOrder == Jalsato.Service.Noraneco.SortOrder.Ascending)
		{
			iconList.Sort(this.CompareAscending);
		}
		else
		{
			iconList.Sort(this.CompareDescending);
		}

		var scrollViewRect = this.scrollView.transform as RectTransform;

		for (int i = 0; i < iconList.Count; i++)
		{
			var node = iconList[i];
			// Each instance is parented to listContainer without keeping its world position, then
			// InitializeListItem fills it from the node's data.
			var obj = GameObject.Instantiate(this.listItem);
			obj.name = "icon";
			obj.transform.SetParent(this.listContainer.transform, false);
			obj.SetActive(true);

			node.RegisterObject(obj);
			this.InitializeListItem(node);

			if (this.vertical)
			{
				// Once the container is taller than the viewport, vertical scrolling is on and the
				// build pauses one frame after this and every later item.
				if (scrollViewRect.rect.height < this.listContainer.rect.height)
				{
					this.scrollView.vertical = true;

					if (this.scrollView.verticalScrollbar != null)
					{
						this.scrollView.verticalScrollbar.gameObject.SetActive(true);
					}

					// NOTE: Canvasの大きさ確認に、フレーム送りが必要
					yield return null;
				}
			}
			if (this.horizontal)
			{
				// Unlike the vertical case, the horizontal branch pauses a frame only when a
				// horizontal scrollbar is assigned.
				if (scrollViewRect.rect.width < this.listContainer.rect.width)
				{
					this.scrollView.horizontal = true;

					if (this.scrollView.horizontalScrollbar != null)
					{
						this.scrollView.horizontalScrollbar.gameObject.SetActive(true);

						// NOTE: Canvasの大きさ確認に、フレーム送りが必要
						yield return null;
					}
				}
			}
		}
	}

	protected abstract void InitializeListItem(UIIconList<DATA, SORT>.ListNode node);

	protected virtual void InitializeListNode(ListNode node)
	{
	}

	/// <summary>
	/// アイコン一覧にアイテムを追加します。
	/// </summary>
	/// <param name='index'>
	/// データのインデックスです。
	/// </param>
	/// <param name='data'>
	/// データです。
	/// </param>
	private void AddListNode(int index, DATA data, SORT sortType)
	{
		// sortingOrder and the sub keys are filled before InitializeListNode runs, so an override
		// sees them and can still change sortGroup.
		ListNode node = new ListNode(index, data, sortType);
		this.SetupSortingOrderValues(node, sortType);
		node.onUpAction = () =>
		{
			// A tap while the view is dragging is ignored, so scrolling the list does not change
			// the selection.
			if (scrollView.isDragging == false)
			{
				this.selectedNode = node;
				if (this.onSelect != null)
				{
					this.onSelect();
				}
			}
		};

        node.onPressAction = (DATA item) => 
        {
            if (scrollView.isDragging == false && this.onPress != null)
            {
                this.onPress(item);
            }
        };

		this.InitializeListNode(node);

		this.nodeList.Add(node);
	}

	/// <summary>
	/// アイコン一覧を一度クリアします。
	/// </summary>
	public virtual void Clear()
	{
		// Stopping the build first keeps it from instantiating more items into the list being
		// cleared.
		if (createListCoroutine != null)
		{
			StopCoroutine(createListCoroutine);
		}

		foreach (var node in this.nodeList)
		{
			if (node.obj != null)
			{
				GameObject.Destroy(node.obj);
			}
		}

		this.nodeList.Clear();
		this.initialized = false;
		this.selectedNode = null;

		scrollView.horizontal = false;
		scrollView.vertical = false;
		if (scrollView.verticalScrollbar != null)
		{
			scrollView.verticalScrollbar.gameObject.SetActive(false);
		}
		if (scrollView.horizontalScrollbar != null)
		{
			scrollView.horizontalScrollbar.gameObject.SetActive(false);
		}
	}

	private void SetupSortingOrderValues(ListNode node, SORT sortKey)
	{
		// Null data leaves sortingOrder at 0 and subSortingOrders null.
		if (node.data == null)
		{
			return;
		}

		node.sortingOrder = this.GetSortingOrderValue(node.data, sortKey);
		// SORT must be an enum with an int underlying type whose values run from 0 to count minus
		// 1, because each value is unboxed to int and used as an array index; values 0, 1 and 2
		// give a three-slot array.
		node.subSortingOrders = new int[Enum.GetValues(typeof(SORT)).Length];

		foreach (SORT value in Enum.GetValues(typeof(SORT)))
		{
			node.subSortingOrders[(int)(object)value] = this.GetSortingOrderValue(node.data, value);
		}
	}

	protected abstract int GetSortingOrderValue(DATA data, SORT sortKey);

	/// <summary>
	/// 昇順の比較処理です。
	/// </summary>
	private int CompareAscending(ListNode a, ListNode b)
	{
		// Ascending puts the higher sortGroup first, then the smaller sortingOrder, then the
		// smaller sub keys in enum order; e.g. orders 5 and 9 in the same group give 5 first.
		if (a.sortGroup != b.sortGroup)
		{
			return b.sortGroup - a.sortGroup;
		}

		if (a.sortingOrder != b.sortingOrder)
		{
			return a.sortingOrder - b.sortingOrder;
		}

		foreach (SORT value in Enum.GetValues(typeof(SORT)))
		{
			if (a.GetSubSortingOrder((int)(object)value) != b.GetSubSortingOrder((int)(object)value))
			{
				return a.GetSubSortingOrder((int)(object)value) - b.GetSubSortingOrder((int)(object)value);
			}
		}

		return 0;
	}

	/// <summary>
	/// 降順の比較処理です。
	/// </summary>
	private int CompareDescending(ListNode a, ListNode b)
	{
		// Only sortingOrder and the sub keys flip here; sortGroup keeps the same direction as in
		// CompareAscending.
		if (a.sortGroup != b.sortGroup)
		{
			return b.sortGroup - a.sortGroup;
		}

		if (a.sortingOrder != b.sortingOrder)
		{
			return b.sortingOrder - a.sortingOrder;
		}

		foreach (SORT value in Enum.GetValues(typeof(SORT)))
		{
			if (a.GetSubSortingOrder((int)(object)value) != b.GetSubSortingOrder((int)(object)value))
			{
				return b.GetSubSortingOrder((int)(object)value) - a.GetSubSortingOrder((int)(object)value);
			}
		}

		return 0;
	}
}

}
