// Stand-in for the game's server (there is none here): answers in process the requests ServerActions sends to
// the game-server URLs (see WebRequestRouter), from the ServerStore file. A player is known by the "device"
// parameter; the server time is the machine's unix time read at Install, or the clock the store kept from an earlier
// run if that is later, plus Time.realtimeSinceStartup, so it never goes back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.Networking;

namespace GameServer
{
    public static class Server
    {
        public const string OK = "ok";
        public const string NOT_FOUND = "not_found";

        public const int PROMO_WRONG = 0;
        public const int PROMO_ACTIVATED = 1;
        public const int PROMO_USED = 2;
        public const int PROMO_LIMIT = 3;
        public const int PROMO_EXPIRED = 4;

        static long _startTime;
        static string _storePath;

        /// <summary>Routes the game-server URLs to this stand-in; call once before the first scene.</summary>
        public static void Install()
        {
            _storePath = ServerStore.FilePath;
            long machineTime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            _startTime = Math.Max(machineTime, ServerStore.Load().Clock) - (long)Time.realtimeSinceStartup;
            WebRequestRouter.GameServer = Handle;
        }

        /// <summary>Ends the run (the host calls it as the program ends): the store keeps the clock for the next run.</summary>
        public static void Stop()
        {
            if (_storePath == null)
            {
                return;
            }
            var store = ServerStore.Load(_storePath);
            store.Clock = Math.Max(store.Clock, Now);
            store.Save();
            _storePath = null;
        }

        public static long Now
        {
            get { return _startTime + (long)Time.realtimeSinceStartup; }
        }

        static (long code, string text) Handle(string method, string url, Dictionary<string, string> form)
        {
            var parameters = method == "POST" ? form : ParseQuery(url);
            var store = ServerStore.Load();
            string answer = Answer(Param(parameters, "action"), parameters, store);
            store.Clock = Math.Max(store.Clock, Now);
            store.Save();
            return (200, answer);
        }

        /// <summary>Query pairs as the game writes them: values percent-decoded, the first of a repeated name kept.</summary>
        static Dictionary<string, string> ParseQuery(string url)
        {
            var parameters = new Dictionary<string, string>();
            int start = url.IndexOf('?');
            if (start < 0)
            {
                return parameters;
            }
            foreach (var pair in url.Substring(start + 1).Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals < 0)
                {
                    parameters.TryAdd(pair, string.Empty);
                }
                else
                {
                    parameters.TryAdd(pair.Substring(0, equals), Uri.UnescapeDataString(pair.Substring(equals + 1)));
                }
            }
            return parameters;
        }

