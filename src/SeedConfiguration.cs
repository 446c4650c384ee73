using System;

/// <summary>
/// A seed planted in a bed; its id is also the id of the item it grows.
/// </summary>
[Serializable]
public class SeedConfiguration : BaseIdClass
{
	public int user_level;
	public int time;

	public ItemConfiguration getSeedItem()
	{
		return GameConfiguration.GetItem(id);
	}
}
