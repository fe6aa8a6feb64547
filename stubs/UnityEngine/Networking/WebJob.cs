// Stand-in for the Unity engine (UnityEngine.Networking): the background transfer behind WWW and
// UnityWebRequest. Not the engine; written for this project's scripts. Real HTTP through HttpClient,
// file:// URLs read from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Stand-in only. The player loop runs frames much faster than real time, so asking a transfer that
    /// is not done yet whether it is done waits up to PollWaitMilliseconds of real time for it first
    /// (a frame's worth): while a request is in flight, simulated time cannot run far ahead of the network.
    /// </summary>
    public static class WebTransfers
    {
        internal const int PollWaitMilliseconds = 20;

        static HttpClient s_client;
        internal static HttpClient Client => s_client ??= new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = TimeSpan.FromSeconds(60) };
    }

    internal sealed class WebJob
    {
        volatile bool m_done;
        long m_received, m_total = -1;
        Task m_task;
        readonly CancellationTokenSource m_abort = new CancellationTokenSource();

        public byte[] body;            // the response body (also on HTTP errors)
        public string error;           // null when fine
        public bool networkError, httpError;
        public string savePath;        // DownloadHandlerFile: body written here on success

        public bool done { get { if (!m_done && m_task != null) { try { m_task.Wait(WebTransfers.PollWaitMilliseconds); } catch (Exception) { } } return m_done; } }
        public float downloadProgress => m_done ? 1f : m_total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref m_received) / m_total) : 0f;

        public void Start(string url, string method, byte[] upload, string contentType)
        {
            m_task = Task.Run(async () =>
            {
                try { await Run(url, method, upload, contentType); }
                catch (Exception e) { networkError = true; error = m_abort.IsCancellationRequested ? "Request aborted" : Describe(e); }
                finally { m_done = true; }
            });
        }

        /// <summary>Stops the transfer (UnityWebRequest.Abort): it ends as a network error and saves nothing.</summary>
        public void Abort() => m_abort.Cancel();

        static string Describe(Exception e)
        {
            if (e is TaskCanceledException) return "Request timeout";
            if (e is HttpRequestException) return "Cannot connect to destination host";
            return e.Message;
        }

        async Task Run(string url, string method, byte[] upload, string contentType)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri)) { networkError = true; error = "Malformed URL"; return; }
            if (uri.IsFile)
            {
                string path = uri.LocalPath;
                if (!File.Exists(path)) { networkError = true; error = "Cannot open file: " + path; return; }
                body = await File.ReadAllBytesAsync(path);
                Interlocked.Exchange(ref m_received, body.Length); m_total = body.Length;
                Save();
                return;
            }
            using var request = new HttpRequestMessage(new HttpMethod(method), uri);
            if (upload != null)
            {
                request.Content = new ByteArrayContent(upload);
                request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            }
            using HttpResponseMessage response = await WebTransfers.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, m_abort.Token);
            long responseCode = (long)response.StatusCode;
            m_total = response.Content.Headers.ContentLength ?? -1;
            var ms = new MemoryStream();
            using (Stream s = await response.Content.ReadAsStreamAsync())
            {
                var buf = new byte[16384];
                int n;
                while ((n = await s.ReadAsync(buf, 0, buf.Length, m_abort.Token)) > 0) { ms.Write(buf, 0, n); Interlocked.Add(ref m_received, n); }
            }
            body = ms.ToArray();
            if (responseCode >= 400) { httpError = true; error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase; }
            else Save();
        }

        void Save()
        {
            if (savePath == null || m_abort.IsCancellationRequested) return;
            string dir = Path.GetDirectoryName(savePath);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllBytes(savePath, body);
        }
    }
}
