// Stand-in for Unity's coroutine types (Unity engine): Coroutine, YieldInstruction, WaitForSeconds, AsyncOperation.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal object waitingOn;
        internal float resumeAt;
        internal int lastFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done = true;
        internal float progressValue = 1f;

        public bool isDone { get { return done; } }

        public float progress { get { return isDone ? 1f : progressValue; } }

        public bool allowSceneActivation { get; set; } = true;

        /// <summary>
        /// Only stored here, unlike Unity, where it orders pending asynchronous operations.
        /// </summary>
        public int priority { get; set; }
    }
}
