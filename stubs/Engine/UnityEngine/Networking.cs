// Stand-in for UnityEngine.Networking: UnityWebRequest hands on to HttpClient. Setting
// SAMPLER_SERVER (e.g. http://127.0.0.1:5080) sends every https://*.example/ URL of the app to
// that server with its path and query kept; unset, or with Engine.NetworkReachable false, a
// request fails as a device without network would. With simulated time (tests) a request
// completes within SendWebRequest; in real time it completes in the background.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Building a request takes its URL, method, handlers and headers. SendWebRequest runs Perform
    /// on the thread pool, which resolves the target and sends through one shared HttpClient. It
    /// records the status or a network failure, then sets isDone on both the request and its
    /// operation.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private static readonly HttpClient s_Client = new HttpClient {Timeout = Timeout.InfiniteTimeSpan};
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private volatile bool m_Done;

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => m_Done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) {downloadHandler = new DownloadHandlerBuffer()};
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers[name] = value;
        }

        /// <summary>Where a URL of the app goes: the SAMPLER_SERVER setting for the app's https://*.example hosts, else nowhere.</summary>
        public static string Resolve(string url)
        {
            string server = Environment.GetEnvironmentVariable("SAMPLER_SERVER");
            if (!Engine.NetworkReachable || string.IsNullOrEmpty(server)) return null;
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || !uri.Host.EndsWith(".example")) return null;
            return server.TrimEnd('/') + uri.PathAndQuery;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var operation = new UnityWebRequestAsyncOperation(this);
            Task task = Task.Run(() => Perform(operation));
            if (Engine.SimulatedTime) task.Wait();
            return operation;
        }

        private async Task Perform(UnityWebRequestAsyncOperation operation)
        {
            try
            {
                string target = Resolve(url);
                if (target == null)
                {
                    Fail("Cannot resolve destination host");
                    return;
                }

                var request = new HttpRequestMessage(new HttpMethod(method), target);
                byte[] body = uploadHandler?.data;
                if (body != null) request.Content = new ByteArrayContent(body);
                foreach (KeyValuePair<string, string> header in m_Headers)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                    {
                        request.Content = request.Content ?? new ByteArrayContent(new byte[0]);
                        request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                }

                // A timeout of zero or less gives 60 seconds here, while in Unity a timeout of
                // zero means the request never times out.
                using (var cancel = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : TimeSpan.FromSeconds(60)))
                {
                    HttpResponseMessage response = await s_Client.SendAsync(request, cancel.Token);
                    byte[] data = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                    responseCode = (long) response.StatusCode;
                    downloadHandler?.SetData(data);
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Fail("Request timeout");
            }
            catch (HttpRequestException e)
            {
                Fail("Cannot connect to destination host: " + e.Message);
            }
            finally
            {
                m_Done = true;
                operation.isDone = true;
            }
        }

        private void Fail(string message)
        {
            isNetworkError = true;
            error = message;
        }

        /// <summary>
        /// Does nothing here, while Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }
    }

    public class UploadHandler
    {
        internal byte[] data { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public class DownloadHandler
    {
        private byte[] m_Data;

        public byte[] data => m_Data;

        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);

        internal void SetData(byte[] data)
        {
            m_Data = data;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
