// Stand-in for the Unity engine's WWW: the request is handed on to HttpClient.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();
        private readonly Task _task;
        private byte[] _bytes = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            _task = Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string url { get; }

        public bool isDone => _task.IsCompleted;

        public string error { get; private set; }

        public byte[] bytes => _bytes;

        public string text => System.Text.Encoding.UTF8.GetString(_bytes);

        public override bool keepWaiting => !isDone;

        public void Dispose()
        {
        }
    }
}
