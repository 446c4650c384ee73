using System;

/// <summary>
/// A box of a boat: need_item_count of item_id asked, item_count loaded so far.
/// </summary>
[Serializable]
public class UserBoatCost: ItemWithCount
{
	public int need_item_count;
}
