using System;

/// <summary>
/// A weighted video reward inside a reward group.
/// </summary>
[Serializable]
public class AdsRewardsConfiguration : ItemWithCount
{
	public int reward_group;
	public float weight;
}
