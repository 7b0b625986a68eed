/*
 * Returns the full path of a logs folder under the application base directory, creating it when
 * missing.
 */
namespace Paths {
    using System;
    using System.IO;

    internal static class PathProvider {
        public static string GetLogDirectory() {
            return Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "logs")).FullName;
        }
    }
}
