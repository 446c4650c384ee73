/// <summary>
/// Achievement types (AchievementConfiguration.achievement_type) under the names the beds and
/// the event window use. The numbers the other files fix: 1 orders sent, 2 factories,
/// 3 boats sent, 4 coins earned, 6 decoration points (ResourceManager.DECORATIONS_ID),
/// 11 beds, 13 friends, 14 daily days, 20 warehouse capacity, 24 collection items, 25 regions.
/// </summary>
public class Achievement
{
	public const int SEND_OK_1_UFO = 7;

	public enum AchievementType
	{
		FarmerPlanter = 5
	}
}
