// Stand-in for the game's server (there is none here): the friend and help-request actions of Server, on the
// ServerStore rows. In the lists every entry is the other user's info ({id, exp, facebook_id, username,
// userpic}) with the help row's fields added; a request nobody has helped yet has id 0.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class ServerSocial
    {
        const int RANDOM_FRIENDS_COUNT = 5;

        public static string Answer(string action, Dictionary<string, string> parameters, JsonObject me, ServerStore store)
        {
            long myId = ServerStore.Long(me["id"]);
            long friendId = Server.LongParam(parameters, "friend_id");
            switch (action)
            {
                case "get_friends":
                    return GetFriends(Server.Param(parameters, "friends_ids"), myId, store);
                case "add_friend":
                    return AddFriend(myId, friendId, store);
                case "remove_friend":
                    RemoveRows(store.Friends, row => Between(row, myId, friendId));
                    return Server.OK;
                case "get_help_requests":
                    return GetHelpRequests(Server.Param(parameters, "user_ids"), myId, store);
            }

            string type = Server.Param(parameters, "object_type");
            long objectId = Server.LongParam(parameters, "object_id");
            long subId = Server.LongParam(parameters, "object_sub_id");
            System.Func<JsonObject, long, bool> isHelp = (row, owner) => ServerStore.Long(row["in_user_id"]) == owner
                && ServerStore.Text(row["help_type"]) == type && ServerStore.Long(row["help_id"]) == objectId && ServerStore.Long(row["help_sub_id"]) == subId;
            JsonObject help;
            switch (action)
            {
                case "request_help":
                    if (!store.Helps.OfType<JsonObject>().Any(row => isHelp(row, myId)))
                    {
                        store.Helps.Add(new JsonObject
                        {
                            ["in_user_id"] = myId,
                            ["out_user_id"] = 0L,
                            ["help_type"] = type,
                            ["help_id"] = objectId,
                            ["help_sub_id"] = subId,
                            ["accepted"] = 0,
                        });
                    }
                    return Server.OK;
                case "help_user":
                    help = store.Helps.OfType<JsonObject>().FirstOrDefault(row => isHelp(row, friendId) && ServerStore.Long(row["out_user_id"]) == 0);
                    if (help == null || friendId == myId)
                    {
                        return Server.NOT_FOUND;
                    }
                    help["out_user_id"] = myId;
                    return Server.OK;
                case "accept_user_help":
                    help = store.Helps.OfType<JsonObject>().FirstOrDefault(row => isHelp(row, myId) && ServerStore.Long(row["out_user_id"]) == friendId && friendId != 0);
                    if (help == null)
                    {
                        return Server.NOT_FOUND;
                    }
                    help["accepted"] = 1;
                    return Server.OK;
                case "remove_user_help":
                    RemoveRows(store.Helps, row => isHelp(row, myId));
                    return Server.OK;
                case "take_help_reward":
                    int removed = RemoveRows(store.Helps, row => isHelp(row, friendId) && ServerStore.Long(row["out_user_id"]) == myId && ServerStore.Long(row["accepted"]) == 1);
                    return removed > 0 ? Server.OK : Server.NOT_FOUND;
                default:
                    return ServerActions.SERVER_FAIL_MESSAGE;
            }
        }

        static bool Between(JsonObject row, long a, long b)
        {
            long from = ServerStore.Long(row["from"]);
            long to = ServerStore.Long(row["to"]);
            return (from == a && to == b) || (from == b && to == a);
        }

        static int RemoveRows(JsonArray rows, System.Func<JsonObject, bool> match)
        {
            var matching = rows.OfType<JsonObject>().Where(match).ToList();
            foreach (var row in matching)
            {
                rows.Remove(row);
            }
            return matching.Count;
        }

        /// <summary>A request to a user who asked me first makes us friends; otherwise my request waits for them.</summary>
        static string AddFriend(long myId, long friendId, ServerStore store)
        {
            if (friendId == myId || store.FindUser(friendId) == null)
            {
                return Server.NOT_FOUND;
            }
            var row = store.Friends.OfType<JsonObject>().FirstOrDefault(r => Between(r, myId, friendId));
            if (row == null)
            {
                store.Friends.Add(new JsonObject { ["from"] = myId, ["to"] = friendId, ["accepted"] = false });
            }
            else if (ServerStore.Long(row["to"]) == myId)
            {
                row["accepted"] = true;
            }
            return Server.OK;
        }

        /// <summary>
        /// user_friends: accepted friends and the users with one of the given facebook ids; out_requests and
        /// in_requests: the waiting requests from and to me; random_friends: the users last seen with a save
        /// who are none of those.
        /// </summary>
        static string GetFriends(string facebookIds, long myId, ServerStore store)
        {
            var facebookFriends = new HashSet<string>(facebookIds.Split(',').Where(id => id.Length > 0));
            var friends = new HashSet<long>();
            var outRequests = new HashSet<long>();
            var inRequests = new HashSet<long>();
            foreach (var row in store.Friends.OfType<JsonObject>())
            {
                long from = ServerStore.Long(row["from"]);
                long to = ServerStore.Long(row["to"]);
                bool accepted = ServerStore.Text(row["accepted"]) == "true";
                if (from == myId)
                {
                    (accepted ? friends : outRequests).Add(to);
                }
                else if (to == myId)
                {
                    (accepted ? friends : inRequests).Add(from);
                }
            }
            var others = store.Users.OfType<JsonObject>().Where(user => ServerStore.Long(user["id"]) != myId).ToList();
            foreach (var user in others)
            {
                if (user["facebook_id"] != null && facebookFriends.Contains(ServerStore.Text(user["facebook_id"])))
                {
                    friends.Add(ServerStore.Long(user["id"]));
                }
            }
            outRequests.ExceptWith(friends);
            inRequests.ExceptWith(friends);
            var random = others.Where(user =>
                {
                    long id = ServerStore.Long(user["id"]);
                    return ServerStore.Text(user["save"]).Length > 0 && !friends.Contains(id) && !outRequests.Contains(id) && !inRequests.Contains(id);
                })
                .OrderByDescending(user => ServerStore.Long(user["last_visit"])).Take(RANDOM_FRIENDS_COUNT);
            return new JsonObject
            {
                ["user_friends"] = UserList(others.Where(user => friends.Contains(ServerStore.Long(user["id"])))),
                ["random_friends"] = UserList(random),
                ["out_requests"] = UserList(others.Where(user => outRequests.Contains(ServerStore.Long(user["id"])))),
                ["in_requests"] = UserList(others.Where(user => inRequests.Contains(ServerStore.Long(user["id"])))),
            }.ToJsonString(ServerStore.JSON);
        }

        static JsonArray UserList(IEnumerable<JsonObject> users)
        {
            return new JsonArray(users.Select(user => (JsonNode)ServerStore.UserInfo(user)).ToArray());
        }

        /// <summary>
        /// my_help_requests: mine nobody helped yet; helps_to_me: mine a friend helped that I have not accepted
        /// (entry of the helper); friend_help_requests: those of the given users nobody helped yet (entry of the
        /// asker); help_rewards: helps of mine that were accepted, whose reward I have not taken (entry of the asker).
        /// </summary>
        static string GetHelpRequests(string userIds, long myId, ServerStore store)
        {
            var askers = new HashSet<long>(userIds.Split(',').Select(id => { long value; return long.TryParse(id, out value) ? value : 0; }).Where(id => id != 0));
            var rows = store.Helps.OfType<JsonObject>().ToList();
            System.Func<JsonObject, string, bool> withUser = (row, key) => store.FindUser(ServerStore.Long(row[key])) != null;
            return new JsonObject
            {
                ["my_help_requests"] = HelpList(rows.Where(row => ServerStore.Long(row["in_user_id"]) == myId && ServerStore.Long(row["out_user_id"]) == 0), null, store),
                ["helps_to_me"] = HelpList(rows.Where(row => ServerStore.Long(row["in_user_id"]) == myId && ServerStore.Long(row["out_user_id"]) != 0
                    && ServerStore.Long(row["accepted"]) == 0 && withUser(row, "out_user_id")), "out_user_id", store),
                ["friend_help_requests"] = HelpList(rows.Where(row => askers.Contains(ServerStore.Long(row["in_user_id"])) && ServerStore.Long(row["out_user_id"]) == 0
                    && withUser(row, "in_user_id")), "in_user_id", store),
                ["help_rewards"] = HelpList(rows.Where(row => ServerStore.Long(row["out_user_id"]) == myId && ServerStore.Long(row["accepted"]) == 1
                    && withUser(row, "in_user_id")), "in_user_id", store),
            }.ToJsonString(ServerStore.JSON);
        }

        static JsonArray HelpList(IEnumerable<JsonObject> rows, string otherKey, ServerStore store)
        {
            var list = new JsonArray();
            foreach (var row in rows)
            {
                var entry = otherKey == null ? new JsonObject { ["id"] = 0L } : ServerStore.UserInfo(store.FindUser(ServerStore.Long(row[otherKey])));
                foreach (var field in row)
                {
                    entry[field.Key] = field.Value.DeepClone();
                }
                list.Add(entry);
            }
            return list;
        }
    }
}
