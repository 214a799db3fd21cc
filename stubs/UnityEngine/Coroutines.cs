// Stand-in for the engine's coroutine handle and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Root;
        internal readonly string MethodName;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Waiting;
        internal float WaitUntilTime;
        internal int ResumeFrame;
        internal bool Finished;

        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            Owner = owner; Root = root; MethodName = methodName;
            Stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < until) return true;
                until = -1f;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool loaded;
        public bool allowSceneActivation { get; set; } = true;
        public bool isDone { get { return loaded; } }
        /// <summary>
        /// Progress reads 0.9 until the load finishes and 1 after, with nothing in between, while
        /// Unity's climbs from 0 as it loads.
        /// </summary>
        public float progress { get { return loaded ? 1f : 0.9f; } }
        public event Action<AsyncOperation> completed;
        internal void Complete() { loaded = true; completed?.Invoke(this); }
    }
}
