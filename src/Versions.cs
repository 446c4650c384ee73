using System;

/// <summary>
/// The game server's answer to get_versions.
/// </summary>
[Serializable]
public class Versions
{
	public int serverTime;
}
