/*
 * Runs a looping carousel. Init clones a hidden template into a fixed pool laid out along one
 * axis, and starts an AutoScroll coroutine that slides this object's own RectTransform toward a
 * target. Every six idle seconds, or on each drag start, the target moves one item size further.
 * Update recycles pooled items from one end to the other as the position passes them, so the pool
 * keeps covering the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Jalsato.Service.Common
{
	public class UICarouselView : ScrollRect, IBeginDragHandler
	{
		private enum Direction
		{
			Vertical,
			Horizontal
		}

		/// <summary>
		/// Set records a target and the current position; the coroutine lerps between them, then
		/// after six idle seconds steps the target back by size.
		/// </summary>
		private class AutoScroll
		{
			private const float AUTO_MOVE_TIME = 6f;

			private bool isFinish_;

			private RectTransform rectTransform;

			private float time;

			private float bannerTime;

			private bool isUserInput;

			private Vector2 from = Vector3.zero;

			private Vector2 to_ = Vector3.zero;

			private int bannerNum;

			private float timeScale = 1f;

			private float size;

			private Direction direction;

			public bool isFinish
			{
				set
				{
					isFinish_ = value;
				}
			}

			public Vector2 to => to_;
			public void Init(GameObject anchor, Direction direction, float timeScale, int bannerNum, float size)
			{
				this.timeScale = timeScale;
				rectTransform = anchor.GetComponent<RectTransform>();
				this.bannerNum = bannerNum;
				this.size = size;
				this.direction = direction;
			}

			/// <summary>
			/// Restarting from the current position lets a new target interrupt a move in progress;
			/// isUserInput marks any pending move, automatic ones included.
			/// </summary>
			public void Set(Vector2 to)
			{
				if (bannerNum > 1)
				{
					to_ = to;
					from = rectTransform.anchoredPosition;
					time = 0f;
					isUserInput = true;
				}
			}

			public IEnumerator CoroutineAutoScroll()
			{
				while (!isFinish_)
				{
					if (rectTransform != null)
					{
						if (time < 1f)
						{
							// Lerp clamps at 1, so with timeScale 3 the target is reached after
							// about a third of a second, while the snap below waits until time
							// reaches 1.
							rectTransform.anchoredPosition = Vector3.Lerp(from, to, timeScale * time);
							time += Time.deltaTime;
						}
						else if (isUserInput)
						{
							rectTransform.anchoredPosition = to;
							time = 1f;
							isUserInput = false;
							bannerTime = 0f;
						}
						if (!isUserInput && bannerNum > 1)
						{
							// Each automatic step subtracts size, e.g. to.x -300 becomes -600 with
							// size 300.
							if (bannerTime >= 6f)
							{
								Vector2 vector = to;
								if (direction == Direction.Vertical)
								{
									vector.y += 0f - size;
								}
								else
								{
									vector.x += 0f - size;
								}
								Set(vector);
								bannerTime = 0f;
							}
							bannerTime += Time.deltaTime;
						}
					}
					yield return null;
				}
			}
		}

		private const float TIME_SCALE = 3f;

		/// <summary>
		/// Pool size; Update's recycling assumes itemList holds exactly this many items.
		/// </summary>
		private int instantateItemCount = 4;

		public List<RectTransform> itemList = new List<RectTransform>();

		public ViewController controller;

		public Widget widget;

		private RectTransform itemBase;

		private Direction direction;

		/// <summary>
		/// -1 means not measured yet; itemScale reads it from the template once itemBase is set.
		/// </summary>
		private float itemScale_ = -1f;

		/// <summary>
		/// Scroll offset already absorbed by recycling, in multiples of itemScale.
		/// </summary>
		protected float diffPreFramePosition;

		/// <summary>
		/// Slot of the first pooled item; slot n sits itemScale * n along the axis.
		/// </summary>
		protected int currentItemNo;

		private AutoScroll autoScroll;

		private float size;

		private RectTransform rectTransform_;

		protected RectTransform rectTransform
		{
			get
			{
				if (rectTransform_ == null)
				{
					rectTransform_ = GetComponent<RectTransform>();
				}
				return rectTransform_;
			}
		}

		/// <summary>
		/// Negated for vertical so forward scrolling decreases it on both axes.
		/// </summary>
		private float anchoredPosition => (direction != Direction.Vertical) ? rectTransform.anchoredPosition.x : (0f - rectTransform.anchoredPosition.y);

		public float itemScale
		{
			get
			{
				if (itemBase != null && itemScale_ == -1f)
				{
					itemScale_ = ((direction != Direction.Vertical) ? itemBase.sizeDelta.x : itemBase.sizeDelta.y);
				}
				return itemScale_;
			}
		}

		public void Init(Transform itemBase)
		{
			this.itemBase = itemBase.GetComponent<RectTransform>();
			// The search starts with this GameObject; the ScrollRect found is limited to the
			// chosen axis and moves this object.
			ScrollRect componentInParent = GetComponentInParent<ScrollRect>();
			componentInParent.horizontal = (direction == Direction.Horizontal);
			componentInParent.vertical = (direction == Direction.Vertical);
			componentInParent.content = rectTransform;
			size = itemBase.GetComponent<RectTransform>().sizeDelta.x;
			if (direction == Direction.Vertical)
			{
				size = itemBase.GetComponent<RectTransform>().sizeDelta.y;
			}
			autoScroll = new AutoScroll();
			// The pool size doubles as the banner count, so auto-scrolling needs more than one
			// pooled item.
			autoScroll.Init(base.gameObject, direction, 3f, instantateItemCount, size);
			StartCoroutine(autoScroll.CoroutineAutoScroll());
			itemBase.gameObject.SetActive(value: false);
			for (int i = 0; i < instantateItemCount; i++)
			{
				RectTransform item = Object.Instantiate(itemBase) as RectTransform;
				item.SetParent(base.transform, worldPositionStays: false);
				item.name = i.ToString();
				item.anchoredPosition = ((direction != Direction.Vertical) ? new Vector2(itemScale * (float)i, 0f) : new Vector2(0f, (0f - itemScale) * (float)i));
				itemList.Add(item);
				item.gameObject.SetActive(value: true);
			}
		}

		protected void Update()
		{
			if (itemList == null || itemList.Count <= 0)
			{
				return;
			}
			// With itemScale 100 and items at 0..300, a position of -201 moves the item at 0 to
			// 400, sets the offset to -100 and currentItemNo to 1; looping covers fast scrolls
			// past several items.
			while (anchoredPosition - diffPreFramePosition < (0f - itemScale) * 2f)
			{
				diffPreFramePosition -= itemScale;
				if (itemList != null && itemList.Count > 0)
				{
					RectTransform rectTransform = itemList[0];
					itemList.RemoveAt(0);
					itemList.Add(rectTransform);
					float num = itemScale * (float)instantateItemCount + itemScale * (float)currentItemNo;
					rectTransform.anchoredPosition = ((direction != Direction.Vertical) ? new Vector2(num, 0f) : new Vector2(0f, 0f - num));
					currentItemNo++;
				}
			}
			// Mirror case: back at -99, the last item returns to slot currentItemNo - 1, here 0,
			// and the offset to 0.
			while (anchoredPosition - diffPreFramePosition > 0f)
			{
				diffPreFramePosition += itemScale;
				if (itemList != null && itemList.Count > 0)
				{
					int index = instantateItemCount - 1;
					RectTransform rectTransform2 = itemList[index];
					itemList.RemoveAt(index);
					itemList.Insert(0, rectTransform2);
					currentItemNo--;
					float num2 = itemScale * (float)currentItemNo;
					rectTransform2.anchoredPosition = ((direction != Direction.Vertical) ? new Vector2(num2, 0f) : new Vector2(0f, 0f - num2));
				}
			}
		}

		/// <summary>
		/// The base handler is not called; a drag only moves the AutoScroll target one size in the
		/// drag's sign, counted from the previous target, so quick drags stack: target x -600, size
		/// 300, delta.x -5 gives -900.
		/// </summary>
		public override void OnBeginDrag(PointerEventData eventData)
		{
			Vector2 vector = autoScroll.to;
			if (direction == Direction.Vertical)
			{
				vector.y += ((!(eventData.delta.y > 0f)) ? (0f - size) : size);
			}
			else
			{
				vector.x += ((!(eventData.delta.x > 0f)) ? (0f - size) : size);
			}
			autoScroll.Set(vector);
		}
	}
}
