/*
 * Tests ProxyWebClient against a one-shot HttpListener on a loopback port. Text and byte downloads
 * must return the served body, and both must return null where nothing listens.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using RemoteWebAccess;
using Xunit;

namespace PMService.Tests
{
    public class ProxyWebClientTests
    {
        private static int FreePort()
        {
            // Port 0 makes the OS pick an unused port, which is read back and released on Stop for
            // the caller to bind.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        // Answers one request on localhost with the body, then stops.
        private static string Serve(string body)
        {
            string prefix = $"http://localhost:{FreePort()}/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // After the first request, this writes the body, closes the response and stops the
            // listener.
            listener.GetContextAsync().ContinueWith(request =>
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                request.Result.Response.Close();
                listener.Stop();
            });
            return prefix;
        }

        [Fact]
        public void DownloadTextReturnsTheBody()
        {
            Assert.Equal("plain body", ProxyWebClient.DownloadText(Serve("plain body")));
        }

        [Fact]
        public void DownloadBytesReturnsTheBody()
        {
            Assert.Equal(Encoding.UTF8.GetBytes("bytes body"), ProxyWebClient.DownloadBytes(Serve("bytes body")));
        }

        [Fact]
        public void DownloadsReturnNullWhereNothingListens()
        {
            // Nothing binds this port once the probe releases it, so the test expects null rather
            // than an exception.
            string url = $"http://localhost:{FreePort()}/";
            Assert.Null(ProxyWebClient.DownloadText(url));
            Assert.Null(ProxyWebClient.DownloadBytes(url));
        }
    }
}
