/*
 * Decides whether a rewarded video may be offered and plays it, keeping its counters in
 * GameManager.instance.gameState. HasVideoToPlay first rolls the hourly and daily ad counters
 * over. It then filters the configured ad conditions through GetAdsCondition and asks HasAd
 * whether the platform due next has a video ready. PlayVideo stores the caller's action in
 * VideoCallback, shows a video from the platform that gameState.adVideoNumber picks in
 * showingOrder, and advances that index after each show it starts. A finished Unity Ads video runs
 * the stored action once, and AfterReward raises the counters that the hourly and daily limits
 * read.
 */
using CrossLinkUtils.MeldeTro.DependencyStuff;
using DoubleStuffPack;
using Facebook.Unity;
using System.Linq;
using CrossLinkUtils;
using SmartLocalization;
using UnityEngine;
using ChartboostSDK;

using StoreID = StoreConfigurationHelper.StoreID;
using UnityEngine.Advertisements;
using System;

public static class AdsHelpers
{
    private enum AdPlatform
    {
        Chartboost,
        UnityAds
    }

    /// <summary>
    /// Cached minimum user level for doubling the daily bonus; zero means the value has not been
    /// read yet.
    /// </summary>
    private static int _dailyDoublingMinLevel = 0;
    private static int DailyDoublingMinLevel
    {
        get
        {
            // A failed parse or a parsed zero leaves the cache at zero, so the custom variable is
            // read again on the next call. A failed parse yields int.MaxValue, which only a user
            // level of int.MaxValue itself reaches in MayBeDoubled.
            if (_dailyDoublingMinLevel == 0)
            {
                return !int.TryParse(GameConfiguration.GetCustomVariable("double_daily_bonus_min_level"), out _dailyDoublingMinLevel) ? int.MaxValue : _dailyDoublingMinLevel;
            }
            else
            {
                return _dailyDoublingMinLevel;
            }
        }
    }

    private static int _achievementDoublingMinLevel = 0;
    private static int AchievementDoublingMinLevel
    {
        get
        {
            // Same caching and fallback as DailyDoublingMinLevel, for the achievement doubling
            // variable.
            if (_achievementDoublingMinLevel == 0)
            {
                return !int.TryParse(GameConfiguration.GetCustomVariable("double_achievement_bonus_min_level"), out _achievementDoublingMinLevel) ? int.MaxValue : _achievementDoublingMinLevel;
            }
            else
            {
                return _achievementDoublingMinLevel;
            }
        }
    }

    /// <summary>
    /// Bit flags that choose which fields of a configured ad condition GetAdsCondition checks; a
    /// field whose flag is cleared passes for every condition.
    /// </summary>
    [Flags]
    public enum AdsConditionParameters
    {
        None = 0,
        Payer = 1,
        Diamonds = 2,
        LTV = 4,
        Country = 8,
        MinLevel = 16,
        HourlyCount = 32,
        DailyCount = 64,
        CraftCountForPeriod = 128,

        /// <summary>
        /// Default leaves out the hourly, daily and craft limits; Extended adds the hourly and
        /// daily limits but still not CraftCountForPeriod.
        /// </summary>
        Default = Payer | Diamonds | LTV | Country | MinLevel,

        Extended = Default | HourlyCount | DailyCount,

        /// <summary>
        /// All sets every bit, including bits that no named flag uses.
        /// </summary>
        All = ~None,
    }

    /// <summary>
    /// Rotation of platforms indexed by gameState.adVideoNumber: of the four slots, only slot 1 is
    /// Chartboost, so one video in four is due from Chartboost.
    /// </summary>
    private static AdPlatform[] showingOrder = { AdPlatform.UnityAds, AdPlatform.Chartboost, AdPlatform.UnityAds, AdPlatform.UnityAds };
    /// <summary>
    /// Action to run once after a rewarded video; PlayVideo overwrites it, and InvokeCallback
    /// clears it after running it.
    /// </summary>
    public static Action VideoCallback;

    public static void InitializeUnityAds()
    {
        Advertisement.Initialize("UNITY_ADS_GAME_ID");
    }

