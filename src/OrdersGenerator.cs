using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the order board filled to the level's orders_max with orders for the items the player
/// can make (for_orders, unlocked by level), in the regions the level unlocks.
/// </summary>
public static class OrdersGenerator
{
	private const int HERO_REPUTATION_REWARD = 10;

	public static void CheckCount()
	{
		if (GameManager.instance.atFriendsFarm)
		{
			return;
		}
		var orders = GameManager.instance.gameState.ordersHolder;
		int max = LevelConfiguration.getCurrentLevelConfiguration().orders_max;
		while (orders.list.Count < max && GenerateAndInsertOrder())
		{
		}
	}

	/// <summary>
	/// Adds one order: one to three items, paid with their orders_money and orders_exp and the
	/// reputation of the hero who asks. One order in three is a hero's story order (a special
	/// order row the level has reached, not done and not on the board) when one is left; a row that
	/// asks a hero's reputation level is a super order. False when no item can be asked.
	/// </summary>
	public static bool GenerateAndInsertOrder()
	{
		GameState state = GameManager.instance.gameState;
		int level = state.getUserLevel();
		List<ItemConfiguration> items = GameConfiguration.items.list.Where(item => item.for_orders == 1 && item.level <= level).ToList();
		List<int> regions = GetUnlockedRegions(true);
		if (items.Count == 0 || regions.Count == 0)
		{
			return false;
		}

		int region = regions[Random.Range(0, regions.Count)];
		List<UserOrder> regionOrders = state.ordersHolder.list.Where(o => o.region == region).ToList();
		SpecialOrderConfiguration special = Random.Range(0, 3) == 0 ? GetAvailableSpecialOrder(state, level) : null;
		var order = new UserOrder
		{
			id = state.ordersHolder.list.Count == 0 ? 1 : state.ordersHolder.list.Max(o => o.id) + 1,
			index = Enumerable.Range(0, state.ordersHolder.list.Count + 1).First(i => state.ordersHolder.list.All(o => o.index != i)),
			region = region,
			pin = Enumerable.Range(0, regionOrders.Count + 1).First(i => regionOrders.All(o => o.pin != i)),
			pattern = special == null ? UserOrder.TYPE_NORMAL : special.restriction_hero_level > 0 ? UserOrder.TYPE_SUPER : UserOrder.TYPE_SPECIAL,
			start_order_id = special != null ? special.id : 0,
			cost = new List<UserOrderCost>(),
			result = new List<UserOrderResult>()
		};

		int coins = 0, exp = 0;
		foreach (ItemConfiguration item in items.OrderBy(i => Random.value).Take(Random.Range(1, 4)))
		{
			int count = Random.Range(1, 4);
			order.cost.Add(new UserOrderCost { item_id = item.id, item_count = count });
			coins += item.orders_money * count;
			exp += item.orders_exp * count;
		}
		order.result.Add(new UserOrderResult { item_id = ItemConfiguration.ITEM_MONEY, item_count = coins });
		order.result.Add(new UserOrderResult { item_id = ItemConfiguration.ITEM_EXP, item_count = exp });
		int heroItemId = special != null ? HeroConfiguration.HeroIdToHeroReputation(special.hero_id) : GetRandomHeroItemId();
		order.result.Add(new UserOrderResult { item_id = heroItemId, item_count = HERO_REPUTATION_REWARD });

		state.ordersHolder.add(order);
		return true;
	}

	private static SpecialOrderConfiguration GetAvailableSpecialOrder(GameState state, int level)
	{
		return GameConfiguration.specialOrderConfiguration.list.FirstOrDefault(special => special.start_level <= level
			&& !state.completedHeroOrders.Contains(special.id) && state.ordersHolder.list.All(o => o.start_order_id != special.id));
	}

	/// <summary>The regions the level unlocks (regions_max): ids from 1, or indexes from 0.</summary>
	public static List<int> GetUnlockedRegions(bool zeroBased = false)
	{
		int count = Mathf.Min(LevelConfiguration.getCurrentLevelConfiguration().regions_max, GameConfiguration.regionsConfiguration.list.Count);
		return Enumerable.Range(zeroBased ? 0 : 1, Mathf.Max(1, count)).ToList();
	}

	/// <summary>The reputation item of a random hero the player's level has met.</summary>
	public static int GetRandomHeroItemId()
	{
		int level = GameManager.instance.alwaysMyGameState.getUserLevel();
		List<HeroConfiguration> heroes = GameConfiguration.heroConfiguration.list.Where(hero => hero.user_level <= level).ToList();
		if (heroes.Count == 0)
		{
			heroes = GameConfiguration.heroConfiguration.list;
		}
		return HeroConfiguration.HeroIdToHeroReputation(heroes[Random.Range(0, heroes.Count)].id);
	}
}
