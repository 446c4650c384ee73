/// <summary>
/// Building types and group types under the names the level-up window uses. Hero quests come
/// with the factories (FinalizeWindow.CheckUserQuests).
/// </summary>
public enum ItemTypeEnum
{
	BED = BuildingConfiguration.BUILDING_TYPE_PLANT,
	PRODUCTION = BuildingConfiguration.BUILDING_TYPE_FACTORY,
	ANIMAL = BuildingConfiguration.BUILDING_TYPE_ANIMALS,
	HEROQUEST = BuildingConfiguration.BUILDING_TYPE_FACTORY,
	// No group type in the configuration stands for it.
	MISSION = -2
}
