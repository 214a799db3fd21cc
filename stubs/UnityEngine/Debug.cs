// Stand-in for the engine's Debug log: prints to standard output and keeps each entry for tests.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Engine.Write(LogType.Log, message); }
        /// <summary>
        /// The context is ignored here, while Unity links the message to that object in the
        /// Console.
        /// </summary>
        public static void Log(object message, Object context) { Engine.Write(LogType.Log, message); }
        public static void LogWarning(object message) { Engine.Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Engine.Write(LogType.Warning, message); }
        public static void LogError(object message) { Engine.Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Engine.Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Engine.Write(LogType.Exception, exception); }
    }
}
