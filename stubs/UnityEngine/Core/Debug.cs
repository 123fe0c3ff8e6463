// Stand-in for UnityEngine.Debug: writes the game's log to the console and raises Application.logMessageReceived.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild { get { return true; } }
        public static void Log(object message) { Write(LogType.Log, message, ""); }
        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        static void Write(LogType type, object message, string stack)
        {
            var text = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? text : "[" + type + "] " + text);
            // As the player's log does, an exception comes with where it was thrown.
            if (type == LogType.Exception && stack.Length > 0)
                Console.WriteLine(string.Join(Environment.NewLine, stack.Split('\n').Take(4)));
            Application.RaiseLog(text, stack, type);
        }
    }
}
