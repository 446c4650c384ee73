// Stand-in for Unity's UnityEngine.NetworkReachability (the engine is not here).
namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }
}