        public static string Param(Dictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) && value != null ? value : string.Empty;
        }

        public static long LongParam(Dictionary<string, string> parameters, string name)
        {
            long value;
            return long.TryParse(Param(parameters, name), out value) ? value : 0;
        }

        static string Answer(string action, Dictionary<string, string> parameters, ServerStore store)
        {
            if (action == "get_versions")
            {
                return new JsonObject { ["serverTime"] = Now }.ToJsonString(ServerStore.JSON);
            }

            string device = Param(parameters, "device");
            if (device.Length == 0)
            {
                return ServerActions.SERVER_FAIL_MESSAGE;
            }
            var me = store.FindUserByDevice(device) ?? store.AddUser(device);
            me["last_visit"] = Now;
            foreach (var progress in new[] { "exp", "money", "diamonds" })
            {
                if (parameters.ContainsKey(progress))
                {
                    me[progress] = LongParam(parameters, progress);
                }
            }
            if (parameters.ContainsKey("pay_sum"))
            {
                me["pay_sum"] = Param(parameters, "pay_sum");
            }

            switch (action)
            {
                case "get_configuration":
                    return new JsonObject
                    {
                        ["user_id"] = ServerStore.Long(me["id"]),
                        ["facebook_id"] = me["facebook_id"] == null ? null : me["facebook_id"].DeepClone(),
                    }.ToJsonString(ServerStore.JSON);
                case "save_state":
                    me["save"] = Param(parameters, "state");
                    me["sys_info"] = Param(parameters, "sys_info");
                    me["save_time"] = Now;
                    return OK;
                case "delete_save":
                    me["save"] = string.Empty;
                    return OK;
                case "pick_save":
                    return PickSave(parameters, me, store);
                case "set_facebook_id":
                    return SetFacebookId(Param(parameters, "facebook_id"), me, store);
                case "activate_promo":
                    return ActivatePromo(Param(parameters, "promo_code"), me, store);
                case "get_user_location":
                    var friend = store.FindUser(LongParam(parameters, "friend_id"));
                    return friend == null ? string.Empty : ServerStore.Text(friend["save"]);
                default:
                    return ServerSocial.Answer(action, parameters, me, store);
            }
        }

        /// <summary>
        /// The save named by its device becomes this device's (the device's former user keeps no device), takes
        /// the facebook id, name and picture when sent, and is answered.
        /// </summary>
        static string PickSave(Dictionary<string, string> parameters, JsonObject me, ServerStore store)
        {
            var picked = store.FindUserByDevice(Param(parameters, "save_name"));
            if (picked == null)
            {
                return NOT_FOUND;
            }
            if (picked != me)
            {
                picked["device"] = ServerStore.Text(me["device"]);
                me["device"] = string.Empty;
            }
            string facebookId = Param(parameters, "facebook_id");
            if (facebookId.Length > 0)
            {
                SetFacebookOwner(facebookId, picked, store);
                picked["username"] = Param(parameters, "username");
                picked["userpic"] = Param(parameters, "userpic");
            }
            return ServerStore.Text(picked["save"]);
        }

        /// <summary>
        /// "ok" and the id is linked when no other user with a save holds it; else the two saves to choose
        /// from: {"saves": [this device's, the facebook one's]}, each {save_name, id, exp, money, diamonds,
        /// save_time}, save_name being what PickSave takes.
        /// </summary>
        static string SetFacebookId(string facebookId, JsonObject me, ServerStore store)
        {
            if (facebookId.Length == 0)
            {
                return ServerActions.SERVER_FAIL_MESSAGE;
            }
            var holder = store.FindUserByFacebook(facebookId);
            if (holder != null && holder != me && ServerStore.Text(holder["save"]).Length > 0)
            {
                return new JsonObject { ["saves"] = new JsonArray(SaveSummary(me), SaveSummary(holder)) }.ToJsonString(ServerStore.JSON);
            }
            SetFacebookOwner(facebookId, me, store);
            return OK;
        }

        static void SetFacebookOwner(string facebookId, JsonObject owner, ServerStore store)
        {
            foreach (var user in store.Users.OfType<JsonObject>())
            {
                if (user != owner && user["facebook_id"] != null && ServerStore.Text(user["facebook_id"]) == facebookId)
                {
                    user["facebook_id"] = null;
                }
            }
            owner["facebook_id"] = ServerStore.FacebookId(facebookId);
        }

        static JsonObject SaveSummary(JsonObject user)
        {
            return new JsonObject
            {
                ["save_name"] = ServerStore.Text(user["device"]),
                ["id"] = ServerStore.Long(user["id"]),
                ["exp"] = ServerStore.Long(user["exp"]),
                ["money"] = ServerStore.Long(user["money"]),
                ["diamonds"] = ServerStore.Long(user["diamonds"]),
                ["save_time"] = ServerStore.Long(user["save_time"]),
            };
        }

        /// <summary>A PromoCodeAnswer: {status, reward}; the reward only with PROMO_ACTIVATED.</summary>
        static string ActivatePromo(string code, JsonObject me, ServerStore store)
        {
            var promo = store.PromoCodes.OfType<JsonObject>().FirstOrDefault(p => ServerStore.Text(p["code"]) == code);
            int status;
            long myId = ServerStore.Long(me["id"]);
            var usedBy = promo == null ? null : promo["used_by"] as JsonArray;
            if (promo == null || code.Length == 0)
            {
                status = PROMO_WRONG;
            }
            else if (usedBy != null && usedBy.Any(id => ServerStore.Long(id) == myId))
            {
                status = PROMO_USED;
            }
            else if (ServerStore.Long(promo["expires"]) > 0 && Now > ServerStore.Long(promo["expires"]))
            {
                status = PROMO_EXPIRED;
            }
            else if (ServerStore.Long(promo["limit"]) > 0 && usedBy != null && usedBy.Count >= ServerStore.Long(promo["limit"]))
            {
                status = PROMO_LIMIT;
            }
            else
            {
                status = PROMO_ACTIVATED;
                if (usedBy == null)
                {
                    usedBy = new JsonArray();
                    promo["used_by"] = usedBy;
                }
                usedBy.Add(myId);
            }
            var reward = status == PROMO_ACTIVATED && promo["reward"] is JsonArray ? promo["reward"].DeepClone() : new JsonArray();
            return new JsonObject { ["status"] = status, ["reward"] = reward }.ToJsonString(ServerStore.JSON);
        }
    }
}
