/*
 * Calls each library entry point with the command-line arguments and prints one line per call.
 * Main needs exactly three arguments (url, text, json) and returns 2 otherwise, or 0 once every
 * call has run. Each call goes through Run, which turns a result or exception into a printed line,
 * so one failing call does not stop the rest.
 */
using System;
using Cryptography.HexCipher;
using Diagnostics.FileLogging;
using Newtonsoft.Json.Linq;
using RemoteWebAccess;
using Configuration;

namespace PM.Service.Example
{
    // Usage: dotnet run --project example -- <url> <text> <json>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: <url> <text> <json>");
                return 2;
            }
            string url = args[0], text = args[1], json = args[2];

            Run("DownloadText", () => ProxyWebClient.DownloadText(url));
            // The null-conditional gives null when the download gives null, and Run prints that as
            // "(null)".
            Run("DownloadBytes length", () => ProxyWebClient.DownloadBytes(url)?.Length);
            Run("PostJson", () =>
            {
                ApiResult result = new ProxyWebClient(url).PostJson(new JObject { ["text"] = text });
                return $"Success={result.Success} Result={result.Result} Raw={result.Raw} GetResult={result.GetResult<JObject>()}";
            });
            // Enum.GetValues visits every LogSource value, so each source gets one AVLog line.
            foreach (LogSource source in Enum.GetValues<LogSource>())
            {
                Run("AVLog " + source, () => { AVLog.Log(source, text, false); return "logged"; });
            }
            Run("FileLogger.WriteEntry", () => { FileLogger.WriteEntry("example", text, false); return "written"; });
            // Prints the round-tripped text, so a mismatch with the input argument is visible.
            Run("Encrypt then Decrypt", () => AesHexCipher.Decrypt(AesHexCipher.Encrypt(text)));
            // BitConverter.ToString prints the bytes as dash-separated pairs, for example
            // "0A-FF-10".
            Run("FromHex", () => BitConverter.ToString(AesHexCipher.FromHex(text)));
            Run("EndpointSettings", () =>
            {
                EndpointSettings settings = new EndpointSettings(JObject.Parse(json));
                return $"Endpoint={settings.Endpoint} ApiKey={settings.ApiKey} IsEnabled={settings.IsEnabled}";
            });
            Run("GetParentProcess", () => ParentProcessUtilities.GetParentProcess()?.ProcessName);
            return 0;
        }

        private static void Run(string job, Func<object> call)
        {
            try
            {
                // A null result prints as "(null)" rather than an empty value.
                Console.WriteLine($"{job}: {call() ?? "(null)"}");
            }
            catch (Exception ex)
            {
                // Catching every exception lets Main go on to the next job.
                Console.WriteLine($"{job}: {ex.GetType().Name}: {ex.Message}");
            }
        }
    }
}
