using System;
using System.Collections.Generic;

/// <summary>
/// A building the player owns. status 0 is under construction and 1 finalized; position 0 is on
/// the map and 1 in storage.
/// </summary>
[Serializable]
public class UserBuilding: BaseIdClass
{
	public const int STATUS_BUILDING = 0;
	public const int STATUS_FINALIZED = 1;
	public const int POSITION_MAP = 0;
	public const int POSITION_STORAGE = 1;

	public int building_id;
	public int coords_x;
	public int coords_y;
	public int status;
	public int position;
	public int start_time;
	public int finish_time;
	public List<UserCraft> crafts = new List<UserCraft>();

	public UserBuilding(StartBuildingConfiguration startBuilding)
	{
		id = startBuilding.id;
		building_id = startBuilding.building_id;
		coords_x = startBuilding.coords_x;
		coords_y = startBuilding.coords_y;
		status = STATUS_FINALIZED;
	}

	/// <summary>
	/// A new building starts its construction now; one that needs no finalize is finalized at once.
	/// </summary>
	public UserBuilding(BuildingConfiguration building, int x, int y)
	{
		building_id = building.id;
		coords_x = x;
		coords_y = y;
		start_time = Helpers.GetCurrentTime();
		finish_time = start_time + building.upgrade_time;
		status = building.need_finalize == 1 ? STATUS_BUILDING : STATUS_FINALIZED;
	}

	public BuildingConfiguration configuration
	{
		get { return GameConfiguration.GetBuilding(building_id); }
	}

	public bool Finalized
	{
		get { return status == STATUS_FINALIZED; }
	}

	public bool CanFinalize
	{
		get { return !Finalized && Helpers.GetCurrentTime() >= finish_time; }
	}

	public bool InStorage
	{
		get { return position == POSITION_STORAGE; }
	}

	/// <summary>
	/// The unfinished craft that finishes first, or null when none is running.
	/// </summary>
	public UserCraft GetEarliestCraft()
	{
		UserCraft earliestCraft = null;
		foreach (UserCraft craft in crafts)
		{
			if (!craft.IsReady && (earliestCraft == null || craft.finish_time < earliestCraft.finish_time))
			{
				earliestCraft = craft;
			}
		}
		return earliestCraft;
	}
}
