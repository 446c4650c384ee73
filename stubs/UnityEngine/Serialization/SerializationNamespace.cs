// Stand-in for Unity's UnityEngine.Serialization namespace (the engine is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace UnityEngine.Serialization
{
    internal static class SerializationNamespace
    {
    }
}
