using System;

/// <summary>
/// One item and amount given for reaching a level of an achievement.
/// </summary>
[Serializable]
public class AchievementRewardConfiguration : ItemWithCount
{
	public int achievement_type;
	public int level;
}
