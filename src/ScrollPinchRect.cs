/*
 * Extends a scroll view with one-finger drag and two-finger pinch zoom, reading touches directly
 * from Input. OnInitializePotentialDrag and OnBeginDrag mark the drag as started and record the
 * start touch or pinch distance. OnDrag reports deltas through onDrag or a clamped scale through
 * onPinched, and OnEndDrag resets the state. During a pinch normal scrolling is switched off, and
 * the saved horizontal and vertical flags are restored when the drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using Jalsato.Service.Common;

namespace Jalsato.Service.Noraneco
{
public class ScrollPinchRect : UIScrollView
{
#region 定数
/// <summary>
/// ピンチと判定する閾値
/// </summary>
private const float PINCH_THRESHOLD = 60.0f;

/// <summary>
/// スケール変更速度
/// </summary>
private const float SCALE_SPEED = 0.1f;
#endregion

#region 変数
/// <summary>
/// 初期化フラグ
/// </summary>
private bool isInitialized = false;

/// <summary>
/// ドラッグ開始フラグ
/// </summary>
private bool isBeganDrag = false;

/// <summary>
/// ピンチ距離
/// </summary>
private float startPinchDistance = 0.0f;

/// <summary>
/// Set while scrolling is suspended for a pinch, so the already-disabled flags are never saved over
/// the real ones.
/// </summary>
private bool isScrollStopped = false;
private bool savedHorizontal = false;
private bool savedVertical = false;

/// <summary>
/// ドラッグ開始位置
/// </summary>
private Vector2 startPosition = Vector2.zero;

/// <summary>
/// 前回のタッチ位置
/// </summary>
private Vector2 prevPosition = Vector2.zero;

/// <summary>
/// ドラッグ時のコールバック
/// </summary>
public Action<Vector2, Vector2> onDrag;

/// <summary>
/// ピンチ終了時のコールバック
/// </summary>
public Action<float> onPinched;

/// <summary>
/// Current zoom, kept within minScale..maxScale; Initialize sets all three.
/// </summary>
private float scale = 1.0f;
private float maxScale = 2.0f;
private float minScale = 1.0f;
#endregion

public void Initialize(float scale, float min, float max)
{
    this.scale = scale;
    maxScale = max;
    minScale = min;
    // Clamping happens after the bounds are stored, e.g. Initialize(3, 1, 2) leaves scale at 2.
    this.scale = Mathf.Clamp(scale, minScale, maxScale);
}

/// <summary>
/// 入力をリセット
/// </summary>
public void ResetInput()
{
    // Clears touch tracking only; isInitialized and any suspended scroll flags stay as they are.
    startPinchDistance = 0.0f;
    prevPosition = startPosition = Vector2.zero;
    isBeganDrag = false;
}

/// <summary>
/// ドラッグ開始直前の判定
/// </summary>
public override void OnInitializePotentialDrag(PointerEventData eventData)
{
    isInitialized = true;
    base.OnInitializePotentialDrag(eventData);
}

/// <summary>
/// ドラッグ開始
/// </summary>
public override void OnBeginDrag(PointerEventData eventData)
{
    isBeganDrag = true;

    //scroll
    if (Input.touchCount == 1)
    {
        startPosition = Input.GetTouch(0).position;
        prevPosition = startPosition;
    }
    //pinch
    if (Input.touchCount == 2)
    {
        if (!isScrollStopped)
        {
            savedHorizontal = horizontal;
            savedVertical = vertical;
            isScrollStopped = true;
        }
        horizontal = vertical = false; //stop normal scroll
        startPinchDistance = Vector2.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
    }

    base.OnBeginDrag(eventData);
}

/// <summary>
/// ドラッグ中
/// </summary>
public override void OnDrag(PointerEventData eventData)
{
    // マニュアルで検知できなかったらシステム備え付けのドラッグ通知に処理をまかせる
    if (!isInitialized)
    {
        // If the potential-drag step was missed, it is raised now and this call's movement is
        // dropped, so the next OnDrag goes on to the begin check.
        ExecuteEvents.Execute(
            gameObject,
            eventData,
            ExecuteEvents.initializePotentialDrag
        );
        return;
    }

    if (!isBeganDrag)
    {
        // Likewise raises begin-drag first, so start positions are recorded before any delta is
        // reported.
        ExecuteEvents.Execute(
            gameObject, 
            eventData,
            ExecuteEvents.beginDragHandler
        );
        return;
    }

    //scroll
    if (Input.touchCount == 1)
    {
        Vector2 currentPos = (Input.GetTouch(0).position);
        Vector2 subPos = currentPos - prevPosition;
        prevPosition = currentPos;

        if (onDrag != null)
            onDrag(currentPos, subPos);
    }
    //pinch
    if (Input.touchCount == 2)
    {
        Touch firstTouch = Input.GetTouch(0);
        Touch secondTouch = Input.GetTouch(1);
        float currentPinchDistance = Vector2.Distance(firstTouch.position, secondTouch.position);
        // A pinch whose drag began with one finger has no start distance, so the first two-finger
        // call uses its own distance as the baseline.
        if (startPinchDistance <= 0.0f)
        {
            startPinchDistance = currentPinchDistance;
        }

        // 指の距離の差が閾値（PINCH_THRESHOLD）より大きいかどうか
        var thresholdDistance = Mathf.Abs(currentPinchDistance - startPinchDistance);
        if (thresholdDistance > PINCH_THRESHOLD)
        {
            // The threshold is taken off the gap so zoom grows from zero past the dead zone, e.g.
            // start 200, current 300 becomes 240, interval 1 - 240/200 = -0.2, and scale rises by
            // 0.02.
            if (currentPinchDistance > startPinchDistance)
            {
                currentPinchDistance -= PINCH_THRESHOLD;
            }
            else
            {
                currentPinchDistance += PINCH_THRESHOLD;
            }
            float distanceInterval = 1 - (currentPinchDistance / startPinchDistance);

            // Applied on every OnDrag call against the fixed start distance, so holding a spread
            // keeps zooming until the clamp.
            scale -= distanceInterval * SCALE_SPEED;
            scale = Mathf.Clamp(scale, minScale, maxScale);

            if (onPinched != null)
                onPinched(scale);
        }
    }

    base.OnDrag(eventData);
}

/// <summary>
/// ドラッグ終了
/// </summary>
public override void OnEndDrag(PointerEventData eventData)
{
    // ドラッグ終了でリセット
    isInitialized = false;
    isBeganDrag = false;
    startPinchDistance = 0.0f;
    // Scroll directions are restored only if a pinch disabled them.
    if (isScrollStopped)
    {
        horizontal = savedHorizontal;
        vertical = savedVertical;
        isScrollStopped = false;
    }
    base.OnEndDrag(eventData);
}
}
}
