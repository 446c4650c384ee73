using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One boat per bought pier, each asking for three to five boxes (the dock's box groups) of items
/// the player can make (for_boats). Loading a box pays its boats_exp; the boat brings back the
/// items' sell price in coins, a building material and a mine tool (the dock's stickers).
/// </summary>
public static class BoatsGenerator
{
	private const int MIN_BOXES = 3;
	private const int MAX_BOXES = 5;

	public static void CheckBoats()
	{
		if (GameManager.instance.atFriendsFarm)
		{
			return;
		}
		GameState state = GameManager.instance.gameState;
		int level = state.getUserLevel();
		List<ItemConfiguration> items = GameConfiguration.items.list.Where(item => item.for_boats == 1 && item.level <= level).ToList();
		if (items.Count == 0)
		{
			return;
		}
		for (int index = 0; index < state.BoughtBoats; index++)
		{
			if (state.boatsHolder.list.Any(boat => boat.index == index))
			{
				continue;
			}
			var userBoat = new UserBoat
			{
				id = state.boatsHolder.list.Count == 0 ? 1 : state.boatsHolder.list.Max(boat => boat.id) + 1,
				index = index,
				cost = new List<UserBoatCost>(),
				result = new List<UserBoatReward>()
			};
			int boxes = Random.Range(MIN_BOXES, MAX_BOXES + 1);
			for (int i = 0; i < boxes; i++)
			{
				ItemConfiguration item = items[Random.Range(0, items.Count)];
				userBoat.cost.Add(new UserBoatCost { item_id = item.id, item_count = 0, need_item_count = Random.Range(1, 4) });
			}
			state.boatsHolder.add(userBoat);
		}
	}

	public static void GenerateBoatReward(UserBoat userBoat)
	{
		int coins = userBoat.cost.Sum(box => GameConfiguration.GetItem(box.item_id).sell_price * box.need_item_count);
		userBoat.result.Add(new UserBoatReward { item_id = ItemConfiguration.ITEM_MONEY, item_count = coins });
		List<ItemConfiguration> materials = GameConfiguration.items.list.Where(item => item.item_type == ItemConfiguration.ITEM_TYPE_FOR_BUILD).ToList();
		userBoat.result.Add(new UserBoatReward { item_id = materials[Random.Range(0, materials.Count)].id, item_count = 1 });
		int[] tools = { ItemConfiguration.ITEM_MINE_PICK, ItemConfiguration.ITEM_MINE_SQUIB, ItemConfiguration.ITEM_MINE_DYNAMITE };
		userBoat.result.Add(new UserBoatReward { item_id = tools[Random.Range(0, tools.Length)], item_count = 1 });
	}
}
