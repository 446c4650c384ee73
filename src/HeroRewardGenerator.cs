using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A hero's level-up reward: a letter (type 1) while letters are left, else an item (type 2),
/// one to three of a random item the player's level can make.
/// </summary>
public static class HeroRewardGenerator
{
	public const int TYPE_LETTER = 1;
	public const int TYPE_ITEM = 2;

	public static UserHeroRewards GenerateReward(bool allLettersTaken, bool meVisitingFriend)
	{
		if (!allLettersTaken)
		{
			return new UserHeroRewards { hero_reward_type = TYPE_LETTER };
		}
		int level = GameManager.instance.gameState.getUserLevel(-1, meVisitingFriend);
		List<ItemConfiguration> items = GameConfiguration.items.list
			.Where(item => item.id >= ItemConfiguration.MINIMUM_VALUABLE_ITEM && item.level <= level && item.item_type == ItemConfiguration.ITEM_TYPE_SIMPLE_ITEM).ToList();
		ItemConfiguration reward = items.Count > 0 ? items[Random.Range(0, items.Count)] : GameConfiguration.GetItem(ItemConfiguration.ITEM_DIAMONDS);
		return new UserHeroRewards { hero_reward_type = TYPE_ITEM, item_id = reward.id, item_count = Random.Range(1, 4) };
	}
}
