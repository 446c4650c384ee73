// Stand-in for Unity's UnityEngine.YieldInstruction (the engine is not here): base of what a coroutine can wait on.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
