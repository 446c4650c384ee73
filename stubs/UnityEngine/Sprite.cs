// Stand-in for Unity's UnityEngine.Sprite (the engine is not here): a blank image asset; new Sprite() is a placeholder.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite();
        }
    }
}
