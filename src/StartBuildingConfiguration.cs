using System;

/// <summary>
/// A building a new player's farm starts with, and where it stands.
/// </summary>
[Serializable]
public class StartBuildingConfiguration : BaseIdClass
{
	public int building_id;
	public int coords_x;
	public int coords_y;

	public StartBuildingConfiguration()
	{
	}

	public StartBuildingConfiguration(UserBuilding building)
	{
		building_id = building.building_id;
		coords_x = building.coords_x;
		coords_y = building.coords_y;
	}
}
