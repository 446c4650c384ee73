using System;

/// <summary>
/// An item found in the mine, waiting to be collected; shouldDouble when the rock plant bonus
/// applied.
/// </summary>
[Serializable]
public class UserMineReward: ItemWithCount
{
	public bool shouldDouble;
}
