/*
 * Chooses and grants the daily bonus. Init finds the daily config whose level range holds the
 * player's level, treats its distinct reward groups as the days of the chain, and maps the saved
 * day onto one group. It then draws one reward of that group by its prob weight. Both buttons lead
 * to Take, which grants the reward, advances the saved day and sets the next bonus time that
 * CanTakeDailyBonus checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// The daily bonus: once a day the player takes the reward of the current day of the chain, which
/// is drawn by weight among that day's rewards for the player's level. After a video it is taken
/// twice over. The chain starts again after its last day.
/// </summary>
public class DailyBonusWindow : Window
{
    private const string PLACEMENT = "dailyBonus";
    private const int DAY_SECONDS = 86400;

    public Text dayLabel;
    public Image rewardImage;
    public Text rewardCount;
    public Button takeButton;
    public Button doubleButton;

    private DailyRewardConfiguration _reward;

    public static bool CanTakeDailyBonus()
    {
        return GameManager.instance.gameState.NextDailyBonusAt <= Helpers.GetCurrentTime();
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        GameState state = GameManager.instance.gameState;
        int level = state.getUserLevel();
        // First throws if no config's level range contains the player's level.
        DailyConfiguration daily = GameConfiguration.dailyConfiguration.list.First(configuration => configuration.min_level <= level && level <= configuration.max_level);
        List<DailyRewardConfiguration> days = GameConfiguration.dailyRewardConfiguration.list.Where(reward => reward.daily_id == daily.id).ToList();
        int dayCount = days.Select(reward => reward.group_id).Distinct().Count();
        // The modulo keeps the saved day in range; for example, saved day 9 with 7 groups gives
        // index 2, shown as day 3.
        int day = state.CurrentDailyDay % dayCount;
        // Group ids sorted ascending give the day order, so the group at the day's index is
        // today's.
        int group = days.Select(reward => reward.group_id).Distinct().OrderBy(id => id).ElementAt(day);

        Dictionary<int, float> weights = days.Where(reward => reward.group_id == group).ToDictionary(reward => reward.id, reward => (float)reward.prob);
        _reward = GameConfiguration.GetDailyReward(Helpers.GetRandomByWeight(weights));

        dayLabel.text = (day + 1).ToString();
        rewardImage.sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(_reward.item_id).IconName);
        rewardCount.text = _reward.item_count.ToString();

        // Clearing first means a repeated Init doesn't stack listeners that would grant the reward
        // more than once.
        takeButton.onClick.RemoveAllListeners();
        takeButton.onClick.AddListener(() => Take(1, dayCount));

        doubleButton.gameObject.SetActive(AdsHelpers.CanDoublingBonus(PLACEMENT));
        doubleButton.onClick.RemoveAllListeners();
        doubleButton.onClick.AddListener(() => AdsHelpers.PlayVideo(PLACEMENT, () =>
        {
            Take(2, dayCount);
            AdsHelpers.AfterReward();
        }));
    }

    private void Take(int multiplier, int dayCount)
    {
        GameState state = GameManager.instance.gameState;
        var reward = new List<ItemWithCount> { new ItemWithCount { item_id = _reward.item_id, item_count = _reward.item_count * multiplier } };
        state.AddItems(reward, CustomGAVariables.SOURCE_DAILY);
        FlyingIcon.AnimateIcons(reward, rewardImage.transform);

        // Wraps with the same group count Init used, so the last day leads back to day one.
        state.CurrentDailyDay = (state.CurrentDailyDay + 1) % dayCount;
        // The wait counts from the moment of taking, a full day later.
        state.NextDailyBonusAt = Helpers.GetCurrentTime() + DAY_SECONDS;

        closeWindow(true);
    }
}
