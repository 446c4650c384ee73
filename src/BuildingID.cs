/// <summary>
/// Building group types under the names the craft panel uses.
/// </summary>
public enum BuildingID
{
	/// <summary>The group that makes the tools, items 480-482 (axe, saw, pick).</summary>
	Blacksmith = BuildingConfiguration.BUILDING_GROUP_TYPE_FC_11
}
