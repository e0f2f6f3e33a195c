// Stand-in for Unity's coroutine and yield types (Unity is not here); EngineHost resumes them frame by frame.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal int yieldFrame;
        internal float resumeTime;
        internal bool done;
        internal string label;

        internal void Stop()
        {
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.unscaledTime + time;
        }

        public override bool keepWaiting
        {
            get { return Time.unscaledTime < until; }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    /// <summary>Done on the frame after it was made.</summary>
    public class AsyncOperation : YieldInstruction
    {
        internal int doneFrame = Time.frameCount + 1;
        internal System.Action completing;

        public bool isDone
        {
            get
            {
                // The finishing action runs only when isDone is read on or after doneFrame; Unity
                // completes an operation whether or not anyone reads isDone.
                if (completing != null && Time.frameCount >= doneFrame)
                {
                    System.Action action = completing;
                    completing = null;
                    action();
                }
                return Time.frameCount >= doneFrame;
            }
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset
        {
            get { return loaded; }
        }
    }
}
