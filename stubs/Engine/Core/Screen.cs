// Stand-in for UnityEngine's Screen and Resolution (headless player): a fixed virtual screen.
namespace UnityEngine
{
    public struct Resolution
    {
        internal Resolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; set; }

        public int height { get; set; }
    }

    public sealed class Screen
    {
        static bool full;

        public static int width
        {
            get { return Headless.EngineSettings.ScreenWidth; }
        }

        public static int height
        {
            get { return Headless.EngineSettings.ScreenHeight; }
        }

        public static bool fullScreen
        {
            get { return full; }
            set { full = value; }
        }

        public static Resolution currentResolution
        {
            get { return new Resolution(width, height); }
        }

        // The modes a desktop monitor offers; the virtual screen's own size is among them.
        public static Resolution[] resolutions
        {
            get
            {
                Resolution[] modes =
                {
                    new Resolution(800, 600), new Resolution(1024, 768), new Resolution(1280, 720),
                    new Resolution(1366, 768), new Resolution(1600, 900), new Resolution(1920, 1080)
                };
                foreach (Resolution r in modes)
                    if (r.width == width && r.height == height) return modes;
                Resolution[] all = new Resolution[modes.Length + 1];
                modes.CopyTo(all, 0);
                all[modes.Length] = currentResolution;
                return all;
            }
        }

        // The virtual screen keeps its size; only the full-screen flag follows.
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            full = fullscreen;
        }

        internal static void ResetState()
        {
            full = false;
        }
    }
}
