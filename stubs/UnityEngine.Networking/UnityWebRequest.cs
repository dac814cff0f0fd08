// Stand-in for Unity's UnityWebRequest: real HTTP through one shared HttpClient. The transfer runs
// on the thread pool and only leaves its outcome in fields; the main thread takes it over when it
// next looks at the request (isDone, result, ...) or when the player polls its busy checks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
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
            ProtocolError,
            DataProcessingError
        }

        /// <summary>
        /// No proxy: the only reachable hosts are those STANDIN_HOSTS maps to this machine.
        /// </summary>
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
        {
            Timeout = System.Threading.Timeout.InfiniteTimeSpan
        };

        private static readonly List<UnityWebRequest> inFlight = new List<UnityWebRequest>();
        private static readonly Func<bool> busyCheck = PollInFlight;

        private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        private CancellationTokenSource cancellation;
        private bool sent;
        private bool done;
        private volatile bool aborted;
        private Result currentResult = Result.InProgress;
        private long currentResponseCode;
        private string currentError;

        // Written by the worker; read by the main thread only after finished is set.
        private volatile bool finished;
        private Result workerResult;
        private long workerResponseCode;
        private string workerError;
        private byte[] workerBody;
        private long receivedBytes;
        private long expectedBytes = -1;

        public string url { get; set; }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>
        /// Seconds; 0 means no timeout.
        /// </summary>
        public int timeout { get; set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Head(string uri)
        {
            return new UnityWebRequest(uri, "HEAD") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public bool isDone
        {
            get
            {
                Poll();
                return done;
            }
        }

        public Result result
        {
            get
            {
                Poll();
                return currentResult;
            }
        }

        public long responseCode
        {
            get
            {
                Poll();
                return currentResponseCode;
            }
        }

        public string error
        {
            get
            {
                Poll();
                return currentError;
            }
        }

        public float downloadProgress
        {
            get
            {
                Poll();
                if (done)
                {
                    return 1f;
                }
                long expected = Interlocked.Read(ref expectedBytes);
                if (!sent || expected <= 0)
                {
                    return 0f;
                }
                return Mathf.Clamp01((float)Interlocked.Read(ref receivedBytes) / expected);
            }
        }

        public void SetRequestHeader(string name, string value)
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            }
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            }
            sent = true;
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation(this);
            HttpRequestMessage message;
            try
            {
                message = BuildMessage();
            }
            catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
            {
                Finish(Result.ConnectionError, 0, "Malformed URL", null);
                return operation;
            }
            cancellation = new CancellationTokenSource();
            if (timeout > 0)
            {
                cancellation.CancelAfter(TimeSpan.FromSeconds(timeout));
            }
            lock (inFlight)
            {
                inFlight.Add(this);
            }
            if (!Player.BusyChecks.Contains(busyCheck))
            {
                Player.BusyChecks.Add(busyCheck);
            }
            CancellationToken token = cancellation.Token;
            Task.Run(() => TransferAsync(message, token));
            return operation;
        }

        /// <summary>
        /// As in Unity, an aborted request is done at once and counts as a connection error.
        /// </summary>
        public void Abort()
        {
            Poll();
            if (!sent || done)
            {
                return;
            }
            aborted = true;
            cancellation?.Cancel();
            currentResult = Result.ConnectionError;
            currentResponseCode = 0;
            currentError = "Request aborted";
            done = true;
            lock (inFlight)
            {
                inFlight.Remove(this);
            }
        }

        public void Dispose()
        {
            Abort();
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }

        private HttpRequestMessage BuildMessage()
        {
            HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(method ?? "GET"), new Uri(StandInHosts.Map(url), UriKind.Absolute));
            if (uploadHandler != null && uploadHandler.data != null)
            {
                message.Content = new ByteArrayContent(uploadHandler.data);
                string type = uploadHandler.contentType ?? "application/octet-stream";
                message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
            }
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    if (message.Content != null)
                    {
                        message.Content.Headers.Remove(header.Key);
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            return message;
        }

        /// <summary>
        /// Runs on the thread pool. Touches nothing of the engine; it only stores the outcome.
        /// </summary>
        private async Task TransferAsync(HttpRequestMessage message, CancellationToken token)
        {
            Result outcome;
            long code = 0;
            string errorText = null;
            byte[] body = null;
            try
            {
                using (HttpResponseMessage response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    Interlocked.Exchange(ref expectedBytes, response.Content.Headers.ContentLength ?? -1);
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
                        body = buffer.ToArray();
                    }
                    code = (long)response.StatusCode;
                    if (response.IsSuccessStatusCode)
                    {
                        outcome = Result.Success;
                    }
                    else
                    {
                        outcome = Result.ProtocolError;
                        errorText = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                outcome = Result.ConnectionError;
                errorText = aborted ? "Request aborted" : "Request timeout";
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException socket && socket.SocketErrorCode == SocketError.HostNotFound)
            {
                outcome = Result.ConnectionError;
                errorText = "Cannot resolve destination host";
            }
            catch (Exception)
            {
                outcome = Result.ConnectionError;
                errorText = "Cannot connect to destination host";
            }
            finally
            {
                message.Dispose();
            }
            if (outcome == Result.ConnectionError)
            {
                code = 0;
                body = null;
            }
            Finish(outcome, code, errorText, body);
        }

        private void Finish(Result outcome, long code, string errorText, byte[] body)
        {
            workerResult = outcome;
            workerResponseCode = code;
            workerError = errorText;
            workerBody = body;
            finished = true;
        }

        /// <summary>
        /// Main thread: takes over the worker's outcome once it is there.
        /// </summary>
        private void Poll()
        {
            if (done || !finished)
            {
                return;
            }
            done = true;
            currentResult = workerResult;
            currentResponseCode = workerResponseCode;
            currentError = workerError;
            if (workerBody != null)
            {
                downloadHandler?.ReceiveData(workerBody);
            }
            workerBody = null;
            cancellation?.Dispose();
            cancellation = null;
            lock (inFlight)
            {
                inFlight.Remove(this);
            }
        }

        private static bool PollInFlight()
        {
            UnityWebRequest[] requests;
            lock (inFlight)
            {
                requests = inFlight.ToArray();
            }
            foreach (UnityWebRequest request in requests)
            {
                request.Poll();
            }
            lock (inFlight)
            {
                return inFlight.Count > 0;
            }
        }
    }
}
