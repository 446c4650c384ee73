// Stand-in for Unity's UnityEngine.AsyncOperation (the engine is not here): a coroutine yielding one waits until isDone.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
