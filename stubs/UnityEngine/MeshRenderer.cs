// Stand-in for Unity's UnityEngine.MeshRenderer (the engine is not here): a renderer component that draws nothing.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
