/*
 * Checks AVLog by redirecting Console.Out to a StringWriter for one call. A normal entry must
 * appear in the output, and a message logged through the two-argument overload must not.
 */
using System;
using System.IO;
using PM.Service;
using Xunit;

namespace PMService.Tests
{
    public class AVLogTests
    {
        private static string CaptureConsole(Action log)
        {
            TextWriter original = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try
            {
                log();
            }
            finally
            {
                // Restoring in finally stops a throwing log call from leaving later tests writing
                // into the capture.
                Console.SetOut(original);
            }
            return captured.ToString();
        }

        [Fact]
        public void LogReachesTheFileLoggerLine()
        {
            string output = CaptureConsole(() => AVLog.Log(LogSource.AgentWatch, "agent watch message", false));
            Assert.Contains("agent watch message", output);
        }

        [Fact]
        public void DebugOnlyLogWritesNothingWithoutTheDebugFlag()
        {
            string output = CaptureConsole(() => AVLog.Log(LogSource.PMService, "debug only message"));
            Assert.DoesNotContain("debug only message", output);
        }
    }
}
