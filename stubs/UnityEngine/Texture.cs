// Stand-in for Unity's UnityEngine.Texture (the engine is not here): an image asset reduced to its size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }

        public int height { get; set; }
    }
}
