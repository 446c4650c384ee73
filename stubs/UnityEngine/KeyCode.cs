// Stand-in for Unity's UnityEngine.KeyCode (the engine is not here): the keys the game asks about.
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
