// Stand-in for Unity's engine (not rebuilt here): UnityWebRequest over HttpClient (and file://), with its upload and
// download handlers. The request is completed inside SendWebRequest, so the frame after the yield sees it done.
// HttpClient takes its proxy from the environment (http_proxy, no_proxy) at its first request, as the player does at its start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] mData;

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            mData = data;
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] mData;

        public string text
        {
            get { return mData == null ? null : Encoding.UTF8.GetString(mData); }
        }

        internal virtual void Receive(byte[] pData)
        {
            mData = pData;
        }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Writes the received body to its file (folders created), whatever the status, as Unity does.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string mPath;

        public DownloadHandlerFile(string path)
        {
            mPath = Path.GetFullPath(path);
        }

        internal override void Receive(byte[] pData)
        {
            base.Receive(pData);
            Directory.CreateDirectory(Path.GetDirectoryName(mPath));
            File.WriteAllBytes(mPath, pData);
        }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError
        }

        // HttpClient honours http_proxy, as Unity's player does; each request has its own time limit.
        private static readonly HttpClient mClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        private const int cDefaultTimeout = 30;

        public const string kHttpVerbGET = "GET";

        private readonly string mUrl;
        private readonly string mMethod;
        private readonly List<(string, string)> mHeaders = new List<(string, string)>();

        public UnityWebRequest(string url, string method)
        {
            mUrl = url;
            mMethod = method;
        }

        public UnityWebRequest(string url) : this(url, "GET")
        {
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>Seconds before the request is abandoned; 0: none here but a 30 s guard.</summary>
        public int timeout { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public void SetRequestHeader(string name, string value)
        {
            mHeaders.Add((name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // Nothing here stops a second call from sending the request again. Unity throws
            // InvalidOperationException when a request that was already sent is sent once more.
            try
            {
                Uri lUri = new Uri(mUrl);
                if (lUri.IsFile)
                {
                    SendFile(lUri.LocalPath);
                }
                else
                {
                    SendHttp();
                }
            }
            catch (Exception lException) when (lException is HttpRequestException || lException is UriFormatException || lException is IOException || lException is System.Threading.Tasks.TaskCanceledException)
            {
                result = Result.ConnectionError;
                error = lException.Message;
            }
            return new UnityWebRequestAsyncOperation();
        }

        private void SendFile(string pPath)
        {
            if (!File.Exists(pPath))
            {
                result = Result.ConnectionError;
                error = "Cannot connect to destination host";
                return;
            }
            if (downloadHandler != null)
            {
                downloadHandler.Receive(File.ReadAllBytes(pPath));
            }
            result = Result.Success;
        }

        private void SendHttp()
        {
            using (HttpRequestMessage lRequest = new HttpRequestMessage(new HttpMethod(mMethod), mUrl))
            {
                string lContentType = null;
                foreach ((string lName, string lValue) in mHeaders)
                {
                    if (string.Equals(lName, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        lContentType = lValue;
                    }
                    else
                    {
                        lRequest.Headers.TryAddWithoutValidation(lName, lValue);
                    }
                }
                if (uploadHandler != null && uploadHandler.mData != null)
                {
                    lRequest.Content = new ByteArrayContent(uploadHandler.mData);
                    lRequest.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(lContentType ?? "application/octet-stream");
                }
                int lSeconds = timeout > 0 ? Math.Min(timeout, int.MaxValue / 1000) : cDefaultTimeout;
                using (CancellationTokenSource lLimit = new CancellationTokenSource(TimeSpan.FromSeconds(lSeconds)))
                using (HttpResponseMessage lResponse = mClient.Send(lRequest, lLimit.Token))
                {
                    int lCode = (int)lResponse.StatusCode;
                    byte[] lBody = lResponse.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (downloadHandler != null)
                    {
                        downloadHandler.Receive(lBody);
                    }
                    if (lCode >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + lCode + " " + lResponse.ReasonPhrase;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
        }

        public void Dispose()
        {
            uploadHandler?.Dispose();
            downloadHandler?.Dispose();
        }
    }
}
