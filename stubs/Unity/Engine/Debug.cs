// Stand-in for UnityEngine.Debug (the Unity engine's console): every message is kept in a log
// that the player prints below the screen and the tests read.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static readonly List<string> Messages = new List<string>();

        public static void Log(object message) { Messages.Add(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log(message); }
        public static void LogError(object message) { Log(message); }

        /// <summary>Returns and forgets what was logged since the last call.</summary>
        public static List<string> TakeMessages()
        {
            var messages = new List<string>(Messages);
            Messages.Clear();
            return messages;
        }
    }
}
