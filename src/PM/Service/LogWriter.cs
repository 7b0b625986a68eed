/*
 * Passes the name fixed at construction as WriteEntry's first argument on every Log call.
 */
using Diagnostics.FileLogging;

namespace PM.Service
{
    internal class LogWriter
    {
        private string fileName;

        public LogWriter(string fileName)
        {
            this.fileName = fileName;
        }

        public void Log(string message, bool onlyIfDebug)
        {
            FileLogger.WriteEntry(fileName, message, onlyIfDebug);
        }
    }
}
