// Stand-in for Unity's Time: the frame clock that Engine.Frame advances.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD;
        static float _deltaTime, _savedDelta;

        public static float time { get { return (float)timeD; } }
        public static float deltaTime { get { return _deltaTime; } }
        public static float unscaledTime { get { return (float)unscaledTimeD; } }
        /// <summary>
        /// Unlike Unity, where this reads the real clock, here it equals unscaledTime and moves
        /// only when Advance runs.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)unscaledTimeD; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledTimeD += dt;
            _deltaTime = dt * timeScale;
            timeD += _deltaTime;
        }
        internal static void BeginFixed() { _savedDelta = _deltaTime; _deltaTime = fixedDeltaTime; }
        internal static void EndFixed() { _deltaTime = _savedDelta; }
        internal static void Reset()
        {
            timeD = unscaledTimeD = 0;
            _deltaTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
