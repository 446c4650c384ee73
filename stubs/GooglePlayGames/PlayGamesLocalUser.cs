// Stand-in for the Google Play Games plugin's local user (GooglePlayGames.PlayGamesLocalUser): the signed-in player's
// name, empty while nobody is signed in.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName { get; internal set; } = string.Empty;
    }
}
