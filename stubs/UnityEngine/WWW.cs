// Stand-in for UnityEngine.WWW: a real asynchronous HTTP GET started in the constructor and run on
// the thread pool, so the player loop is never blocked. UNITY_WWW_BASE (e.g. http://127.0.0.1:8000)
// replaces the scheme and host of every URL, keeping path and query. With the host's network off
// (StandIn.Network.Online false) or an unknown host, error is "Could not resolve host: <host>".
// As in Unity's player loop, a result is seen only from the frame after the one that made the request.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All }) { Timeout = TimeSpan.FromSeconds(60), DefaultRequestHeaders = { ConnectionClose = true } };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        readonly int startFrame = Time.frameCount;
        bool Ready { get { return done && Time.frameCount != startFrame; } }
        byte[] data = new byte[0];
        string failure;

        public WWW(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { Finish(null, "Malformed URL: " + url); return; }
            if (!Network.Online) { Finish(null, "Could not resolve host: " + uri.Host); return; }
            string target = Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
            target = string.IsNullOrEmpty(target) ? uri.AbsoluteUri : target.TrimEnd('/') + uri.PathAndQuery;
            Task.Run(() => Fetch(target, uri.Host));
        }

        async Task Fetch(string target, string originalHost)
        {
            try {
                using HttpResponseMessage response = await client.GetAsync(target, cancel.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                Finish(body, response.IsSuccessStatusCode ? null : StatusLine(response));
            }
            catch (OperationCanceledException) when (cancel.IsCancellationRequested) { Finish(null, "Aborted"); }
            catch (TaskCanceledException) { Finish(null, "Request timeout"); }
            catch (HttpRequestException e) when (e.InnerException is SocketException se) {
                bool unresolved = se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.TryAgain || se.SocketErrorCode == SocketError.NoData;
                Finish(null, unresolved ? "Could not resolve host: " + originalHost
                    : se.SocketErrorCode == SocketError.ConnectionRefused ? "Cannot connect to destination host" : se.Message);
            }
            catch (Exception e) { Finish(null, e.Message); }
        }

        // "404 Not Found": the standard phrase of the code (from HttpStatusCode's name), else the server's.
        static string StatusLine(HttpResponseMessage response)
        {
            HttpStatusCode code = response.StatusCode;
            string phrase = Enum.IsDefined(code) ? Regex.Replace(code.ToString(), "(?<=[a-z])(?=[A-Z])", " ") : response.ReasonPhrase;
            return (int)code + " " + phrase;
        }

        void Finish(byte[] body, string error)
        {
            data = body ?? new byte[0];
            failure = error;
            done = true;
        }

        public bool isDone { get { return Ready; } }
        public override bool keepWaiting { get { return !Ready; } }

        /// <summary>Null while downloading and on success; otherwise what went wrong ("404 Not Found").</summary>
        public string error { get { return Ready ? failure : null; } }

        public byte[] bytes { get { return Ready ? data : new byte[0]; } }

        /// <summary>The body as UTF-8 (a leading byte order mark dropped); empty until done.</summary>
        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new Texture2D on every call, sized from the PNG/JPEG header; 8x8 when no image (or not done).</summary>
        public Texture2D texture { get { return Texture2D.FromImage(bytes); } }

        public void Dispose()
        {
            if (!done) cancel.Cancel();
            data = new byte[0];
        }
    }
}
