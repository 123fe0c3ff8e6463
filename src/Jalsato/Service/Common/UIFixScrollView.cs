/*
 * Snaps a scroll view to whole item steps. When the view is not dragged and its axis speed is at
 * most 200, Update moves the content each frame toward the nearest multiple of the first child's
 * size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace Jalsato.Service.Common{
public class UIFixScrollView : UIScrollView {
	protected const float MOVE_THRESHOLD = 200.0f;
	protected const float POWER = 10.0f;

	protected RectTransform itemRt;
	protected RectTransform rectTransform;

	public float moveVelocity {
		get { return horizontal ? velocity.x : -velocity.y; }
	}
	/// <summary>
	/// Caches content and its first child on first call; itemSize and SetAnchoredPosition need
	/// them.
	/// </summary>
	protected float GetAnchoredPosition() {
		if(rectTransform == null && content != null) {
			rectTransform = content.GetComponent<RectTransform>();
			itemRt        = content.GetChild(0).GetComponent<RectTransform>();
		}
		return horizontal ? rectTransform.anchoredPosition.x : -rectTransform.anchoredPosition.y;
	}
	protected void SetAnchoredPosition(float v) {
		if(horizontal) {
			rectTransform.anchoredPosition = new Vector2(v, 0.0f);
		}else{
			rectTransform.anchoredPosition = new Vector2(0.0f, -v);
		}
	}
	public float itemSize {
		get { return horizontal ? itemRt.sizeDelta.x : itemRt.sizeDelta.y; }
	}
	protected void Start() {
		base.Start();
	}
	private void Update() {
		// ドラッグ中 or 移動中は処理しない
		if(isDragging || Mathf.Abs(moveVelocity) > MOVE_THRESHOLD) { return; }
		float pos = GetAnchoredPosition();
		// % keeps pos's sign: with itemSize 100, pos -230 gives a = -30 and moves toward -200; pos
		// -270 gives b = -100 and moves toward -300.
		float a   = pos % itemSize;
		if(Mathf.Abs(a) > itemSize * 0.5f) {
			float b = itemSize * (pos > 0.0f ? 1.0f : -1.0f);
			SetAnchoredPosition(pos + (b - a) * Time.deltaTime * POWER);
		}else{
			SetAnchoredPosition(pos - a * Time.deltaTime * POWER);
		}
	}
	public override void OnBeginDrag(PointerEventData eventData) {
		base.OnBeginDrag(eventData);
	}
	public override void OnEndDrag(PointerEventData eventData) {
		base.OnEndDrag(eventData);
	}
}
}
