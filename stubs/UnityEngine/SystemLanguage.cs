// Stand-in for Unity's UnityEngine.SystemLanguage (the engine is not here): the device language the stand-in reports.
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10
    }
}
