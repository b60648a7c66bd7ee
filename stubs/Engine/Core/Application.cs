// Stand-in for UnityEngine's Application, RuntimePlatform and SystemInfo (headless player: a desktop player).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        LinuxPlayer,
        WebGLPlayer,
        WSAPlayerX86,
        WSAPlayerX64,
        WSAPlayerARM
    }

    public sealed class Application
    {
        static int frameRateTarget = -1;
        static ThreadPriority loadingPriority = ThreadPriority.Normal;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static bool isWebPlayer
        {
            get { return false; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool webSecurityEnabled
        {
            get { return false; }
        }

        // The player's data folder inside the data directory; its parent is the data directory.
        public static string dataPath
        {
            get { return Path.Combine(Path.GetFullPath(Headless.EngineSettings.DataDir), "Player_Data"); }
        }

        public static int targetFrameRate
        {
            get { return frameRateTarget; }
            set { frameRateTarget = value; }
        }

        public static int levelCount
        {
            get { return Headless.EngineLoop.SceneCount; }
        }

        public static ThreadPriority backgroundLoadingPriority
        {
            get { return loadingPriority; }
            set { loadingPriority = value; }
        }

        // There is no hosting page: the call is logged.
        public static void ExternalCall(string functionName, params object[] args)
        {
            StringBuilder sb = new StringBuilder("Application.ExternalCall: ").Append(functionName).Append('(');
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (i > 0) sb.Append(", ");
                    sb.Append(args[i] == null ? "null" : args[i].ToString());
                }
            }
            Debug.Log(sb.Append(')').ToString());
        }

        public static void ExternalEval(string script)
        {
            Debug.Log("Application.ExternalEval: " + script);
        }

        // The page opens in the machine's browser: here a plain visit of the web address (on this
        // machine, as WWW maps it), whose answer is logged.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            if (string.IsNullOrEmpty(url) || !(url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                return;
            string target = Headless.HttpUrl.Map(url);
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    using (var reply = await browser.GetAsync(target))
                        Console.Error.WriteLine("Application.OpenURL: " + url + " -> " + (int)reply.StatusCode + " " + reply.ReasonPhrase);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("Application.OpenURL: " + url + " -> " + e.Message);
                }
            });
        }

        static readonly System.Net.Http.HttpClient browser = new System.Net.Http.HttpClient();

        // Sends OnApplicationQuit (at the end of the current frame) and ends the loop.
        public static void Quit()
        {
            Headless.EngineLoop.RequestQuit();
        }

        internal static void ResetState()
        {
            frameRateTarget = -1;
            loadingPriority = ThreadPriority.Normal;
        }
    }

    public sealed class SystemInfo
    {
        static string deviceId;

        // A random id made on first use and kept in the data folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (deviceId != null) return deviceId;
                string file = Path.Combine(Headless.EngineSettings.EnsureDataDir(), "device_id.txt");
                if (File.Exists(file)) deviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(deviceId))
                {
                    deviceId = Guid.NewGuid().ToString("N");
                    File.WriteAllText(file, deviceId);
                }
                return deviceId;
            }
        }
    }
}
