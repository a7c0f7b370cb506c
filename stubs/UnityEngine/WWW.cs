// Stand-in for UnityEngine.WWW and WWWForm: real HTTP through HttpClient. Response header names are
// upper-cased, as Unity's WWW gives them. While a request is in flight the player loop runs no faster
// than real time, so the game's own time-outs mean seconds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });
        static readonly List<WWW> pending = new List<WWW>();
        readonly Task task;
        byte[] body = new byte[0];

        public string url { get; private set; }
        public string error { get; private set; }
        public Dictionary<string, string> responseHeaders { get; private set; }
        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(body); } }
        public byte[] bytes { get { return body; } }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            responseHeaders = new Dictionary<string, string>();
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            foreach (var h in headers ?? new Dictionary<string, string>())
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            lock (pending) pending.Add(this);
            task = Send(request);
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e) { error = e.Message; }
            finally { lock (pending) pending.Remove(this); }
        }

        public void Dispose() { }

        /// <summary>Player loop: waits up to one frame of real time while requests are in flight.</summary>
        internal static void WaitForPending(float seconds)
        {
            Task[] tasks;
            lock (pending) tasks = pending.Select(w => w.task).ToArray();
            if (tasks.Length > 0) Task.WaitAll(tasks, TimeSpan.FromSeconds(seconds));
        }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        readonly List<string> fields = new List<string>();
        public void AddField(string name, string value) { fields.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value)); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
        public byte[] data { get { return System.Text.Encoding.UTF8.GetBytes(string.Join("&", fields)); } }
    }
}
