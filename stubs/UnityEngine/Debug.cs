// Part of the engine stand-in: Debug, the engine log written to standard output with its level.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        [ThreadStatic]
        private static bool s_Reporting;

        public static void Log(object message)
        {
            Write(LogType.Log, ToText(message), string.Empty);
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, ToText(message), string.Empty);
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, ToText(message), new System.Diagnostics.StackTrace(1, false).ToString());
        }

        public static void LogException(Exception exception)
        {
            string condition = exception.GetType().Name + ": " + exception.Message;
            string stackTrace = exception.StackTrace ?? string.Empty;
            string text = stackTrace.Length > 0 ? condition + Environment.NewLine + stackTrace : condition;
            Write(LogType.Exception, text, condition, stackTrace);
        }

        private static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        private static void Write(LogType type, string text, string stackTrace)
        {
            Write(type, text, text, stackTrace);
        }

        /// <summary>The line goes out headed by its level, the type's name.</summary>
        private static void Write(LogType type, string text, string condition, string stackTrace)
        {
            Console.Out.WriteLine("[" + type + "] " + text);
            // A handler that logs again is not told about its own lines.
            if (s_Reporting)
            {
                return;
            }
            s_Reporting = true;
            try
            {
                Application.RaiseLogMessage(condition, stackTrace, type);
            }
            finally
            {
                s_Reporting = false;
            }
        }
    }
}
