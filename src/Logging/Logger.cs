/*
 * Forwards plain messages and categorized entries to FileLogger, passing the debug-only flag
 * through unchanged.
 */
using Diagnostics.FileLogging;

namespace Logging
{
    internal static class Logger
    {
        public static void Log(string message, bool debugOnly)
        {
            FileLogger.WriteMessage(message, debugOnly);
        }

        public static void LogError(string category, string message, bool debugOnly)
        {
            FileLogger.WriteEntry(category, message, debugOnly);
        }
    }
}
