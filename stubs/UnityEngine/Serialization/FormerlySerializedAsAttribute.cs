// Stand-in for Unity's UnityEngine.Serialization.FormerlySerializedAsAttribute (the engine is not here): the files import
// this namespace; the attribute only records a field's old name.
using System;

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
            this.oldName = oldName;
        }

        public string oldName { get; }
    }
}
