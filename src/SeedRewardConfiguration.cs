using System;

/// <summary>
/// One item and amount given when the crop of the seed is collected.
/// </summary>
[Serializable]
public class SeedRewardConfiguration : ItemWithCount
{
	public int seed_id;
}
