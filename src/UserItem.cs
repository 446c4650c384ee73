using System;

/// <summary>
/// An item the player owns; its id is the item id, so the items holder is looked up by item.
/// </summary>
[Serializable]
public class UserItem: ItemWithCount
{

	public UserItem(int itemId, int itemCount)
	{
		id = itemId;
		item_id = itemId;
		item_count = itemCount;
	}

	public ItemConfiguration Configuration
	{
		get { return GameConfiguration.GetItem(item_id); }
	}
}
