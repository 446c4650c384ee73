// Stand-in for the Facebook SDK's Facebook.Unity.FB (the sign-in service is not here): initialized; a log-in succeeds
// for the user that the FB_USER setting names, else it reports it was cancelled. FB_USER is "id:FirstName" or
// "id:FirstName;friendId:Name,friendId:Name,..." (ids are numbers, as the game reads them). The Graph API calls the
// game makes ("/me", "/me/friends", "/?ids=...") answer from it with the fields asked; without a log-in they fail.
// A log-in is kept on the device across starts (see AccessToken) until LogOut.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized
        {
            get { return true; }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>FB_USER as (id, name) pairs, the user first and then the friends; null when it names nobody.</summary>
        internal static List<KeyValuePair<string, string>> User()
        {
            var people = (Environment.GetEnvironmentVariable("FB_USER") ?? string.Empty).Split(';', ',')
                .Where(person => person.Contains(':')).Select(person => person.Split(':', 2))
                .Select(pair => new KeyValuePair<string, string>(pair[0].Trim(), pair[1].Trim())).ToList();
            return people.Count > 0 ? people : null;
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            var user = User();
            if (user != null)
            {
                PlayerPrefs.SetString(AccessToken.PREF_KEY, user[0].Key);
            }
            if (callback != null)
            {
                callback(user == null
                    ? new FacebookResult("{\"cancelled\":true}", null)
                    : new FacebookResult(new JsonObject { ["user_id"] = user[0].Key }.ToJsonString(), null));
            }
        }

        public static void LogOut()
        {
            PlayerPrefs.SetString(AccessToken.PREF_KEY, string.Empty);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            JsonObject answer = IsLoggedIn ? Answer(query, User()) : null;
            if (callback != null)
            {
                callback(answer == null
                    ? new FacebookResult("{\"error\":{\"message\":\"not logged in or unknown path\"}}", "not logged in or unknown path")
                    : new FacebookResult(answer.ToJsonString(), null));
            }
        }

        /// <summary>"/me", "/me/friends" ({"data": [...]}) or "/?ids=a,b" ({"a": {...}} for the people FB_USER knows).</summary>
        static JsonObject Answer(string query, List<KeyValuePair<string, string>> people)
        {
            string[] parts = query.Split('?', 2);
            var parameters = (parts.Length > 1 ? parts[1] : string.Empty).Split('&').Select(pair => pair.Split('=', 2))
                .Where(pair => pair.Length == 2).GroupBy(pair => pair[0]).ToDictionary(pair => pair.Key, pair => pair.First()[1]);
            string[] fields = parameters.ContainsKey("fields") ? parameters["fields"].Split(',') : new[] { "id", "name" };
            switch (parts[0])
            {
                case "/me":
                    return Profile(people[0], fields);
                case "/me/friends":
                    return new JsonObject { ["data"] = new JsonArray(people.Skip(1).Select(friend => (JsonNode)Profile(friend, fields)).ToArray()) };
                case "/":
                    var answer = new JsonObject();
                    var ids = parameters.ContainsKey("ids") ? parameters["ids"].Split(',') : new string[0];
                    foreach (var person in people.Where(person => ids.Contains(person.Key) && !answer.ContainsKey(person.Key)))
                    {
                        answer[person.Key] = Profile(person, fields);
                    }
                    return answer;
                default:
                    return null;
            }
        }

        static JsonObject Profile(KeyValuePair<string, string> person, string[] fields)
        {
            var profile = new JsonObject();
            foreach (var field in fields.Select(field => field.Split('.', '{')[0]))
            {
                if (field == "id")
                {
                    profile["id"] = person.Key;
                }
                else if (field == "name" || field == "first_name")
                {
                    profile[field] = field == "name" ? person.Value : person.Value.Split(' ')[0];
                }
                else if (field == "picture")
                {
                    string url = string.Format("https://graph.facebook.com/{0}/picture?width=200&height=200", person.Key);
                    profile["picture"] = new JsonObject { ["data"] = new JsonObject { ["url"] = url } };
                }
            }
            return profile;
        }
    }
}