    /// <summary>
    /// Returns true when conditions, paying status and ad availability allow a rewarded video for
    /// placement. ignoreLevel drops the MinLevel check, and passing false for disableAdForPaying
    /// lets users whose PaySum is above zero see ads too.
    /// </summary>
    public static bool HasVideoToPlay(string placement, bool ignoreLevel = false, bool disableAdForPaying = true)
    {
        // Local cheat
        if (GameManager.instance.IsLocalAdsDisabled)
        {
            Debug.Log("__CHEATS_AD__ AdHelper. Disabled local checking of ads");
            // The cheat skips the counters and configured conditions but still applies the paying
            // check and asks the platform for a ready video.
            return (!disableAdForPaying || !IsPayingUser()) && HasAd(placement);
        }

        var todayDate = Helpers.GetTodayUnixTime();
        var currentHourTime = Helpers.GetCurrentHourUnixTime();

        // A new day resets both counters and the hour; a new hour within the same day resets only
        // the hourly count, so the counts compared later belong to the current hour and day.
        if (GameManager.instance.gameState.AdsLastDay != todayDate)
        {
            GameManager.instance.gameState.AdsLastDay = todayDate;
            GameManager.instance.gameState.AdsLastHour = currentHourTime;
            GameManager.instance.gameState.AdsDailyCount = 0;
            GameManager.instance.gameState.AdsHourlyCount = 0;
        }
        else if (GameManager.instance.gameState.AdsLastHour != currentHourTime)
        {
            GameManager.instance.gameState.AdsLastHour = currentHourTime;
            GameManager.instance.gameState.AdsHourlyCount = 0;
        }

        // This set equals Extended; the ignore-level set below differs from it only by lacking
        // MinLevel.
        var flagsWithLevel = AdsConditionParameters.Payer |
                             AdsConditionParameters.Diamonds |
                             AdsConditionParameters.LTV |
                             AdsConditionParameters.Country |
                             AdsConditionParameters.MinLevel |
                             AdsConditionParameters.HourlyCount |
                             AdsConditionParameters.DailyCount;

        var flagsIgnoreLevel = AdsConditionParameters.Payer |
                               AdsConditionParameters.Diamonds |
                               AdsConditionParameters.LTV |
                               AdsConditionParameters.Country |
                               AdsConditionParameters.HourlyCount |
                               AdsConditionParameters.DailyCount;

        var condition = CheckAdsCondition(ignoreLevel ? flagsIgnoreLevel : flagsWithLevel);
        return condition && (!disableAdForPaying || !IsPayingUser()) && HasAd(placement);
    }

