namespace SocialPlatforms
{
	/// <summary>
	/// The social network a player object is kept for.
	/// </summary>
	public class OfKeepObject
	{
		public static class Network
		{
			/// <summary>No network: the player's own experience (getUserLevel's default -1).</summary>
			public const int unknown = -1;
		}
	}
}
