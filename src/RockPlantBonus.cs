using System.Linq;

/// <summary>
/// The finished rock plant doubles one mine tool's finds, then cools down for COOLDOWN seconds
/// (gameState.nextRockPlantCooldown).
/// </summary>
public static class RockPlantBonus
{
	// No configuration row names it; a plain hour.
	private const int COOLDOWN = 3600;

	public static bool HasRockPlant
	{
		get
		{
			return GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_ROCKPLANT).Any(building => building.Finalized);
		}
	}

	public static bool CanUseDoubleBonus
	{
		get { return HasRockPlant && GameManager.instance.gameState.nextRockPlantCooldown <= Helpers.GetCurrentTime(); }
	}

	public static void ResetCooldown()
	{
		GameManager.instance.gameState.nextRockPlantCooldown = Helpers.GetCurrentTime() + COOLDOWN;
	}
}
