// Stand-in for the Google Play Games plugin's GooglePlayGames.PlayGamesPlatform (the sign-in service is not here):
// a sign-in succeeds for the player that the GOOGLE_PLAY_USER setting names (the player's name), else it reports it
// did not succeed, as when the player cancels; signing out ends it.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        readonly PlayGamesLocalUser _localUser = new PlayGamesLocalUser();

        PlayGamesPlatform()
        {
        }

        public ILocalUser localUser
        {
            get { return _localUser; }
        }

        public bool IsAuthenticated()
        {
            return _localUser.userName.Length > 0;
        }

        public void Authenticate(Action<bool> callback)
        {
            _localUser.userName = Environment.GetEnvironmentVariable("GOOGLE_PLAY_USER") ?? string.Empty;
            callback(IsAuthenticated());
        }

        public void SignOut()
        {
            _localUser.userName = string.Empty;
        }
    }
}
