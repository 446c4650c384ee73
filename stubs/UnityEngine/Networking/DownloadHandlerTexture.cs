// Stand-in for Unity's UnityEngine.Networking.DownloadHandlerTexture (the engine is not here): images are not
// decoded here, so a texture request yields no texture, as Unity does when nothing was downloaded.
namespace UnityEngine.Networking
{
    public class DownloadHandlerTexture : DownloadHandler
    {
        internal DownloadHandlerTexture()
        {
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            return null;
        }
    }
}
