// Stand-in for Unity's coroutine types and yield instructions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
    public class YieldInstruction {
    }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal bool Done;
        object waitingOn;
        int waitFrame;
        float waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            Owner = owner;
            Stack.Push(routine);
        }

        internal void Finish() {
            Done = true;
            Stack.Clear();
        }

        internal void Wait(object yielded) {
            waitingOn = yielded;
            waitFrame = Time.frameCount;
            var seconds = yielded as WaitForSeconds;
            if (seconds != null) { waitUntil = Time.time + seconds.seconds; }
        }

        // whether the coroutine may go on in this pass
        internal bool Ready(bool endOfFrame) {
            if (waitingOn is WaitForEndOfFrame) { return endOfFrame; }
            if (endOfFrame) { return false; }
            if (Time.frameCount <= waitFrame) { return false; }
            if (waitingOn is WaitForSeconds) { return Time.time >= waitUntil; }
            var other = waitingOn as Coroutine;
            if (other != null) { return other.Done; }
            var op = waitingOn as AsyncOperation;
            if (op != null) { return op.isDone; }
            return true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction {
    }

    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }

        public object Current {
            get { return null; }
        }

        public bool MoveNext() {
            return keepWaiting;
        }

        public virtual void Reset() {
        }
    }

    /// <summary>
    /// Unity's AsyncOperation also offers progress, priority, allowSceneActivation and a completed
    /// event, which this stub lacks.
    /// </summary>
    public class AsyncOperation : YieldInstruction {
        public virtual bool isDone { get; internal set; }
    }
}
