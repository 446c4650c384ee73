// Stand-in for Unity's UnityEngine.Renderer (the engine is not here): the base of the renderer components; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
    }
}
