// Stand-in for the game's server (there is none here): its data, one JSON file in persistentDataPath (or the file
// GAME_SERVER_STORE names, so that players with their own data folders share one server) holding the users with
// their saves, the friendships, the help requests, the promo codes (none unless put there) and the server's clock.
using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;

namespace GameServer
{
    public class ServerStore
    {
        public const string FILE_NAME = "server_store.json";

        /// <summary>Writes text as it is (no \u escapes of quotes or non-ASCII letters).</summary>
        public static readonly JsonSerializerOptions JSON = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        readonly JsonObject root;
        readonly string path;

        ServerStore(JsonObject root, string path)
        {
            this.root = root;
            this.path = path;
        }

        internal static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("GAME_SERVER_STORE") ?? Path.Combine(Application.persistentDataPath, FILE_NAME); }
        }

        public JsonArray Users { get { return (JsonArray)root["users"]; } }

        /// <summary>Rows {from, to, accepted}: a request from one user to another, a friendship once accepted.</summary>
        public JsonArray Friends { get { return (JsonArray)root["friends"]; } }

        /// <summary>Rows {in_user_id, out_user_id, help_type, help_id, help_sub_id, accepted}: out_user_id 0 while nobody helped.</summary>
        public JsonArray Helps { get { return (JsonArray)root["help_requests"]; } }

        /// <summary>Rows {code, reward: [{item_id, item_count}], limit, expires, used_by: [user ids]}; limit and expires 0 for none.</summary>
        public JsonArray PromoCodes { get { return (JsonArray)root["promo_codes"]; } }

        /// <summary>The latest server time a run has reached on this store.</summary>
        public long Clock
        {
            get { return Long(root["clock"]); }
            set { root["clock"] = value; }
        }

        public static ServerStore Load(string path = null)
        {
            path = path ?? FilePath;
            var root = File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) as JsonObject : null;
            root = root ?? new JsonObject();
            foreach (var name in new[] { "users", "friends", "help_requests", "promo_codes" })
            {
                if (!(root[name] is JsonArray))
                {
                    root[name] = new JsonArray();
                }
            }
            if (root["next_user_id"] == null)
            {
                root["next_user_id"] = 1L;
            }
            return new ServerStore(root, path);
        }

        public void Save()
        {
            File.WriteAllText(path, root.ToJsonString(new JsonSerializerOptions(JSON) { WriteIndented = true }));
        }

        public static long Long(JsonNode node)
        {
            long value;
            return node != null && long.TryParse(node.ToString(), out value) ? value : 0;
        }

        public static string Text(JsonNode node)
        {
            return node == null ? string.Empty : node.ToString();
        }

        public JsonObject FindUser(long id)
        {
            return Users.OfType<JsonObject>().FirstOrDefault(user => Long(user["id"]) == id);
        }

        public JsonObject FindUserByDevice(string device)
        {
            return Users.OfType<JsonObject>().FirstOrDefault(user => Text(user["device"]) == device);
        }

        public JsonObject FindUserByFacebook(string facebookId)
        {
            return Users.OfType<JsonObject>().FirstOrDefault(user => user["facebook_id"] != null && Text(user["facebook_id"]) == facebookId);
        }

        public JsonObject AddUser(string device)
        {
            long id = Long(root["next_user_id"]);
            root["next_user_id"] = id + 1;
            var user = new JsonObject
            {
                ["id"] = id,
                ["device"] = device,
                ["facebook_id"] = null,
                ["username"] = string.Empty,
                ["userpic"] = string.Empty,
                ["save"] = string.Empty,
                ["save_time"] = 0L,
                ["exp"] = 0L,
                ["money"] = 0L,
                ["diamonds"] = 0L,
                ["pay_sum"] = "0",
                ["last_visit"] = 0L,
            };
            Users.Add(user);
            return user;
        }

        /// <summary>A user as the friend and help lists show one.</summary>
        public static JsonObject UserInfo(JsonObject user)
        {
            return new JsonObject
            {
                ["id"] = Long(user["id"]),
                ["exp"] = Long(user["exp"]),
                ["facebook_id"] = user["facebook_id"] == null ? null : user["facebook_id"].DeepClone(),
                ["username"] = Text(user["username"]),
                ["userpic"] = Text(user["userpic"]),
            };
        }

        /// <summary>A facebook id as a number when it is one (the game reads it with JSONObject.i), else as text.</summary>
        public static JsonNode FacebookId(string facebookId)
        {
            long number;
            if (string.IsNullOrEmpty(facebookId))
            {
                return null;
            }
            return long.TryParse(facebookId, out number) ? JsonValue.Create(number) : JsonValue.Create(facebookId);
        }
    }
}
