// Stand-in for the Unity engine's WWW and WWWForm: requests are handed on to HttpClient (file://
// addresses read the file); images and asset bundles come back as blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private static int _inFlight;
        private readonly Task _task;
        private byte[] _bytes = new byte[0];

        /// <summary>Requests still running; the player keeps to real time while there are any.</summary>
        public static int InFlight => _inFlight;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url.StartsWith("file://"))
            {
                _task = Task.Run(() => ReadFile(url.Substring("file://".Length)));
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null) request.Content = new ByteArrayContent(postData);
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                else request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            Interlocked.Increment(ref _inFlight);
            _task = Send(request);
        }

        private void ReadFile(string path)
        {
            if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var headers = response.Headers.Concat(response.Content.Headers)
                                          .ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(", ", h.Value));
                    headers["STATUS"] = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                    responseHeaders = headers;
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        /// <summary>
        /// version, crc and hash are ignored and nothing is cached, so each of these overloads
        /// downloads afresh, unlike the engine's, which reuses a cached copy of the same version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);

        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) => new WWW(url);

        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) => new WWW(url);

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public string url { get; }

        public bool isDone => _task.IsCompleted;

        /// <summary>
        /// Only 0 or 1 is reported here, while a request runs and once it is done, unlike the
        /// engine's WWW, which reports the fraction downloaded so far.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public string error { get; private set; }

        public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>();

        public byte[] bytes => _bytes;

        public string text => Encoding.UTF8.GetString(_bytes);

        public Texture2D texture => new Texture2D { name = Path.GetFileNameWithoutExtension(url) };

        public AssetBundle assetBundle => new AssetBundle { name = Path.GetFileNameWithoutExtension(url) };

        public override bool keepWaiting => !isDone;

        /// <summary>
        /// Dispose does nothing here, so a request still running goes on to its end, unlike the
        /// engine's WWW, which aborts it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>Form fields, sent url-encoded.</summary>
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public byte[] data
            => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));

        public Dictionary<string, string> headers
            => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }

    public struct Hash128
    {
    }

    public class AssetBundle : Object
    {
    }
}
