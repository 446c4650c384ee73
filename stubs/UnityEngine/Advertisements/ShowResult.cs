// Stand-in for Unity Ads' UnityEngine.Advertisements.ShowResult (the ad service is not here).
namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }
}
