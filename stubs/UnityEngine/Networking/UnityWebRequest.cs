// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest (the engine is not here): game-server URLs are
// answered in process through WebRequestRouter; any other URL ends with a network error, as on a device
// without network. A request completes during Send.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Answers each request in full inside Send, so isDone and the returned operation are already
    /// true when it returns, whereas Unity finishes a request asynchronously over later frames;
    /// Dispose does nothing here, unlike Unity's, which releases the request's native resources.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        readonly string method;
        readonly string url;
        readonly WWWForm form;

        UnityWebRequest(string method, string url, WWWForm form, DownloadHandler downloadHandler)
        {
            this.method = method;
            this.url = url;
            this.form = form;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest("GET", uri, null, new DownloadHandler());
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest("POST", uri, formData, new DownloadHandler());
        }

        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest("GET", uri, null, new DownloadHandlerTexture());
        }

        public DownloadHandler downloadHandler { get; }

        public bool isDone { get; private set; }

        public bool isError { get; private set; }

        public string error { get; private set; }

        public AsyncOperation Send()
        {
            var server = WebRequestRouter.GameServer;
            if (server != null && WebRequestRouter.IsGameServer(url))
            {
                var response = server(method, url, form != null ? new Dictionary<string, string>(form.fields) : new Dictionary<string, string>());
                downloadHandler.text = response.text ?? string.Empty;
                if (response.code >= 400)
                {
                    isError = true;
                    error = "HTTP/1.1 " + response.code;
                }
            }
            else
            {
                isError = true;
                error = "Cannot resolve destination host";
            }
            isDone = true;
            return new AsyncOperation { isDone = true };
        }

        public void Dispose()
        {
        }
    }
}
