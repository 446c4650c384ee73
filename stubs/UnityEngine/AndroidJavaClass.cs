// Stand-in for Unity's UnityEngine.AndroidJavaClass (the engine is not here): a Java class whose static members are asked.
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
