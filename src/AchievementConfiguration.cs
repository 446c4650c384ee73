using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One level (1 to 4) of an achievement: how many actions it asks for and its texts.
/// </summary>
[Serializable]
public class AchievementConfiguration : BaseIdClass
{
	/// <summary>
	/// Achievement types counted by the mine and the animals; the values are achievement_type ids
	/// (the other types are in AchievementType, Achievement.AchievementType and AchievementID).
	/// </summary>
	public enum Action
	{
		PickToyBlocks = 10,
		PickMetals = 15,
		CollectMilk = 16,
		CollectEggs = 17,
		CollectWool = 18,
		CollectBacon = 19
	}

	public int achievement_type;
	public int level;
	public int requirement;
	public string title;
	public string description;
	public string image;

	/// <summary>
	/// Every achievement type in configuration order, one card each.
	/// </summary>
	public static int[] achievements
	{
		get
		{
			return GameConfiguration.achievementConfiguration.list.Select(achievement => achievement.achievement_type).Distinct().ToArray();
		}
	}

	public string IconName
	{
		get
		{
			return image + "_i";
		}
	}

	public List<AchievementRewardConfiguration> Reward
	{
		get
		{
			return GameConfiguration.achievementRewardConfiguration.list
				.Where(reward => reward.achievement_type == achievement_type && reward.level == level).ToList();
		}
	}
}
