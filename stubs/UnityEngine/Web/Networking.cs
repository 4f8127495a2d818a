// Stand-in for the Unity engine: the transfer behind WWW, run on a background task (HTTP, or file:// read).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class WebTransfer
    {
        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AutomaticDecompression = DecompressionMethods.All }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        volatile bool m_Done;
        volatile float m_Progress, m_UploadProgress;
        int m_Received;
        internal string error;
        internal byte[] data = Array.Empty<byte>();
        internal readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        internal bool done { get { return m_Done; } }
        internal float progress { get { return m_Progress; } }
        internal float uploadProgress { get { return m_UploadProgress; } }
        internal int received { get { return Volatile.Read(ref m_Received); } }

        internal static WebTransfer Start(string url, byte[] postData, Dictionary<string, string> requestHeaders)
        {
            var t = new WebTransfer();
            var h = requestHeaders == null ? null : new Dictionary<string, string>(requestHeaders);
            var body = postData == null ? null : (byte[])postData.Clone();
            Task.Run(() => t.Run(url, body, h));
            return t;
        }

        internal void Abort() { if (!m_Done) m_Cancel.Cancel(); }

        async Task Run(string url, byte[] postData, Dictionary<string, string> requestHeaders)
        {
            var token = m_Cancel.Token;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile)
                {
                    m_UploadProgress = 1;
                    data = await File.ReadAllBytesAsync(uri.LocalPath, token).ConfigureAwait(false);
                    Volatile.Write(ref m_Received, data.Length);
                    return;
                }
                using (var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri))
                {
                    if (postData != null)
                    {
                        req.Content = new ByteArrayContent(postData);
                        req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (requestHeaders != null)
                        foreach (var kv in requestHeaders)
                        {
                            if (req.Headers.TryAddWithoutValidation(kv.Key, kv.Value) || req.Content == null) continue;
                            req.Content.Headers.Remove(kv.Key);
                            req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                        }
                    using (var resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                    {
                        m_UploadProgress = 1;
                        int code = (int)resp.StatusCode;
                        string reason = resp.ReasonPhrase ?? resp.StatusCode.ToString();
                        headers["STATUS"] = "HTTP/" + resp.Version + " " + code + " " + reason;
                        foreach (var h in resp.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        foreach (var h in resp.Content.Headers) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                        long total = resp.Content.Headers.ContentLength ?? -1;
                        var ms = new MemoryStream();
                        using (var s = await resp.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                        {
                            var buf = new byte[16384];
                            int n;
                            while ((n = await s.ReadAsync(buf, 0, buf.Length, token).ConfigureAwait(false)) > 0)
                            {
                                ms.Write(buf, 0, n);
                                Volatile.Write(ref m_Received, (int)ms.Length);
                                if (total > 0) m_Progress = Math.Min(0.99f, (float)ms.Length / total);
                            }
                        }
                        data = ms.ToArray();
                        if (code >= 400) error = code + " " + reason;
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { error = "Request aborted"; }
            catch (Exception e) { error = e.Message; }
            finally
            {
                m_UploadProgress = 1;
                m_Progress = 1;
                m_Done = true;
            }
        }
    }
}
