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

	/// <summary>
	/// A new game's first bonus is due at once with no item chosen; the item is chosen when the
	/// workshop first shows it.
	/// </summary>
	public static ItemConfiguration Reward
	{
		get
		{
			GameState state = GameManager.instance.gameState;
			if (state.nextWorkshopItem == 0)
				state.nextWorkshopItem = ChooseItem();
			return GameConfiguration.GetItem(state.nextWorkshopItem);
		}
	}

	public static void GenerateNewItem()
	{
		GameState state = GameManager.instance.gameState;
		state.nextWorkshopItem = ChooseItem();
		state.nextWorkshopTime = Helpers.GetCurrentTime() + TIME;
	}

	private static int ChooseItem()
	{
		List<ItemConfiguration> items = GameConfiguration.items.list.Where(item => item.item_type == ItemConfiguration.ITEM_TYPE_FOR_BUILD).ToList();
		return items.Count > 0 ? items[Random.Range(0, items.Count)].id : ItemConfiguration.ITEM_DIAMONDS;
	}
}
