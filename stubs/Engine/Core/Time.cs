// Stand-in for UnityEngine's Time (headless player): a virtual clock advanced by the frame loop.
namespace UnityEngine
{
    public sealed class Time
    {
        static double clock;
        static float delta;
        static float frameDelta;
        static float smooth;
        static float scale = 1f;
        static float fixedDelta = 0.02f;

        public static float time
        {
            get { return (float)clock; }
        }

        public static float deltaTime
        {
            get { return delta; }
        }

        public static float smoothDeltaTime
        {
            get { return smooth; }
        }

        /// <summary>
        /// timeScale has no setter in this stub, so it stays at 1, unlike Unity, where scripts can
        /// set it.
        /// </summary>
        public static float timeScale
        {
            get { return scale; }
        }

        public static int frameCount
        {
            get { return Headless.EngineLoop.frameCount; }
        }

        public static float fixedDeltaTime
        {
            get { return fixedDelta; }
            set { fixedDelta = value; }
        }

        internal static void BeginFrame(float dt)
        {
            float scaled = dt * scale;
            clock += scaled;
            frameDelta = scaled;
            delta = scaled;
            smooth = Headless.EngineLoop.frameCount <= 1 ? scaled : smooth + (scaled - smooth) * 0.2f;
        }

        // During FixedUpdate, deltaTime reads the fixed step.
        internal static void EnterFixedStep(float step)
        {
            delta = step;
        }

        internal static void LeaveFixedStep()
        {
            delta = frameDelta;
        }

        internal static void ResetClock()
        {
            clock = 0;
            delta = 0f;
            frameDelta = 0f;
            smooth = 0f;
            scale = 1f;
            fixedDelta = 0.02f;
        }
    }
}
