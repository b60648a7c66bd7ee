// Stand-in for UnityEngine's Debug (headless player): log lines go to standard error.
using System;

namespace UnityEngine
{
    public sealed class Debug
    {
        /// <summary>
        /// The level is only a text prefix here, while Unity keeps each message's log type
        /// separately.
        /// </summary>
        static void Write(string prefix, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(prefix + text);
        }

        public static void Log(object message)
        {
            Write("", message);
        }

        public static void LogWarning(object message)
        {
            Write("Warning: ", message);
        }

        public static void LogError(object message)
        {
            Write("Error: ", message);
        }

        public static void LogException(Exception exception)
        {
            Write("Exception: ", exception);
        }

        // Nothing is drawn in this player.
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest)
        {
        }
    }
}
