/// <summary>
/// Animal house subtypes under the names the adviser uses.
/// </summary>
public class BuildingDictionary
{
	public enum subtype
	{
		cow = BuildingConfiguration.BUILDING_SUBTYPE_COWSHED,
		chicken = BuildingConfiguration.BUILDING_SUBTYPE_COOP,
		sheep = BuildingConfiguration.BUILDING_SUBTYPE_FOLD,
		pig = BuildingConfiguration.BUILDING_SUBTYPE_PIGSTY
	}
}
