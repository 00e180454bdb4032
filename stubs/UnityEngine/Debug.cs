// Stand-in for Unity's engine (not rebuilt here): Debug, printing to standard output.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Log("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Log("Error: " + message);
        }

        /// <summary>Pauses the editor: the player has none, so it only says so.</summary>
        public static void Break()
        {
            Log("Debug.Break");
        }

        public static void LogException(Exception exception)
        {
            Log("Error: " + exception);
        }
    }
}
