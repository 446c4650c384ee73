using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Decides whether an order pays a collection item too, with the chance given in percent, and
/// which: a random item of a collection room of the order's region.
/// </summary>
public class CollectionItemGenerator
{
	private readonly int _chancePercent;

	public CollectionItemGenerator(GameState gameState, int chancePercent)
	{
		_chancePercent = chancePercent;
	}

	public bool ShouldGenerateItem(int userLevel, int regionId)
	{
		return RegionItems(regionId).Count > 0 && Random.Range(0, 100) < _chancePercent;
	}

	public int GenerateItem(int regionId)
	{
		List<ItemConfiguration> items = RegionItems(regionId);
		return items[Random.Range(0, items.Count)].id;
	}

	private static List<ItemConfiguration> RegionItems(int regionId)
	{
		return GameConfiguration.roomConfiguration.list.Where(room => room.Region == regionId)
			.SelectMany(room => GameConfiguration.GetRoomItems(room.id)).ToList();
	}
}
