// Stand-in for Unity's UnityEngine.Debug (the engine is not here): the console goes to standard error.
// Log, LogFormat and LogWarning print only while Enabled is set; LogError and LogException always print.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool Enabled;

        public static void Log(object message)
        {
            if (Enabled)
            {
                Console.Error.WriteLine(message ?? "Null");
            }
        }

        public static void LogFormat(string format, params object[] args)
        {
            if (Enabled)
            {
                Console.Error.WriteLine(string.Format(format, args));
            }
        }

        public static void LogWarning(object message)
        {
            if (Enabled)
            {
                Console.Error.WriteLine("Warning: " + (message ?? "Null"));
            }
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + (message ?? "Null"));
            Application.RaiseLogMessage((message ?? "Null").ToString(), "", LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("Exception: " + exception);
            Application.RaiseLogMessage(exception.GetType().Name + ": " + exception.Message, exception.StackTrace, LogType.Exception);
        }
    }
}
