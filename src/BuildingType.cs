/// <summary>
/// Building types under the names the rock plant window uses.
/// </summary>
public static class BuildingType
{
	public const int MINEOFFICE = BuildingConfiguration.BUILDING_TYPE_MINE;
}
