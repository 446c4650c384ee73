using System;

/// <summary>
/// The growth of a tree building: growCount harvests so far and the current timer.
/// </summary>
[Serializable]
public class UserTree: BaseIdClass
{
	public int userBuildingId;
	public int growCount;
	public int startTime;
	public int finishTime;
	public bool isWatered;

	public UserTree(TreeBuilding tree)
	{
		userBuildingId = tree.userBuilding.id;
		startTime = Helpers.GetCurrentTime();
		finishTime = startTime + tree.growTime;
	}
}
