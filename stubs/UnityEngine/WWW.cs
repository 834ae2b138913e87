// Stand-in for WWW: a real HTTP GET with HttpClient; yield it and the coroutine waits until it is done.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts the GET as soon as it is constructed, and progress jumps straight from 0 to 1,
    /// whereas Unity's WWW reports progress rising while data arrives.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Task task;
        volatile bool done;
        string err;
        byte[] data = new byte[0];

        public string url { get; }

        public WWW(string url)
        {
            this.url = url;
            task = Fetch(url);
        }

        async Task Fetch(string target)
        {
            try
            {
                using (var resp = await client.GetAsync(target).ConfigureAwait(false))
                {
                    data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!resp.IsSuccessStatusCode) err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                err = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
            finally { done = true; }
        }

        public string error { get { return done ? err : null; } }
        public string text { get { return done ? System.Text.Encoding.UTF8.GetString(data) : ""; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public float progress { get { return done ? 1f : 0f; } }
        public override bool keepWaiting { get { return !done; } }
        public void Dispose() { }
    }
}
