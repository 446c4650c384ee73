/// <summary>
/// Item ids under the names the shop counters use.
/// </summary>
public class Item
{
	public enum Type
	{
		FISH = ItemConfiguration.ITEM_MONEY,
		STAR = ItemConfiguration.ITEM_DIAMONDS
	}
}
