// Stand-in for Unity Ads' UnityEngine.Advertisements.ShowOptions (the ad service is not here).
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }
}
