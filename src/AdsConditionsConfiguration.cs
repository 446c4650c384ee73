using System;

/// <summary>
/// When rewarded videos may be shown and which reward group they pay from; -1 (or an empty
/// country) means any.
/// </summary>
[Serializable]
public class AdsConditionsConfiguration : BaseIdClass
{
	public int payer;
	public float ltv;
	public int diamonds;
	public int min_level;
	public string country;
	public int hourly_count;
	public int daily_count;
	public int craft_count_for_period;
	public int reward_group;
}
