// Stand-in for the BestHTTP plug-in (not the SDK): an HTTPRequest does real HTTP with
// System.Net.Http.HttpClient. Send() starts it on a worker; the request is an IEnumerator that a
// coroutine steps until it has finished. Any HTTP status ends as Finished with a Response; a failure
// ends as Error, and running past Timeout as TimedOut, both with Exception set and no Response.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    /// <summary>
    /// Only GET and POST exist in this stub, while BestHTTP's HTTPMethods also has Head, Put,
    /// Delete, Patch and others.
    /// </summary>
    public enum HTTPMethods { Get, Post }

    /// <summary>
    /// There are fewer states than in BestHTTP, which also has Queued, Aborted and
    /// ConnectionTimedOut. Here Send goes straight to Processing, and Run ends in Finished, Error
    /// or TimedOut.
    /// </summary>
    public enum HTTPRequestStates { Initial, Processing, Finished, Error, TimedOut }

    public class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPRequest : IEnumerator
    {
        static readonly HttpClient client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly HTTPMethods method;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        volatile int state;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get) { }

        public HTTPRequest(Uri uri, HTTPMethods methodType)
        {
            Uri = uri;
            method = methodType;
            Timeout = TimeSpan.FromSeconds(60);
        }

        public Uri Uri { get; private set; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; }
        public HTTPRequestStates State { get { return (HTTPRequestStates)state; } }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        /// <summary>
        /// Unlike BestHTTP's Send, nothing is queued in a manager and no finished callback is
        /// taken. The caller steps the request as a coroutine and then reads State, Response and
        /// Exception.
        /// </summary>
        public HTTPRequest Send()
        {
            state = (int)HTTPRequestStates.Processing;
            Task.Run(Run);
            return this;
        }

        async Task Run()
        {
            HTTPRequestStates end;
            using (var cts = new CancellationTokenSource(Timeout > TimeSpan.Zero ? Timeout : System.Threading.Timeout.InfiniteTimeSpan))
            {
                try
                {
                    var message = new HttpRequestMessage(method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
                    if (RawData != null) message.Content = new ByteArrayContent(RawData);
                    foreach (var h in headers)
                        if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && message.Content != null)
                            message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using (HttpResponseMessage reply = await client.SendAsync(message, cts.Token))
                        Response = new HTTPResponse { StatusCode = (int)reply.StatusCode, Data = await reply.Content.ReadAsByteArrayAsync(cts.Token) };
                    end = HTTPRequestStates.Finished;
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                    Response = null;
                    Exception = new TimeoutException("Request timed out after " + Timeout);
                    end = HTTPRequestStates.TimedOut;
                }
                catch (Exception e)
                {
                    Response = null;
                    Exception = e;
                    end = HTTPRequestStates.Error;
                }
            }
            state = (int)end;
        }

        public object Current { get { return null; } }

        public bool MoveNext() { return State < HTTPRequestStates.Finished; }

        public void Reset() { throw new NotSupportedException(); }
    }
}
