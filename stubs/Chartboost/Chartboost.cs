// Stand-in for the Chartboost SDK's ChartboostSDK.Chartboost (the ad service is not here): a rewarded video is
// always available and, once shown, is watched to the end and closed.
using System;

namespace ChartboostSDK
{
    public static class Chartboost
    {
        public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;

        public static void cacheRewardedVideo(CBLocation location)
        {
        }

        public static bool hasRewardedVideo(CBLocation location)
        {
            return true;
        }

        public static void showRewardedVideo(CBLocation location)
        {
            if (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location))
            {
                return;
            }
            if (didCompleteRewardedVideo != null)
            {
                didCompleteRewardedVideo(location, 0);
            }
            if (didCloseRewardedVideo != null)
            {
                didCloseRewardedVideo(location);
            }
        }
    }
}
