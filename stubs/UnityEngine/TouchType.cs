// Stand-in for Unity's UnityEngine.TouchType (the engine is not here).
namespace UnityEngine
{
    public enum TouchType
    {
        Direct = 0,
        Indirect = 1
    }
}
