// Stand-in for the network under UnityEngine.Networking (there is none here): decides which URLs reach the
// in-process game-server stand-in; every other URL fails as on a device without network.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    public static class WebRequestRouter
    {
        /// <summary>
        /// Set by the game-server stand-in: (method "GET"/"POST", URL with its query, POST form fields, empty
        /// for GET) gives the response code and body.
        /// </summary>
        public static Func<string, string, Dictionary<string, string>, (long code, string text)> GameServer;

        static readonly string[] DefaultServerUrls =
        {
            ServerActions.SERVER_1_NAME,
            ServerActions.SERVER_2_NAME,
            ServerActions.SERVER_TEST_NAME,
            "http://game-server.example/mobile_one/",
            "http://game-server.example/mobile_two/",
            "http://game-server.example/mobile_test/",
        };

        /// <summary>
        /// True when the URL starts with one of the ';'-separated prefixes in GAME_SERVER_URLS or, when that
        /// variable is unset, with one of the server URLs the game names.
        /// </summary>
        public static bool IsGameServer(string url)
        {
            string setting = Environment.GetEnvironmentVariable("GAME_SERVER_URLS");
            string[] prefixes = setting == null
                ? DefaultServerUrls
                : setting.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (string prefix in prefixes)
            {
                if (url.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
