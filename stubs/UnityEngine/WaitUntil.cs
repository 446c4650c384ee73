// Stand-in for Unity's UnityEngine.WaitUntil (the engine is not here): a coroutine waits, checking once a frame, until the condition holds.
using System;

namespace UnityEngine
{
    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }
}
