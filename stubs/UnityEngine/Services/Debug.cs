// Stands in for UnityEngine.Debug: logs to the console (stdout), warnings and errors with a prefix.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        static readonly List<string> s_lines = new List<string>();

        /// <summary>Stand-in only (not Unity's): every line logged so far, prefixed as printed, so the host and tests can print or inspect what the game logged.</summary>
        public static List<string> loggedLines { get { lock (s_lines) return new List<string>(s_lines); } }

        /// <summary>Stand-in only: forgets the logged lines.</summary>
        public static void ClearLoggedLines() { lock (s_lines) s_lines.Clear(); }

        /// <summary>Stand-in only: when false, lines are kept but not printed.</summary>
        public static bool printToConsole = true;

        static void Write(string prefix, object message, Object context)
        {
            string text = prefix + (message == null ? "Null" : message.ToString());
            // Unity shows the context object beside the line; its name is added the same way here.
            if ((object)context != null) text += " (" + context.name + ")";
            lock (s_lines)
            {
                s_lines.Add(text);
                if (printToConsole) Console.Out.WriteLine(text);
            }
        }

        public static void Log(object message) { Write("", message, null); }
        public static void Log(object message, Object context) { Write("", message, context); }
        public static void LogWarning(object message) { Write("Warning: ", message, null); }
        public static void LogError(object message) { Write("Error: ", message, null); }
        public static void LogError(object message, Object context) { Write("Error: ", message, context); }
        public static void LogException(Exception exception) { Write("Exception: ", exception, null); }
    }
}
