// Stand-in for the Unity engine (UnityEngine.Input, Touch, TouchPhase): one finger fed by the host.
namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public static class Input
    {
        static Touch finger;
        static bool down, pendingBegin, pendingMove, pendingEnd, endedShown;
        static Vector2 target;

        public static int touchCount => down || endedShown ? 1 : 0;
        /// <summary>
        /// The index is ignored, so any index gives the last finger state, even with no finger
        /// down. Unity instead throws for an index outside touchCount.
        /// </summary>
        public static Touch GetTouch(int index) => finger;

        internal static void Press(Vector2 position) { target = position; pendingBegin = true; pendingEnd = false; }
        internal static void MoveTo(Vector2 position) { target = position; pendingMove = true; }
        internal static void Lift() { pendingEnd = true; }
        internal static void Reset() { finger = new Touch(); down = pendingBegin = pendingMove = pendingEnd = endedShown = false; }

        // Called at the start of every frame: the finger's phase for this frame.
        internal static void NextFrame()
        {
            endedShown = false;
            if (pendingBegin)
            {
                finger = new Touch { position = target, phase = TouchPhase.Began };
                down = true; pendingBegin = pendingMove = false;
            }
            else if (down && pendingEnd)
            {
                finger = new Touch { position = target, deltaPosition = target - finger.position, phase = TouchPhase.Ended };
                down = pendingEnd = false; endedShown = true;
            }
            else if (down)
            {
                Vector2 delta = target - finger.position;
                finger = new Touch { position = target, deltaPosition = delta, phase = pendingMove ? TouchPhase.Moved : TouchPhase.Stationary };
                pendingMove = false;
            }
        }
    }
}
