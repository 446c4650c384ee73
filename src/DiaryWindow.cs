using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The heroes' diary: one row per reward a hero gave, a letter (the hero's n-th letter is the reward
/// string of hero level n) or items with their count. A row not yet taken is a button: taking it
/// marks it taken, puts its items in the warehouse and updates the Diary button's badge.
/// </summary>
public class DiaryWindow : Window
{
    public Transform rewardsContainer;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        DrawRewards();
    }

    private void DrawRewards()
    {
        for (int i = rewardsContainer.childCount - 1; i >= 0; i--)
        {
            Transform row = rewardsContainer.GetChild(i);
            Destroy(row.gameObject);
            row.SetParent(null);
        }

        List<UserHeroRewards> rewards = GameManager.instance.gameState.heroRewards.list;
        for (int i = 0; i < rewards.Count; i++)
        {
            UserHeroRewards reward = rewards[i];
            var row = new GameObject("Reward" + i);
            row.transform.SetParent(rewardsContainer, false);
            row.AddComponent<Text>().text = GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[reward.hero_id].name) + ": " + RewardText(rewards, i);
            if (reward.is_taken == 0)
            {
                row.AddComponent<Button>().onClick.AddListener(() => Take(reward, row.transform));
            }
        }
    }

    private static string RewardText(List<UserHeroRewards> rewards, int index)
    {
        UserHeroRewards reward = rewards[index];
        if (reward.hero_reward_type == HeroRewardGenerator.TYPE_ITEM)
        {
            return reward.item_count + " " + GameConfiguration.GetTranslation(GameConfiguration.GetItem(reward.item_id).name);
        }
        int letter = rewards.Take(index + 1).Count(r => r.hero_id == reward.hero_id && r.hero_reward_type == HeroRewardGenerator.TYPE_LETTER);
        return GameConfiguration.GetTranslation(GameConfiguration.heroRewardStringConfiguration.list.First(s => s.hero_id == reward.hero_id && s.hero_level == letter).text);
    }

    private void Take(UserHeroRewards reward, Transform row)
    {
        reward.is_taken = 1;
        if (reward.hero_reward_type == HeroRewardGenerator.TYPE_ITEM)
        {
            var items = new List<UserHeroRewards> { reward };
            GameManager.instance.gameState.AddItems(items, "Hero");
            FlyingIcon.AnimateIcons(items, row);
        }
        GameManager.instance.GUI.UpdateDiaryIndicator();
        DrawRewards();
    }
}
