// Stand-in for Unity's UnityEngine.LogType (the engine is not here): the kind of a logged message.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
