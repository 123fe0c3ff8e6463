/*
 * Scroll view that records whether the user is dragging it, which UIScrollbar reads to keep its
 * bar visible, and links itself to any UIScrollbar set as its scrollbars.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Common
{
  public class UIScrollView : UnityEngine.UI.ScrollRect
  {
    public ViewController controller;
    public Widget widget;
    private bool _isDragging;

    public bool isDragging
    {
      get
      {
        return _isDragging;
      }
      private set
      {
        _isDragging = value;
      }
    }

    protected void Start()
    {
      var img = GetComponent<UIImage>();
      if (img != null) {
        // ScrollRect receives drag events only where a raycast target graphic is hit, so the
        // background image is made one.
        img.raycastTarget = true;
      }
      // 継承前のUIScrollbarを使用している場合への対応：
      // scroll viewのvertical scrollbarにUIScrollbarがアタッチされていたら
      // scrollviewに登録しておく
      if(verticalScrollbar != null && verticalScrollbar is UIScrollbar)
      {
        var scrollbar = verticalScrollbar as UIScrollbar;
        scrollbar.scrollview = this;
      }
      // 上記horizontal版
      if(horizontalScrollbar != null && horizontalScrollbar is UIScrollbar)
      {
        var scrollbar = horizontalScrollbar as UIScrollbar;
        scrollbar.scrollview = this;
      }
    }

    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
      // Drags on a view with both axes disabled do not count as dragging.
      if (vertical || horizontal)
      {
        isDragging = true;
      }
      base.OnBeginDrag(eventData);
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
      isDragging = false;
      base.OnEndDrag(eventData);
    }
  }
}
