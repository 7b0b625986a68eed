/*
 * Sends log messages to one LogWriter per LogSource. The static constructor first initializes the
 * string table and the bootstrap. It then looks up a file name in that table for each of the three
 * sources and creates one writer per file. Both Log overloads find the writer for the given source
 * and pass the message to it.
 */
using System.Collections.Generic;
using System.Threading;
using App.Bootstrap;

namespace PM.Service
{
    public static class AVLog
    {
        static Dictionary<LogSource, string> sourcefile = new Dictionary<LogSource, string>();
        static Dictionary<LogSource, LogWriter> sources = new Dictionary<LogSource, LogWriter>();
        static AVLog()
        {
            // Must run before the StringTable.Get calls below, which read the file names from this
            // table.
            StringKeys.StringTable.Initialize();
            Bootstrap2.Initialize();
            sourcefile = new Dictionary<LogSource, string>();
            sourcefile.Add(LogSource.PMService, StringKeys.StringTable.Get(871849184 ^ 871848118));
            sourcefile.Add(LogSource.AgentWatch, StringKeys.StringTable.Get(~1203708201 ^ -1203709256));
            sourcefile.Add(LogSource.AgentSourceUsage, StringKeys.StringTable.Get(-1151112720 ^ -1151111816));
            sources = new Dictionary<LogSource, LogWriter>();
            Thread.Sleep(50);
            sources.Add(LogSource.PMService, new LogWriter(sourcefile[LogSource.PMService]));
            Thread.Sleep(50);
            sources.Add(LogSource.AgentWatch, new LogWriter(sourcefile[LogSource.AgentWatch]));
            Thread.Sleep(50);
            sources.Add(LogSource.AgentSourceUsage, new LogWriter(sourcefile[LogSource.AgentSourceUsage]));
        }
        public static void Log(LogSource source, string message, bool onlyIfDebug)
        {
            // A source that the constructor did not add makes the dictionary indexer throw
            // KeyNotFoundException.
            sources[source].Log(message, onlyIfDebug);
        }
        public static void Log(LogSource source, string message)
        {
            // Equivalent to calling Log(source, message, true).
            sources[source].Log(message, true);
        }
    }
}
