/// <summary>
/// MainGUI's game modes under the names the shop uses.
/// </summary>
public static class GUIManager
{
	public const int MODE_EDITOR = MainGUI.MODE_EDIT;
	/// <summary>MainGUI has no such mode yet, so currentGameMode never equals it.</summary>
	public const int MODE_TUTORIAL = -1;
}
