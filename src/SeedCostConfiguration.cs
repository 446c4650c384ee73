using System;

/// <summary>
/// One item and amount needed to plant the seed.
/// </summary>
[Serializable]
public class SeedCostConfiguration : ItemWithCount
{
	public int seed_id;
}
