// Stand-in for Unity's UnityEngine.Texture2D (the engine is not here): a blank texture; new Texture2D() is a placeholder.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
