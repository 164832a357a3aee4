// Stand-in for the Unity engine (UnityEngine.Time): the clock of the player loop; Host.Step advances it by the step the host gives.
namespace UnityEngine
{
    public static partial class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = fixedTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }

        // One frame of dt.
        internal static void Advance(float dt)
        {
            unscaledTime += dt;
            deltaTime = dt;
            time += deltaTime;
            frameCount++;
        }
    }
}
