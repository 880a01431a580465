// Stand-in for the Unity engine's UnityWebRequest (UnityEngine.Networking): real HTTP through System.Net.Http.
// SendWebRequest runs the request in the background; a coroutine that yields it resumes once it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UploadHandler
    {
        internal byte[] data;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        internal byte[] data;
        public string text => data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        /// <summary>
        /// Every request shares this client and fails after ten seconds, unlike Unity's
        /// UnityWebRequest, whose timeout is 0 (none) unless set.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        Dictionary<string, string> headers = new Dictionary<string, string>();
        public string url;
        public string method = "GET";
        public UploadHandler uploadHandler;
        public DownloadHandler downloadHandler;
        public long responseCode;
        public string error;
        public bool isNetworkError, isHttpError;

        public UnityWebRequest(string url) { this.url = url; }

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        /// <summary>
        /// A request can be sent again here, unlike Unity, which throws when the same
        /// UnityWebRequest is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest() => new UnityWebRequestAsyncOperation { task = Task.Run(Send) };

        async Task Send()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null) request.Content = new ByteArrayContent(uploadHandler.data);
                foreach (var h in headers)
                    if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                var response = await client.SendAsync(request);
                responseCode = (long)response.StatusCode;
                var body = await response.Content.ReadAsByteArrayAsync();
                if (downloadHandler != null) downloadHandler.data = body;
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + responseCode;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }
    }
}
