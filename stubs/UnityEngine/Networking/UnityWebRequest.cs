// Stand-in for Unity's UnityWebRequest: real HTTP through System.Net.Http on a Task (file:// read from disk), polled by coroutines.
// Game frames run faster than real time, so each frame waits for the requests in flight: a reply arrives within the frame it was sent.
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
            ProtocolError
        }

        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = TimeSpan.FromSeconds(10) }) { Timeout = Timeout.InfiniteTimeSpan };

        private static readonly List<Task> inFlight = new List<Task>();

        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private string method = "GET";
        private byte[] body;
        private volatile bool done;
        private long received;
        private long total;
        private UnityWebRequestAsyncOperation operation;

        static UnityWebRequest()
        {
            UnityEngine.StandIn.Engine.FrameUpdate += WaitForReplies;
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public bool isDone => done;
        public string error { get; private set; }
        public Result result { get; private set; }
        public float downloadProgress => done ? 1f : total > 0 ? (float)Interlocked.Read(ref received) / total : 0f;

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var request = new UnityWebRequest(uri) { method = "POST", downloadHandler = new DownloadHandlerBuffer() };
            request.body = formData.data;
            // Content-Type is fixed to form-urlencoded in this stub, while Unity takes it from the
            // form's own headers, which become multipart/form-data once binary data has been added
            // to the form.
            request.headers["Content-Type"] = "application/x-www-form-urlencoded";
            return request;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second send returns the first operation in this stub, while Unity throws an
            // InvalidOperationException when a request that has already been sent is sent again.
            if (operation != null)
            {
                return operation;
            }
            operation = new UnityWebRequestAsyncOperation();
            if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                ReadFile();
            }
            else
            {
                inFlight.Add(Task.Run(Send));
            }
            return operation;
        }

        public void Dispose()
        {
            cancel.Cancel();
            downloadHandler?.Dispose();
        }

        private static void WaitForReplies()
        {
            if (inFlight.Count > 0)
            {
                Task.WaitAll(inFlight.ToArray(), TimeSpan.FromSeconds(60));
                inFlight.RemoveAll(task => task.IsCompleted);
            }
        }

        private void ReadFile()
        {
            string path = new Uri(url).LocalPath;
            if (File.Exists(path))
            {
                Finish(File.ReadAllBytes(path), null, Result.Success);
            }
            else
            {
                Finish(null, "Cannot connect to destination host", Result.ConnectionError);
            }
        }

        private async Task Send()
        {
            using (var timer = new CancellationTokenSource())
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token, timer.Token))
            {
                if (timeout > 0)
                {
                    timer.CancelAfter(TimeSpan.FromSeconds(timeout));
                }
                try
                {
                    var message = new HttpRequestMessage(new HttpMethod(method), url);
                    if (body != null)
                    {
                        message.Content = new ByteArrayContent(body);
                    }
                    foreach (var header in headers)
                    {
                        if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            message.Content ??= new ByteArrayContent(new byte[0]);
                            message.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(header.Value);
                        }
                        else
                        {
                            message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, linked.Token))
                    {
                        total = response.Content.Headers.ContentLength ?? 0;
                        var memory = new MemoryStream();
                        using (var stream = await response.Content.ReadAsStreamAsync(linked.Token))
                        {
                            var buffer = new byte[81920];
                            int read;
                            while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, linked.Token)) > 0)
                            {
                                memory.Write(buffer, 0, read);
                                Interlocked.Add(ref received, read);
                            }
                        }
                        int code = (int)response.StatusCode;
                        bool ok = code < 400;
                        Finish(memory.ToArray(), ok ? null : $"HTTP/1.1 {code} {response.ReasonPhrase}", ok ? Result.Success : Result.ProtocolError);
                    }
                }
                catch (OperationCanceledException)
                {
                    Finish(null, cancel.IsCancellationRequested ? "Request aborted" : "Request timeout", Result.ConnectionError);
                }
                catch (HttpRequestException e) when (e.InnerException is SocketException socket && socket.SocketErrorCode == SocketError.HostNotFound)
                {
                    Finish(null, "Cannot resolve destination host", Result.ConnectionError);
                }
                catch (Exception)
                {
                    Finish(null, "Cannot connect to destination host", Result.ConnectionError);
                }
            }
        }

        private void Finish(byte[] data, string message, Result outcome)
        {
            if (data != null)
            {
                downloadHandler?.Receive(data);
            }
            error = message;
            result = outcome;
            done = true;
            operation.doneValue = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }
}
