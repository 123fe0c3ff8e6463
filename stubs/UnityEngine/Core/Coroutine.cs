// Stand-in for coroutines and yield instructions: nested IEnumerators, WaitForSeconds, WaitForEndOfFrame, AsyncOperation.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; } = true;
        public virtual float progress { get { return isDone ? 1f : 0f; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        object waitFor;
        float waitUntil;
        internal bool done;
        internal IEnumerator Root { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal bool WaitsForFrame { get { return !done && !(waitFor is WaitForEndOfFrame); } }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        bool Waiting()
        {
            if (waitFor == null) return false;
            var ws = waitFor as WaitForSeconds;
            if (ws != null) return Time.time < waitUntil;
            var co = waitFor as Coroutine;
            if (co != null) return !co.done;
            var op = waitFor as AsyncOperation;
            if (op != null) return !op.isDone;
            return false;
        }

        internal void Step()
        {
            if (done) return;
            if (waitFor is WaitForEndOfFrame) waitFor = null;
            if (Waiting()) return;
            waitFor = null;
            while (stack.Count > 0)
            {
                if (owner.destroyed || (owner.gameObject != null && !owner.gameObject.activeInHierarchy)) { Stop(); return; }
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); Stop(); return; }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var cur = top.Current;
                if (cur == null) return;
                var nested = cur as IEnumerator;
                if (nested != null) { stack.Push(nested); continue; }
                waitFor = cur;
                var ws = cur as WaitForSeconds;
                if (ws != null) { waitUntil = Time.time + ws.seconds; return; }
                if (cur is WaitForEndOfFrame) { PlayerLoop.endOfFrame.Add(this); return; }
                if (Waiting()) return;
                waitFor = null;
                return;
            }
            Stop();
        }
    }
}
