// Stand-in for Unity's UnityEngine.WaitForSeconds (the engine is not here): a coroutine waits this long on the virtual clock.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }
}
