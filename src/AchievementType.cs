/// <summary>
/// Achievement types (see Achievement) under the names the trees and the warehouse use.
/// </summary>
public static class AchievementType
{
	public const int HARVEST_TREE = 12;
	public const int WarehouseCapacity = 20;
}
