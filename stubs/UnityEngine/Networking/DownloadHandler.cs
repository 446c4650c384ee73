// Stand-in for Unity's UnityEngine.Networking.DownloadHandler (the engine is not here): holds the response body.
namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal DownloadHandler()
        {
        }

        public string text { get; internal set; } = string.Empty;
    }
}