    /// <summary>
    /// Returns the matching condition with the highest id, or null if none match. For each field,
    /// -1 means unrestricted. ltv and min_level must also be above zero, so a 0 there never
    /// matches. Country is compared with the name of Application.systemLanguage, and a null or
    /// empty country matches any language. Count limits are strict: with hourly_count 3, an hourly
    /// count of 2 passes and 3 fails.
    /// </summary>
    public static AdsConditionsConfiguration GetAdsCondition(AdsConditionParameters flags = AdsConditionParameters.Default)
    {
        return GameConfiguration.adsConditions.list.Where(
            condition => (!HasFlag(flags, AdsConditionParameters.Payer)    || condition.payer     == -1     || (condition.payer == 1  && IsPayingUser()) || (condition.payer == 0 && !IsPayingUser())) &&
                         (!HasFlag(flags, AdsConditionParameters.LTV)      || condition.ltv       ==  -1    || (condition.ltv > 0 && GameManager.instance.gameState.PaySum >= condition.ltv))               &&
                         (!HasFlag(flags, AdsConditionParameters.Diamonds) || condition.diamonds  == -1     || (GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_DIAMONDS) >= condition.diamonds))       &&
                         (!HasFlag(flags, AdsConditionParameters.MinLevel) || condition.min_level == -1     || (condition.min_level > 0 && GameManager.instance.gameState.getUserLevel() >= condition.min_level)) &&
                         (!HasFlag(flags, AdsConditionParameters.Country)  || string.IsNullOrEmpty(condition.country) || 
                                                                             condition.country.Equals(Application.systemLanguage.ToString()))  &&
                         (!HasFlag(flags, AdsConditionParameters.HourlyCount) || condition.hourly_count == -1 || GameManager.instance.gameState.AdsHourlyCount < condition.hourly_count) &&
                         (!HasFlag(flags, AdsConditionParameters.DailyCount) || condition.daily_count  == -1 || GameManager.instance.gameState.AdsDailyCount < condition.daily_count) &&
                         (!HasFlag(flags, AdsConditionParameters.CraftCountForPeriod) || condition.craft_count_for_period == -1 || GameManager.instance.gameState.craftForAdCount < condition.craft_count_for_period)
        ).OrderByDescending(condition => condition.id).FirstOrDefault();
    }

    /// <summary>
    /// True when at least one configured condition matches under the given flags.
    /// </summary>
    public static bool CheckAdsCondition(AdsConditionParameters flags = AdsConditionParameters.Default)
    {
        return GetAdsCondition(flags) != null;
    }

    /// <summary>
    /// A craft may be sped up by an ad only at user level 8 or more, with a ready video and a
    /// condition that matches on the Payer and craft-count fields alone.
    /// </summary>
    public static bool CanAccelerateCraft(string placement)
    {
        // If more than 900 units on the Helpers.GetCurrentTime clock have passed since
        // craftForAdTime, the craft-for-ad count starts over before the craft limit is tested.
        var wasLongTime = Helpers.GetCurrentTime() - GameManager.instance.gameState.craftForAdTime > 900;
        if (wasLongTime)
        {
            GameManager.instance.gameState.craftForAdCount = 0;
        }

        var adsCondition = CheckAdsCondition(AdsConditionParameters.Payer | AdsConditionParameters.CraftCountForPeriod);
        var wereUpgraded = GameManager.instance.gameState.getUserLevel() >= 8;
        return adsCondition && HasAd(placement) && wereUpgraded;
    }

    /// <summary>
    /// Paying users may prolong up to the configured number of UFOs without an ad, while other
    /// users need a ready video. A ufo that is already prolonged never qualifies.
    /// </summary>
    public static bool CanProlongUfo(UserUfo ufo, string placement)
    {
        // int.Parse throws if the custom variable is not an integer.
        var payingMaxProlong = int.Parse(GameConfiguration.GetCustomVariable("event_ufo_paying_max_prolong"));
        return !ufo.prolonged && (IsPayingUser() ? GameManager.instance.gameState.UFOsProlonged < payingMaxProlong : HasAd(placement));
    }

    public static bool CanDoublingBonus(string placement)
    {
        return MayBeDoubled(placement) && HasAd(placement);
    }

    /// <summary>
    /// Only the dailyBonus and achievementHome placements have a level threshold. Any other
    /// placement keeps int.MaxValue, which a user level reaches only at int.MaxValue itself. Paying
    /// users are always refused.
    /// </summary>
    public static bool MayBeDoubled(string placement)
    {
        var minLevel = int.MaxValue;
        var userLevel = GameManager.instance.gameState.getUserLevel();
        switch (placement)
        {
            case "dailyBonus":
                minLevel = DailyDoublingMinLevel; break;

            case "achievementHome":
                minLevel = AchievementDoublingMinLevel; break;
        }

        Debug.LogFormat("__AD DoublingBonus. Placement: {0}, Paying: {1}, minLevel: {2}, userLevel: {3}", placement, IsPayingUser(), minLevel, userLevel);
        return !IsPayingUser() && !(userLevel < minLevel);
    }

    /// <summary>
    /// Check available ad without any conditions
    /// </summary>
    public static bool HasAd(string placement)
    {
        // Only the platform due next in the rotation is asked. Chartboost ignores placement and
        // checks the CrossPromo location, so a ready Unity Ads video does not count while
        // Chartboost is due.
        var isReady = false;
        var platform = showingOrder[GameManager.instance.gameState.adVideoNumber];
        switch (platform)
        {
            case AdPlatform.Chartboost:
                isReady = Chartboost.hasRewardedVideo(CBLocation.locationFromName("CrossPromo"));
                Debug.LogFormat("__AD HAS CHARTBOOST for \"{0}\" is: {1}", "CrossPromo", isReady);
                break;

            case AdPlatform.UnityAds:
                isReady = Advertisement.IsReady(placement);
                Debug.LogFormat("__AD HAS UNITY for \"{0}\" is: {1}", placement, isReady);
                break;

            default:
                isReady = false;
                Debug.LogWarning("__AD UNKNOWN PLATFORM " + platform);
                break;
        }
        return isReady;
    }

    /// <summary>
    /// Any recorded payment sum above zero marks the user as paying.
    /// </summary>
    public static bool IsPayingUser()
    {
        return GameManager.instance.gameState.PaySum > 0f;
    }

    /// <summary>
    /// Plays from the platform due next and advances the rotation only when a show starts. If that
    /// platform has nothing ready, nothing plays, the index stays put and the callback stays
    /// stored.
    /// </summary>
    public static void PlayVideo(string placement, Action callback)
    {
        Debug.Log("__AD Play from placement: " + placement);
        // Replaces any callback left over from an earlier unfinished video.
        VideoCallback = callback;

        var platform = showingOrder[GameManager.instance.gameState.adVideoNumber];
        Debug.Log("__AD NEXT VIDEO INDEX " + GameManager.instance.gameState.adVideoNumber);
        Debug.Log("__AD NEXT VIDEO " + platform);

        var platformResult = false;

        switch(platform)
        {
            case AdPlatform.Chartboost:
                platformResult = PlayChartboostVideo();
                break;

            case AdPlatform.UnityAds:
                platformResult = PlayUnityAdsVideo(placement);
                break;

            default:
                Debug.LogWarning("__AD UNKNOWN PLATFORM " + platform);
                break;
        }
    }

    private static bool PlayChartboostVideo()
    {
        // No completion handler is attached to this show, so the stored VideoCallback runs only if
        // something calls InvokeCallback.
        if (Chartboost.hasRewardedVideo(CBLocation.locationFromName("CrossPromo"))) {
            Debug.Log("__AD PLAY CHARTBOOST CROSSPROMO");
            Chartboost.showRewardedVideo(CBLocation.locationFromName("CrossPromo"));
            IncrementAdCount();
            return true;
        }
        else {
            Debug.Log("__AD NO CHARTBOOST VIDEO");
            return false;
        }
    }

    private static bool PlayUnityAdsVideo(string placement)
    {
        if (Advertisement.IsReady(placement)) {
            Debug.Log("__AD PLAY UNITY ADS");
            // HandleShowResult receives the outcome once the video ends.
            Advertisement.Show(placement, new ShowOptions { resultCallback = HandleShowResult });
            IncrementAdCount();
            return true;
        }
        else
        {
            Debug.Log("__AD NO UNITYADS VIDEO");
            return false;
        }
    }

    /// <summary>
    /// Only a finished video grants the reward; a skip or a failure leaves VideoCallback stored
    /// until the next PlayVideo replaces it.
    /// </summary>
    private static void HandleShowResult(ShowResult result)
    {
        switch (result) {
            case ShowResult.Finished:
                InvokeCallback();
                break;

            case ShowResult.Skipped:
                break;

            case ShowResult.Failed:
                break;
        }
    }

    /// <summary>
    /// Tries Unity Ads first and falls back to Chartboost regardless of the rotation position;
    /// either success still advances the rotation.
    /// </summary>
    private static bool PlayAnyAvailableVideo(string placement)
    {
        if (PlayUnityAdsVideo(placement))
        {
            return true;
        }
        if (PlayChartboostVideo())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Advances the rotation index with wraparound: from 3 it becomes 4, which equals
    /// showingOrder.Length, so it is reset to 0.
    /// </summary>
    private static void IncrementAdCount()
    {
        GameManager.instance.gameState.adVideoNumber++;
        if (GameManager.instance.gameState.adVideoNumber >= showingOrder.Length)
        {
            GameManager.instance.gameState.adVideoNumber = 0;
        }
    }

    /// <summary>
    /// Runs the stored action at most once, because it is cleared after running; a repeated call
    /// does nothing.
    /// </summary>
    public static void InvokeCallback()
    {
        if (VideoCallback != null)
        {
            VideoCallback();
            VideoCallback = null;
        }
    }


    /// <summary>
    /// Counts a granted reward against the hourly and daily limits; playing a video does not raise
    /// these counters.
    /// </summary>
    public static void AfterReward()
    {
        GameManager.instance.gameState.AdsDailyCount++;
        GameManager.instance.gameState.AdsHourlyCount++;
    }

    /// <summary>
    /// True when any bit of flag is set in flags; for the single-bit flags used here, that means
    /// the flag is on.
    /// </summary>
    private static bool HasFlag(this AdsConditionParameters flags, AdsConditionParameters flag)
    {
        return (flags & flag) != 0;
    }
}
