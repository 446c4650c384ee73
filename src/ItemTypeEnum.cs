/// <summary>
/// Building types and group types under the names the level-up window uses.
/// </summary>
public enum ItemTypeEnum
{
	BED = BuildingConfiguration.BUILDING_TYPE_PLANT,
	PRODUCTION = BuildingConfiguration.BUILDING_TYPE_FACTORY,
	ANIMAL = BuildingConfiguration.BUILDING_TYPE_ANIMALS,
	// No building type or group type in the configuration stands for these yet.
	HEROQUEST = -1,
	MISSION = -2
}
