using UnityEngine;

/// <summary>
/// A locked piece of land on the map that the player unlocks by building on it; the speed-up
/// panel is shown for it while it is being built.
/// </summary>
public class Extension : MonoBehaviour
{
	/// <summary>
	/// Null until the extension is bought.
	/// </summary>
	public UserExtension userExtension;
}
