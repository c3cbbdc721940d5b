// Stand-in for Unity's coroutine types (plain headless engine replacement): Coroutine, the yield
// instructions and AsyncOperation, all measured in the engine's virtual time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        internal float _progress;
        bool _allow = true;
        internal Action<bool> AllowChanged;
        public bool isDone => _done;
        public float progress => _done ? 1f : _progress;
        public bool allowSceneActivation { get => _allow; set { _allow = value; AllowChanged?.Invoke(value); } }
        /// <summary>
        /// Unity exposes this as the public completed event; here it is a private field with no way
        /// to add a handler, so Complete finds nothing to call.
        /// </summary>
        Action<AsyncOperation> _completed;
        internal void Complete() { if (_done) return; _done = true; _progress = 1f; _completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly string MethodName;
        readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        object _wait;
        float _waitUntil;
        int _yieldFrame;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Owner = owner; MethodName = methodName;
            _stack.Push(routine);
        }

        internal void Stop()
        {
            if (Done) return;
            Done = true;
            EngineLoop.CoroutineEnded(this);
        }

        internal bool Ready(bool endOfFrame)
        {
            switch (_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.frameCount > _yieldFrame && Time.time + 1e-5f >= _waitUntil;
                case Coroutine c: return !endOfFrame && c.Done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                case IEnumerator ie: return !endOfFrame && Time.frameCount > _yieldFrame && !ie.MoveNext();
                default: return !endOfFrame && Time.frameCount > _yieldFrame;
            }
        }

        internal void Step()
        {
            while (_stack.Count > 0 && !Done)
            {
                var top = _stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { EngineLoop.Report(e); Stop(); return; }
                if (Done) return;
                if (!moved) { _stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { _stack.Push(nested); continue; }
                _wait = y;
                _yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) _waitUntil = Time.time + w.Seconds;
                if (y is CustomYieldInstruction cy && !cy.keepWaiting) { _wait = null; }
                return;
            }
            Stop();
        }
    }
}
