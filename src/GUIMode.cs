/// <summary>
/// MainGUI's game modes under the names the buy window uses.
/// </summary>
public static class GUIMode
{
	public const int NORMAL = MainGUI.MODE_NORMAL;
}
