// Stand-in for the player's launch settings (headless player): data folder, seed, frame rate, HTTP base, screen size.
using System;
using System.Globalization;

namespace Headless
{
    public static class EngineSettings
    {
        static string dataDir = Env("GAME_DATA_DIR", "data");
        static int seed = EnvInt("GAME_SEED", 1);
        static int frameRate = EnvInt("GAME_FPS", 30);
        static string httpBase = Env("GAME_HTTP", "http://127.0.0.1:8080");
        static int screenWidth = 1280;
        static int screenHeight = 720;

        public static string DataDir { get { return dataDir; } set { dataDir = value; } }
        public static int Seed { get { return seed; } set { seed = value; } }
        public static int FrameRate { get { return frameRate; } set { frameRate = value; } }
        public static string HttpBase { get { return httpBase; } set { httpBase = value; } }
        public static int ScreenWidth { get { return screenWidth; } set { screenWidth = value; } }
        public static int ScreenHeight { get { return screenHeight; } set { screenHeight = value; } }

        static string Env(string name, string fallback)
        {
            string v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }

        static int EnvInt(string name, int fallback)
        {
            int v;
            string s = Environment.GetEnvironmentVariable(name);
            return s != null && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : fallback;
        }

        // Full path of the data folder, created on demand.
        internal static string EnsureDataDir()
        {
            string dir = System.IO.Path.GetFullPath(DataDir);
            System.IO.Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
