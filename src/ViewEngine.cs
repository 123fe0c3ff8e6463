/*
 * Lazily created singleton holding a first-in, first-out queue of string event ids: AddEvent
 * appends an id and TryPopEvent removes the oldest. DestroyInstance calls Clear and drops the
 * instance, so the next GetInstance builds a new one with an empty queue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
public class ViewEngine
{
    //遅延アクション用クラス
    private class DelayedAction
    {
        public DelayedAction(string tag, Action action, float delay)
        {
            this.tag = tag;
            this.action = action;
            // t is the absolute Time.time at which the action is due: created at 12.0 with delay
            // 0.5, t is 12.5.
            this.t = Time.time + delay;
        }
        public string tag { get; private set; }
        public float t { get; private set; }
        public Action action { get; private set; }
    }

    //シングルトンにするためにインスタンス
    private static ViewEngine mInstance;
    private Queue<string> EventQueue;

    //-1 の時は未定義

    private const int BOTTOM_DEPTH = 60000;
    private const int VIEW_DEPTH_SPACE = 5000;
    private const int DEPTH_UNDEFINED = -1;

    //マップルート
    private GameObject mMapRoot = null;

    //コンストラクタ
    protected ViewEngine()
    {
        this.EventQueue = new Queue<string>();
    }

    //インスタンス取得処理
    public static ViewEngine GetInstance()
    {
        if (mInstance == null)
        {
            mInstance = new ViewEngine();
        }
        return mInstance;
    }

    public void AddEvent(string eventId)
    {
        this.EventQueue.Enqueue(eventId);
    }

    /// <summary>
    /// When the queue is empty, this returns false and sets ev to an empty string rather than null.
    /// </summary>
    public bool TryPopEvent(out string ev)
    {
        if(0 < EventQueue.Count)
        {
            ev = EventQueue.Dequeue();
            return true;
        }

        ev = string.Empty;
        return false;
    }

    //ビュー、エンジンクリア
    public void Clear()
    {
    }
    public void ClearView()
    {

    }

    /// <summary>
    /// ビュー、エンジンイニシャライズ
    /// </summary>
    public void Initialize()
	{

	}
    public void UnlockInteraction(string tag, bool removeCommonLoading = true)
    {
    }
    
    /// <summary>
    /// ビュー、エンジンを全て破棄
    /// </summary>
    /// <remarks>
    /// ビュー、エンジン内でについては各々の破棄処理内に記述
    /// </remarks>
    public static void DestroyInstance()
    {
        //描画物は一旦削除
        if (mInstance != null)
        {
            mInstance.Clear();

            // After this, GetInstance creates a fresh instance, and any queued events are lost.
            mInstance = null;
        }
    }
    
    //操作許可
    public void AllowInteraction()
    {
    }

    //操作禁止
    public void BlockInteraction(string tag, bool showCommonLoading, float duration = 0.0f, System.Action onComplete = null)
    {
    }
}
}
