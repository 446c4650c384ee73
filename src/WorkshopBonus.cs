using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The workshop makes one building material (item type "for build") every TIME seconds; the
/// next one is kept in gameState.nextWorkshopItem and nextWorkshopTime.
/// </summary>
public static class WorkshopBonus
{
	// No configuration row names it; a plain hour.
	private const int TIME = 3600;

	public static ItemConfiguration Reward
	{
		get
		{
			int itemId = GameManager.instance.gameState.nextWorkshopItem;
			return itemId == 0 ? null : GameConfiguration.GetItem(itemId);
		}
	}

	public static void GenerateNewItem()
	{
		List<ItemConfiguration> items = GameConfiguration.items.list.Where(item => item.item_type == ItemConfiguration.ITEM_TYPE_FOR_BUILD).ToList();
		GameState state = GameManager.instance.gameState;
		state.nextWorkshopItem = items.Count > 0 ? items[Random.Range(0, items.Count)].id : ItemConfiguration.ITEM_DIAMONDS;
		state.nextWorkshopTime = Helpers.GetCurrentTime() + TIME;
	}
}
