// Stand-in for the Unity engine (UnityEngine.Time): a fixed 1/60 s frame scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        public static float timeScale = 1f;
        public static float deltaTime => FrameStep * timeScale;
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
