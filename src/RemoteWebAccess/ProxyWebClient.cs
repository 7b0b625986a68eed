/*
 * Sends a JSON POST, or fetches a URL as bytes or text, through WebClient using the system proxy,
 * and reports every failure only through the log. Each of the three methods repeats the same
 * preparation first: it adds a certificate check to the process-wide ServicePointManager, then
 * picks a security protocol set by trying a chain of assignments from the widest set to the
 * narrowest. It then logs whether the request goes through a proxy and makes the request. Because
 * ServicePointManager is static, these settings also apply to every other request the process
 * makes afterwards. On any exception PostJson returns a failed blank result and the download
 * methods return null.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using Logging;
using StringKeys;

namespace RemoteWebAccess
{
    class ProxyWebClient
    {
        /// <summary>
        /// Target address for PostJson only; the static download methods take their own url.
        /// </summary>
        private string url;

        public ProxyWebClient(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Returns the server's own envelope when the reply is a JSON object with both required
        /// keys. Returns Success false with Raw set to the reply when the reply is non-blank but
        /// has some other shape. Returns a blank failed result when the reply is blank or anything
        /// throws.
        /// </summary>
        public PM.Service.ApiResult PostJson(JObject json)
        {
            Logger.Log(StringTable.Get(36118045 ^ 390163437 ^ 359036400) + url, true);
            // Default outcome, returned unchanged when the server answers with a blank body.
            var o = new PM.Service.ApiResult()
            {
                Result = null,
                Success = false,
                Raw = null
            };

            string x = null;
            try
            {
                try
                {
                    {
                        // Accepts a certificate only when validation found no policy errors. Each
                        // call appends one more identical handler to the static delegate, so the
                        // verdict stays the same however many have piled up.
                        System.Net.ServicePointManager.ServerCertificateValidationCallback
                       += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only logged; the request still goes ahead with whatever
                    // callback was already in place.
                    Logger.Log(StringTable.Get(-311108372 >> 2 ^ -77777137), false);
                    Logger.Log(StringTable.Get(-12074688 ^ -12074516) + ex.Message, false);
                    Logger.Log(StringTable.Get(unchecked(430765608 - 1337912474) ^ -907146974) + ex.StackTrace, false);
                }
                // Set by the first assignment that does not throw. The setter rejects protocol
                // combinations the runtime does not support, so each later attempt drops the
                // newest protocol.
                bool bd = false;
                try
                {
                    // SystemDefault has the value zero, so OR-ing it in adds nothing: this first
                    // attempt asks for Ssl3 through Tls13.
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault 
                        | System.Net.SecurityProtocolType.Ssl3
                        | System.Net.SecurityProtocolType.Tls
                        | System.Net.SecurityProtocolType.Tls11
                        | System.Net.SecurityProtocolType.Tls12
                        | System.Net.SecurityProtocolType.Tls13;
                    bd = true;
                }
                catch { }
                // Second attempt, without Tls13.
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol = 
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11
                            | System.Net.SecurityProtocolType.Tls12;
                        bd = true;
                    }
                    catch { }
                }
                // Third attempt, without Tls12.
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                { 
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3;
                        bd = true;
                    }
                    catch { }
                }
                // Last attempt, which leaves the protocol choice to the operating system.
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.SystemDefault;
                        bd = true;
                    }
                    catch { }
                }
                // Reached only if all six assignments threw. The outer catch logs this exception
                // and returns the blank result.
                if (!bd)
                {
                    throw new Exception(StringTable.Get(718023617 ^ 718023431));
                }
                // A malformed or null url makes new Uri throw below, which ends in the same blank
                // result.
                System.Net.WebClient webClient = new System.Net.WebClient();
                var proxy = System.Net.WebRequest.GetSystemWebProxy();
                var uriplain = new Uri(url);
                // GetProxy returns the destination itself when no proxy applies, so the comparison
                // below tells a direct connection apart from a proxied one.
                var useProxy = proxy.GetProxy(uriplain);

                if (!uriplain.Equals(useProxy))
                {
                    Logger.Log(string.Format(StringTable.Get(unchecked(247754140 - 1696717372) ^ -1448963484), useProxy), true);
                    // The address, bypass and credential details are logged only when the system
                    // proxy object is a WebProxy instance.
                    if (proxy is System.Net.WebProxy)
                    {
                        System.Net.WebProxy p = (System.Net.WebProxy)proxy;
                        Logger.Log(StringTable.Get(-674029793 ^ -674030047), true);
                        Logger.Log(string.Format(StringTable.Get(-280777500 ^ -280777328), p.Address), true);
                        Logger.Log(string.Format(StringTable.Get(-139169558 ^ -139169460), p.IsBypassed(uriplain)), true);
                        Logger.Log(string.Format(StringTable.Get(-874851284 ^ -874850866), p.Credentials), true);
                    }
                }
                else
                {
                    Logger.Log(StringTable.Get(-874851284 ^ -874850768), true);
                }
                // The whole proxy object is assigned rather than the resolved address, so its
                // bypass rules are still applied to the request.
                webClient.Proxy = proxy;
                webClient.Encoding = System.Text.Encoding.UTF8;
                // Måste finnas senare än efter proxy etc...
                string jsonresult = json.ToString(Newtonsoft.Json.Formatting.None);

                webClient.Headers[System.Net.HttpRequestHeader.ContentType] = StringTable.Get(-1238130082 ^ -1238130682);
                
                // Blocks until the reply arrives. WebClient throws a WebException for an error
                // status, and that path returns the blank failed result.
                x = webClient.UploadString(url, StringTable.Get(unchecked(-(2126653349)) ^ -2126652889), jsonresult);

                JObject jo = null;
                try
                {
                    // The reply is logged before parsing, so even text that is not JSON ends up in
                    // the log.
                    if (!String.IsNullOrWhiteSpace(x))
                    {
                        Logger.Log(StringTable.Get(~1243784208 ^ -1243784857), true);
                        Logger.Log(x ?? "", true);
                    }
                    

                    // Throws on null, invalid JSON or a non-object root such as an array. The
                    // catch leaves jo null, which sends control to the fallback branch.
                    jo = Newtonsoft.Json.Linq.JObject.Parse(x);
                }
                catch { }
                // For example, a JSON object holding only one of the two keys fails this check and
                // is kept only as Raw with Success false.
                if (jo != null && jo.ContainsKey(StringTable.Get(-1169146572 ^ -1169145984)) && jo.ContainsKey(StringTable.Get(-1690836097 ^ -1690836551)))
                {
                    // The text is deserialized a second time so the JsonProperty names map onto
                    // Success and Result.
                    o = Newtonsoft.Json.JsonConvert.DeserializeObject<PM.Service.ApiResult>(x);
                    // Raw must be set after deserializing because it is excluded from JSON.
                    o.Raw = x;
                    return o;
                }
                else
                {
                    if (!String.IsNullOrWhiteSpace(x))
                    {
                        o.Success = false;
                        o.Result = null;
                        o.Raw = x;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(StringTable.Get(unchecked(-255606924 - 1636060002) ^ -1891666236), StringTable.Get(1735344866 ^ 1735344142), false);
                Logger.LogError(StringTable.Get(-1882318629 ^ -1882318323), ex.Message, false);
                Logger.LogError(StringTable.Get(36118045 ^ 390163437 ^ 359036710), ex.StackTrace, false);
                // A fresh blank result replaces o, whatever fields it had reached before the
                // exception.
                o = new PM.Service.ApiResult()
                {
                    Result = null,
                    Success = false,
                    Raw = null
                };
            }
            return o;
        }

        /// <summary>
        /// Makes a GET request with the same protocol and proxy preparation as PostJson. Returns
        /// the body as bytes, or null after any failure.
        /// </summary>
        public static byte[] DownloadBytes(string url)
        {
            Logger.Log(StringTable.Get(-995956215 << 2 ^ 311143228) + url, true);
            byte[] ret = null;
            try
            {
                try
                {
                    {
                        // Adds one more handler to the process-wide callback, just as PostJson
                        // does.
                        System.Net.ServicePointManager.ServerCertificateValidationCallback 
                            += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(StringTable.Get(unchecked(-(1812867429)) ^ -1812867409), false);
                    Logger.Log(StringTable.Get(718023617 ^ 718023533) + ex.Message, false);
                    Logger.Log(StringTable.Get(unchecked(1677209136 + 1202016520) ^ -1415741548) + ex.StackTrace, false);
                }
                // Same fallback chain as in PostJson: each attempt runs only while bd is still
                // false.
                bool bd = false;
                try
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault 
                        | System.Net.SecurityProtocolType.Ssl3
                        | System.Net.SecurityProtocolType.Tls
                        | System.Net.SecurityProtocolType.Tls11
                        | System.Net.SecurityProtocolType.Tls12
                        | System.Net.SecurityProtocolType.Tls13;
                    bd = true;
                }
                catch { }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11
                            | System.Net.SecurityProtocolType.Tls12;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.SystemDefault;
                        bd = true;
                    }
                    catch { }
                }
                // Thrown only when no protocol set could be applied; the catch below turns it into
                // a null return.
                if (!bd)
                {
                    throw new Exception(StringTable.Get(-897017793 ^ -897017607));
                }
                System.Net.WebClient webClient = new System.Net.WebClient();
                var proxy = System.Net.WebRequest.GetSystemWebProxy();
                var uriplain = new Uri(url);
                // Equal to uriplain when the request goes direct; otherwise this is the proxy
                // address that gets logged.
                var useProxy = proxy.GetProxy(uriplain);
                if (!uriplain.Equals(useProxy))
                {
                    Logger.Log(string.Format(StringTable.Get(-868796102 ^ -868796354), useProxy), true);
                    if (proxy is System.Net.WebProxy)
                    {
                        System.Net.WebProxy p = (System.Net.WebProxy)proxy;
                        Logger.Log(StringTable.Get(-897017793 ^ -897017599), true);
                        Logger.Log(string.Format(StringTable.Get(871849184 ^ 871849364), p.Address), true);
                        Logger.Log(string.Format(StringTable.Get(-553564520 ^ -553564354), p.IsBypassed(uriplain)), true);
                        Logger.Log(string.Format(StringTable.Get(-1872401621 >> 1 ^ -936201097), p.Credentials), true);
                    }
                }
                else
                {
                    Logger.Log(StringTable.Get(1988927196 ^ 1988926656), true);
                }
                webClient.Proxy = proxy;
                webClient.Encoding = System.Text.Encoding.UTF8;
                // Throws for an error status or a network failure; ret then stays null.
                ret = webClient.DownloadData(url);
                // The size is logged only for a non-empty body; an empty array is still returned
                // as is.
                if (ret != null && ret.Length > 0)
                {
                    Logger.Log(string.Format(StringTable.Get(-585914156 ^ -585913420), ret.Length), true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(StringTable.Get(211613999 ^ 211614713), StringTable.Get(1603176066 ^ 1603175712), false);
                Logger.LogError(StringTable.Get(unchecked(-(-1434107479)) ^ 1434107009), ex.Message, false);
                Logger.LogError(StringTable.Get(-415541894 ^ -415541332), ex.StackTrace, false);
            }
            // Null means failure; a zero-length array means the server sent an empty body.
            return ret;
        }
        /// <summary>
        /// Makes a GET request like DownloadBytes but decodes the body to a string. Returns null
        /// after any failure, and an empty string when the body is empty.
        /// </summary>
        public static string DownloadText(string url)
        {
            Logger.Log(StringTable.Get(-280777500 ^ -280776910) + url, true);
            string ret = null;
            try
            {
                try
                {
                    {
                        // Shares the static callback with the other two methods; each call adds
                        // one more handler.
                        System.Net.ServicePointManager.ServerCertificateValidationCallback 
                            += (sender, certificate, chain, sslPolicyErrors) => sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(StringTable.Get(-627143783 ^ -627143763), false);
                    Logger.Log(StringTable.Get(unchecked(-995518446 - -202156549) ^ -793361733) + ex.Message, false);
                    Logger.Log(StringTable.Get(~-1399705630 ^ 1399705777) + ex.StackTrace, false);
                }
                // Same widest-to-narrowest protocol chain as the other two methods.
                bool bd = false;
                try
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.SystemDefault
                        | System.Net.SecurityProtocolType.Ssl3
                        | System.Net.SecurityProtocolType.Tls
                        | System.Net.SecurityProtocolType.Tls11
                        | System.Net.SecurityProtocolType.Tls12
                        | System.Net.SecurityProtocolType.Tls13;
                    bd = true;
                }
                catch { }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol = 
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11
                            | System.Net.SecurityProtocolType.Tls12;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls
                            | System.Net.SecurityProtocolType.Tls11;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3
                            | System.Net.SecurityProtocolType.Tls;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.Ssl3;
                        bd = true;
                    }
                    catch { }
                }
                if (!bd)
                {
                    try
                    {
                        System.Net.ServicePointManager.SecurityProtocol =
                            System.Net.SecurityProtocolType.SystemDefault;
                        bd = true;
                    }
                    catch { }
                }
                // With every assignment rejected, the request is abandoned and null is returned
                // through the catch.
                if (!bd)
                {
                    throw new Exception(StringTable.Get(unchecked(-(2126935475)) ^ -2126935413));
                }
                System.Net.WebClient webClient = new System.Net.WebClient();
                var proxy = System.Net.WebRequest.GetSystemWebProxy();
                var uriplain = new Uri(url);
                var useProxy = proxy.GetProxy(uriplain);
                // Same direct-or-proxy check as in the other methods, with the result only logged.
                if (!uriplain.Equals(useProxy))
                {
                    Logger.Log(string.Format(StringTable.Get(-674029793 ^ -674030053), useProxy), true);
                    if (proxy is System.Net.WebProxy)
                    {
                        System.Net.WebProxy p = (System.Net.WebProxy)proxy;
                        Logger.Log(StringTable.Get(315956303 ^ 315956593), true);
                        Logger.Log(string.Format(StringTable.Get(-1117766993 ^ -1117766693), p.Address), true);
                        Logger.Log(string.Format(StringTable.Get(unchecked(989277330 + -975868146) ^ 13408774), p.IsBypassed(uriplain)), true);
                        Logger.Log(string.Format(StringTable.Get(unchecked(989277330 + -975868146) ^ 13408834), p.Credentials), true);
                    }
                }
                else
                {
                    Logger.Log(StringTable.Get(-657817310 ^ -657816770), true);
                }
                // UTF-8 is set as the client's text encoding before the download is decoded into a
                // string.
                webClient.Proxy = proxy;
                webClient.Encoding = System.Text.Encoding.UTF8;
                // Blocks until the whole body has been read. An error status throws, which leaves
                // ret null.
                ret = webClient.DownloadString(url);
                // The full body is written to the log; a whitespace-only body is returned without
                // logging.
                if (!String.IsNullOrWhiteSpace(ret))
                {
                    Logger.Log(StringTable.Get(1603176066 ^ 1603175434), true);
                    Logger.Log(StringTable.Get(unchecked(1588265753 - -1481800712) ^ -1224900723) + ret, true);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(StringTable.Get(-1117766993 ^ -1117767559), StringTable.Get(~-1305740450 ^ 1305739393), false);
                Logger.LogError(StringTable.Get(1387360806 ^ 1387360496), ex.Message, false);
                Logger.LogError(StringTable.Get(unchecked(989277330 + -975868146) ^ 13408630), ex.StackTrace, false);
            }
            // Callers cannot tell a failed request, which gives null, from an empty body, which
            // gives an empty string, without checking for both.
            return ret;
        }
    }
}
