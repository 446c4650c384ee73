// Stand-in for the Google Play Games plugin's local user (GooglePlayGames.PlayGamesLocalUser): never signed in, so
// it has no name.
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public string userName
        {
            get { return string.Empty; }
        }
    }
}
