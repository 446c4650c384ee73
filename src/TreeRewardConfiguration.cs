using System;

/// <summary>
/// One item and amount a tree gives at its grow_count-th harvest (1-based).
/// </summary>
[Serializable]
public class TreeRewardConfiguration : ItemWithCount
{
	public int building_id;
	public int grow_count;
}
