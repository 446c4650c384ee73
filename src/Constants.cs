/// <summary>
/// Item ids and the client version sent to the game server.
/// </summary>
public static class Constants
{
	public const int EXP_ID = ItemConfiguration.ITEM_EXP;
	public const int COINS_ID = ItemConfiguration.ITEM_MONEY;
	public const int DIAMOND_ID = ItemConfiguration.ITEM_DIAMONDS;
	public const int versionNumber = 1;
}
