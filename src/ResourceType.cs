/// <summary>
/// Item ids under the names the purchase code uses.
/// </summary>
public static class ResourceType
{
	public const int CRYSTAL = ItemConfiguration.ITEM_DIAMONDS;
}
