// Stand-in for Unity's UnityEngine.WWW (Unity is not here): a real HTTP POST with HttpClient in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A web request sent in the background. The host's frames run faster than real time, so the
    /// answer (or an error) is taken as arriving on the next frame: from then on isDone waits for it.
    /// When the variable CRICKET_API_HOST is set (e.g. http://127.0.0.1:5080), URLs on
    /// api.studio.example go to that base instead, path kept.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private readonly Task sending;
        private readonly int frame = Time.frameCount;

        public string error { get; private set; }
        public string text { get; private set; }
        public bool isDone
        {
            get
            {
                if (Time.frameCount == frame)
                {
                    return false;
                }
                sending.Wait();
                return true;
            }
        }
        public override bool keepWaiting { get { return !isDone; } }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, Redirect(url));
            request.Content = new ByteArrayContent(postData);
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                else if (!header.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase))
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            sending = Task.Run(() => Send(request));
        }

        private static string Redirect(string url)
        {
            string host = Environment.GetEnvironmentVariable("CRICKET_API_HOST");
            Uri uri = new Uri(url);
            if (string.IsNullOrEmpty(host) || uri.Host != "api.studio.example")
            {
                return url;
            }
            return new Uri(new Uri(host), uri.PathAndQuery).ToString();
        }

        private async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(request, cancel.Token))
                {
                    text = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
