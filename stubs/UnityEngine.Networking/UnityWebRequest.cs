// Stand-in for Unity's UnityWebRequest: real HTTP through one shared HttpClient. The transfer runs
// on the thread pool and only leaves its outcome in a field; the main thread takes it over when it
// next looks at isDone. Whoever waits for a request (a coroutine, an Addressables operation) keeps
// the player busy meanwhile.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        /// <summary>
        /// No proxy: the only reachable hosts are those STANDIN_HOSTS maps to this machine.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        private readonly string method;
        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource cancellation;
        private bool done;

        // Written by the worker (outcome once, at the end; the byte counts as data arrives) and
        // read by the main thread.
        private volatile Outcome outcome;
        private long receivedBytes;
        private long expectedBytes;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>
        /// Seconds; 0 means no timeout.
        /// </summary>
        public int timeout { get; set; }

        /// <summary>
        /// Set when the request is done, as are responseCode and error.
        /// </summary>
        public Result result { get; private set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isDone
        {
            get
            {
                Poll();
                return done;
            }
        }

        public float downloadProgress
        {
            get
            {
                long expected = Interlocked.Read(ref expectedBytes);
                return expected > 0 ? (float)Interlocked.Read(ref receivedBytes) / expected : 0f;
            }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, "HEAD") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method), StandInHosts.Map(url));
            if (uploadHandler != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                // Content-Type and the other Content-* headers belong to the body.
                if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            cancellation = new CancellationTokenSource();
            if (timeout > 0)
            {
                cancellation.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            CancellationToken token = cancellation.Token;
            Task.Run(() => TransferAsync(message, token));
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// As in Unity, an aborted request is done at once and counts as a connection error.
        /// </summary>
        public void Abort()
        {
            if (isDone)
            {
                return;
            }
            cancellation.Cancel();
            Take(new Outcome(Result.ConnectionError, 0, "Request aborted", null));
        }

        public void Dispose()
        {
            Abort();
        }

        /// <summary>
        /// Runs on the thread pool. Touches nothing of the engine; it only stores the outcome.
        /// </summary>
        private async Task TransferAsync(HttpRequestMessage message, CancellationToken token)
        {
            try
            {
                using (message)
                using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    Interlocked.Exchange(ref expectedBytes, response.Content.Headers.ContentLength ?? 0);
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                    using (MemoryStream buffer = new MemoryStream())
                    {
                        byte[] chunk = new byte[81920];
                        int read;
                        while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, token).ConfigureAwait(false)) > 0)
                        {
                            buffer.Write(chunk, 0, read);
                            Interlocked.Add(ref receivedBytes, read);
                        }
                        long code = (long)response.StatusCode;
                        outcome = response.IsSuccessStatusCode
                            ? new Outcome(Result.Success, code, null, buffer.ToArray())
                            : new Outcome(Result.ProtocolError, code, "HTTP/1.1 " + code + " " + response.ReasonPhrase, buffer.ToArray());
                    }
                }
            }
            catch (OperationCanceledException)
            {
                outcome = new Outcome(Result.ConnectionError, 0, "Request timeout", null);
            }
            catch (Exception)
            {
                outcome = new Outcome(Result.ConnectionError, 0, "Cannot connect to destination host", null);
            }
        }

        /// <summary>
        /// Main thread: takes over the worker's outcome once it is there.
        /// </summary>
        private void Poll()
        {
            if (!done && outcome != null)
            {
                Take(outcome);
            }
        }

        private void Take(Outcome final)
        {
            done = true;
            result = final.Result;
            responseCode = final.Code;
            error = final.Error;
            if (downloadHandler != null)
            {
                downloadHandler.data = final.Body;
            }
            cancellation.Dispose();
        }

        private sealed record Outcome(Result Result, long Code, string Error, byte[] Body);
    }
}
