/// <summary>
/// Achievement types (see Achievement) under the names the craft panel uses.
/// </summary>
public static class AchievementID
{
	public const int BlacksmithBuildAchievement = 8;
	public const int BabyBuildAchievement = 9;
}
