// Stand-in for Unity's UnityEngine.SerializeField (the engine is not here): marks a non-public field as serialized.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
