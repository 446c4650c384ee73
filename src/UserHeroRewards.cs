using System;

/// <summary>
/// A hero's reward: a letter (hero_reward_type 1) or an item (2); is_taken is 1 once taken.
/// </summary>
[Serializable]
public class UserHeroRewards: ItemWithCount
{
	public int hero_id;
	public int hero_reward_type;
	public int is_taken;
}
