// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform (the sign-in service is not here):
// nobody is signed in and a sign-in reports it did not succeed, as when the player cancels.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        PlayGamesPlatform()
        {
        }

        public ILocalUser localUser { get; } = new PlayGamesLocalUser();

        public bool IsAuthenticated()
        {
            return false;
        }

        public void Authenticate(Action<bool> callback)
        {
            callback(false);
        }

        public void SignOut()
        {
        }
    }
}
