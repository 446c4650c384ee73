using System;

/// <summary>
/// An achievement level the player has taken.
/// </summary>
[Serializable]
public class UserAchievement: BaseIdClass
{
	public int achievementId;

	public AchievementConfiguration Configuration
	{
		get { return GameConfiguration.achievementConfiguration.dict[achievementId]; }
	}
}
