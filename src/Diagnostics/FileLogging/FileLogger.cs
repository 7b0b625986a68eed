/*
 * Writes timestamped lines to the console and appends them to a file in the log directory, with
 * one lock serializing all writes. The file name comes from the current time. When it differs from
 * the last name used, other files in the log directory are deleted and only the previous and new
 * files are kept. Entries marked debug-only are written only when a flag file beside the
 * executable holds an expected value. WriteMessage is WriteEntry with no category.
 */
namespace Diagnostics.FileLogging {
    using System;
    using System.Diagnostics;
    using System.IO;

    internal static class FileLogger {
        private static object _syncRoot;
        private static string _currentFileName;

        public static void WriteEntry(string category, string message, bool debugOnly) {
            // This check runs outside the lock and rereads the flag file on every debug-only call.
            if (debugOnly && !IsDebugEnabled()) {
                return;
            }
            lock (_syncRoot) {
                string line = Resources.StringTable.GetString(-825272612 << 2 ^ 993877888) + DateTime.Now.ToString(Resources.StringTable.GetString(~1081621861 ^ -1081621332)) + Resources.StringTable.GetString(~1081621861 ^ -1081620594);
                if (category != null) {
                    line += category + Resources.StringTable.GetString(-1564964010 ^ -1564963254);
                }
                line += message;
                string fileName = GetFileName();
                // On the first call _currentFileName is null, so nothing is deleted and the name
                // is only recorded. Later, a changed name triggers the cleanup.
                if (!string.IsNullOrEmpty(_currentFileName) && _currentFileName != fileName) {
                    DirectoryInfo logDirectory = new DirectoryInfo(Paths.PathProvider.GetLogDirectory());
                    foreach (FileInfo file in logDirectory.GetFiles()) {
                        if (file.Name != _currentFileName && file.Name != fileName) {
                            try {
                                // Deletion errors are swallowed so that one locked or protected
                                // file neither stops the cleanup loop nor loses the entry.
                                file.Delete();
                            }
                            catch {
                            }
                        }
                    }
                    _currentFileName = fileName;
                }
                else {
                    _currentFileName = fileName;
                }
                string filePath = Path.Combine(Paths.PathProvider.GetLogDirectory(), _currentFileName);
                // The line reaches the console even when the file append below fails, since append
                // errors are ignored.
                Console.WriteLine(line);
                try {
                    File.AppendAllText(filePath, line);
                }
                catch {
                }
            }
        }

        public static void WriteMessage(string message, bool debugOnly) {
            WriteEntry(null, message, debugOnly);
        }

        private static string GetFileName() {
            // The file rolls over whenever this formatted time changes from the previous call.
            return DateTime.Now.ToString(Resources.StringTable.GetString(-947452244 ^ -947453344)) + Resources.StringTable.GetString(unchecked(-1416664954 - 1918060150) ^ 960243444);
        }

        private static bool IsDebugEnabled() {
            bool enabled = false;
            try {
                // Any failure here, such as being denied access to the main module, leaves enabled
                // false, so debug entries are suppressed.
                string flagPath = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), Resources.StringTable.GetString(-1345811490 ^ -1345810694));
                enabled = File.Exists(flagPath) && File.ReadAllText(flagPath).Trim().ToLower() == Resources.StringTable.GetString(1890516487 ^ 1890515773);
            }
            catch {
            }
            return enabled;
        }

        static FileLogger() {
            Resources.StringTable.Initialize();
            // Created in the static constructor so the lock object exists before any WriteEntry
            // call.
            _syncRoot = new object();
        }
    }
}
