// Stand-in for Unity's UnityEngine.Material (the engine is not here): nothing is drawn; new Material() is a placeholder.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
