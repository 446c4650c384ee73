using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Achievement levels: a type's next level can be taken once its count reaches the level's
/// requirement; taken levels are kept in gameState.userAchievements.
/// </summary>
public class SFAchievementManager
{
	private const int MAX_LEVEL = 4;

	/// <summary>
	/// Hands the completed levels queued in the save to the analytics and empties the queue.
	/// </summary>
	public static void UpdateAchievements()
	{
		List<KeyValuePair<string, float>> queue = GameManager.instance.gameState.achievementQueueToSend;
		foreach (var achievement in queue)
		{
			AnalyticsProcessor.TrackAchievement(achievement.Key, achievement.Value);
		}
		queue.Clear();
	}

	public bool CanTake(int achievementType, int count)
	{
		AchievementConfiguration next = GetNextAchievement(achievementType);
		return next != null && count >= next.requirement;
	}

	/// <summary>
	/// Queues every level of the type whose requirement the count passed from prevCount to count.
	/// </summary>
	public void CheckCompletion(int achievementType, int prevCount, int count)
	{
		bool completed = false;
		for (int level = 1; level <= MAX_LEVEL; level++)
		{
			AchievementConfiguration configuration = GameConfiguration.GetAchievement(achievementType, level);
			if (configuration != null && prevCount < configuration.requirement && count >= configuration.requirement)
			{
				GameManager.instance.gameState.achievementQueueToSend.Add(new KeyValuePair<string, float>(configuration.id.ToString(), 100f));
				completed = true;
			}
		}
		if (completed)
		{
			UpdateAchievements();
			UpdateBuildingIndicator();
		}
	}

	public void TakeAchievement(AchievementConfiguration achievement)
	{
		GameManager.instance.gameState.userAchievements.add(new UserAchievement { achievementId = achievement.id });
	}

	/// <summary>The level after the highest taken one, or null past the top level.</summary>
	public AchievementConfiguration GetNextAchievement(int achievementType)
	{
		UserAchievement maxTaken = GetMaxTakenAchievement(achievementType);
		int level = maxTaken == null ? 1 : maxTaken.Configuration.level + 1;
		return level > MAX_LEVEL ? null : GameConfiguration.GetAchievement(achievementType, level);
	}

	public UserAchievement GetMaxTakenAchievement(int achievementType)
	{
		return GameManager.instance.gameState.userAchievements.list
			.Where(achievement => achievement.Configuration.achievement_type == achievementType)
			.OrderByDescending(achievement => achievement.Configuration.level)
			.FirstOrDefault();
	}

	/// <summary>The first type, in the window's order, with a level ready to take, or -1.</summary>
	public int NotTakenAchievementType
	{
		get
		{
			foreach (int type in AchievementConfiguration.achievements)
			{
				if (CanTake(type, GameManager.instance.gameState.achievementCounter.GetCount(type)))
				{
					return type;
				}
			}
			return -1;
		}
	}

	/// <summary>The desk building shows its indicator while a level is ready to take.</summary>
	public void UpdateBuildingIndicator()
	{
		if (GameManager.instance.location == null || GameManager.instance.atFriendsFarm)
		{
			return;
		}
		foreach (UserBuilding desk in GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_DESK))
		{
			if (GameManager.instance.location.PlacedBuildings.ContainsKey(desk))
			{
				GameManager.instance.location.PlacedBuildings[desk].SetBuildingIndicator(NotTakenAchievementType != -1);
			}
		}
	}
}
