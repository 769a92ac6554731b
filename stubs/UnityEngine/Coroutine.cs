// Stand-in for the Unity engine (UnityEngine.Coroutine, YieldInstruction, WaitForSeconds): coroutine handles and waits.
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

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal int resumeAfterFrame = -1;
        internal float resumeAtTime = -1f;
        internal Coroutine waitingFor;

        internal bool Ready => waitingFor != null ? waitingFor.done
            : resumeAtTime >= 0f ? Time.time >= resumeAtTime - 0.0001f
            : Time.frameCount > resumeAfterFrame;
    }
}
