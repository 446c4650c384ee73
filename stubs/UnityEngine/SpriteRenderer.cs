// Stand-in for Unity's UnityEngine.SpriteRenderer (the engine is not here): holds the sprite it would draw.
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }
}
