/*
 * Scrollbar that stays visible while its linked view is dragged, holds for SHOW_SLIDER_TIME
 * afterwards, then fades out through a CanvasGroup.
 */
using Jalsato.Service.Common;
using UnityEngine;

namespace Jalsato.Service.Common
{
  public class UIScrollbar : UnityEngine.UI.Scrollbar
  {
    // スクロールビューのスクロールが終了してから、スクロールバーが表示されているまでの時間を指定したもの
    private const float SHOW_SLIDER_TIME = 0.5f;
    // SHOW_SLIDER_TIMEのあと、スクロールバーが消えていくまでにかかる時間
    private const float ALPHA_FADE_TIME = 1.0f;

    public UIScrollView scrollview;
    private CanvasGroup canvas;

    // スクロールビューのスクロールが終了してからの経過時間
    private float animTime;
    private float alpha;

    protected override void Start ()
    {
      // A CanvasGroup is added when missing so alpha can fade the whole bar.
      canvas = gameObject.GetComponent<CanvasGroup>();
      if (canvas == null)
        canvas = gameObject.AddComponent<CanvasGroup>();
      alpha = 0;
      // Starting at the end of the fade keeps the bar hidden until the first drag.
      animTime = SHOW_SLIDER_TIME + ALPHA_FADE_TIME;
      canvas.alpha = alpha;
    }
    private void Update() 
    {
      // アタッチされていない場合は動かない
      if (scrollview == null)
      {
        return;
      }
      // スクロールしている間は表示しっぱなし
      if (scrollview.isDragging)
      {
        alpha = 1.0f;
        animTime = 0;
      }
      else
      {
        animTime += Time.deltaTime;
        if (animTime < SHOW_SLIDER_TIME)
        {
          alpha = 1.0f;
        }
        else 
        {
          // まれにFrame落ちにより一気に完了してしまうときがあるので,
          // 最大値を取る
          animTime = Mathf.Min(animTime, SHOW_SLIDER_TIME + ALPHA_FADE_TIME); 
          // 減衰する
          float t = (animTime - SHOW_SLIDER_TIME) / ALPHA_FADE_TIME; // 毎フレーム0から1に向かって増加
          // Quadratic fade: at animTime 1.0, t is 0.5 and alpha 0.75; at 1.5 alpha reaches 0 and
          // stays there because animTime is clamped.
          alpha = 1 - t*t; // 消えている。
        }
      }
      canvas.alpha = alpha;
    }
  }
}
