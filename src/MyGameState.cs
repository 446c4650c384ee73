/// <summary>
/// Item ids under the names the GUI's experience bar uses.
/// </summary>
public static class MyGameState
{
	public const int XP_ID = ItemConfiguration.ITEM_EXP;
}
