// Stand-in for Unity's UnityEngine.WWW (Unity is not here): a real HTTP POST with HttpClient in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// A web request that runs while the frames go on; isDone turns true when the answer (or an
    /// error) has arrived. When the variable CRICKET_API_HOST is set (e.g. http://127.0.0.1:5080),
    /// URLs on api.studio.example go to that base instead, path kept.
    /// </summary>
    public class WWW : CustomYieldInstruction
    {
        private static readonly HttpClient client = new HttpClient();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool done;

        public string error { get; private set; }
        public string text { get; private set; }
        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }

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
            Task.Run(() => Send(request));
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
            done = true;
        }

        public void Dispose()
        {
            cancel.Cancel();
        }
    }
}
