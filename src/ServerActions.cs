/*
 * Client for a game server, where all traffic passes through one FIFO queue with at most one
 * request in flight. Each public action method packs its arguments into a RequestObject and hands
 * it to Add. TryToSend dequeues the next request, and SendRequest dispatches it to a GET coroutine
 * that builds an escaped query string or to a POST coroutine that builds a WWWForm. Both
 * coroutines first append the shared default parameters unless they are already present.
 * HandleResponse retries certain network errors on the last request for a short window and throws
 * for every other failure; on success it runs the callback, then sends the next queued request.
 * The target server is selected by an integer stored in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using System;
using Facebook.Unity;
using System.Globalization;

public class ServerActions : MonoBehaviour
{
    /// <summary>
    /// While true, SendSaveToServer returns without queuing anything, so the save is dropped and
    /// its callback never runs.
    /// </summary>
    public bool sendSavePaused;

    /// <summary>
    /// PlayerPrefs key whose integer value chooses the base URL in GetServerMainUrl.
    /// </summary>
    public const string PREF_KEY = "SuperFarm/Servers/ServerId";

    //prod
    public const string SERVER_1_NAME = "https://api.farm-game.example/mobile_one/";
    public const string SERVER_2_NAME = "https://api.farm-game.example/mobile_two/";
    public const string SERVER_TEST_NAME = "https://api.farm-game.example/mobile_test/";

    /// <summary>
    /// A response body exactly equal to this string counts as a failure even when there is no
    /// transport error.
    /// </summary>
    public const string SERVER_FAIL_MESSAGE = "fail";
    /// <summary>
    /// The age of sendTime, in GetUnityTime units, beyond which "Cannot connect to destination
    /// host" is reported as a timeout.
    /// </summary>
    public const int RESPONSE_TIMEOUT = 10;
    /// <summary>
    /// Delay passed to Invoke before ResendLastOne runs.
    /// </summary>
    public const float RESEND_INTERVAL = 0.3f;
    /// <summary>
    /// Window, measured from firstResendTime, during which retryable errors are resent instead of
    /// thrown.
    /// </summary>
    public const int TRY_RESEND_DURATION = 5;

    public DownloadHandler downloadHandler;
    /// <summary>
    /// Filled from GetUnityTime by the first send while it is zero; the timeout classification
    /// measures from this value.
    /// </summary>
    public int sendTime;

    /// <summary>
    /// True while a request is in flight or a retry is pending; while it is set, TryToSend leaves
    /// the queue alone.
    /// </summary>
    private bool waitForResponse;
    private Queue<RequestObject> requestQueue = new Queue<RequestObject>();
    /// <summary>
    /// The request most recently taken from the queue, which is the one ResendLastOne sends again.
    /// </summary>
    private RequestObject lastRequest;
    /// <summary>
    /// Time of the first failure in the current retry series; zero means no series is running.
    /// </summary>
    private int firstResendTime;

    public static string GetServerMainUrl()
    {
        // Values 1, 2 and 3 choose a server, and any other value, including the default 0, falls
        // back to server 1.
        int serverId = PlayerPrefs.GetInt(PREF_KEY, 0);
        if (serverId == 1)
        {
            return SERVER_1_NAME;
        }
        else if (serverId == 2)
        {
            return SERVER_2_NAME;
        }
        else if (serverId == 3)
        {
            return SERVER_TEST_NAME;
        }

        return SERVER_1_NAME;
    }

    /// <summary>
    /// This method and the next three send the same four friend/object parameters and differ only
    /// in the action name.
    /// </summary>
    public void AcceptReward(string friend_id, string object_type, string object_id, string object_sub_id, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friend_id),
            new KeyValuePair<string, string>("object_type", object_type),
            new KeyValuePair<string, string>("object_id", object_id),
            new KeyValuePair<string, string>("object_sub_id", object_sub_id)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "take_help_reward", parameters, callback);
        Add(request);
    }

    public void RemoveHelp(string friend_id, string object_type, string object_id, string object_sub_id, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friend_id),
            new KeyValuePair<string, string>("object_type", object_type),
            new KeyValuePair<string, string>("object_id", object_id),
            new KeyValuePair<string, string>("object_sub_id", object_sub_id)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "remove_user_help", parameters, callback);
        Add(request);
    }

    public void AcceptHelp(string friend_id, string object_type, string object_id, string object_sub_id, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friend_id),
            new KeyValuePair<string, string>("object_type", object_type),
            new KeyValuePair<string, string>("object_id", object_id),
            new KeyValuePair<string, string>("object_sub_id", object_sub_id)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "accept_user_help", parameters, callback);
        Add(request);
    }

    public void HelpUser(string friend_id, string object_type, string object_id, string object_sub_id, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friend_id),
            new KeyValuePair<string, string>("object_type", object_type),
            new KeyValuePair<string, string>("object_id", object_id),
            new KeyValuePair<string, string>("object_sub_id", object_sub_id)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "help_user", parameters, callback);
        Add(request);
    }

    /// <summary>
    /// Unlike the help methods above, this one has no friend_id, because the request concerns the
    /// current user's own object.
    /// </summary>
    public void RequestHelp(string object_type, string object_id, string object_sub_id, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("object_type", object_type),
            new KeyValuePair<string, string>("object_id", object_id),
            new KeyValuePair<string, string>("object_sub_id", object_sub_id)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "request_help", parameters, callback);
        Add(request);
    }

    /// <summary>
    /// userIds is sent as a single value, so its list format is up to the caller.
    /// </summary>
    public void GetHelpRequests(string userIds, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("user_ids", userIds)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "get_help_requests", parameters, callback);
        Add(request);
    }

    public void GetUserLocation(string friendId, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friendId)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "get_user_location", parameters, callback);
        Add(request);
    }

    public void AddFriend(string friendId, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friendId),
        };

        RequestObject request = new RequestObject(RequestObject.GET, "add_friend", parameters, callback);
        Add(request);
    }

    public void RemoveFriend(string friendId, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friend_id", friendId),
        };

        RequestObject request = new RequestObject(RequestObject.GET, "remove_friend", parameters, callback);
        Add(request);
    }

    public void GetFriendsInformation(string friendsIds, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("friends_ids", friendsIds),
        };

        RequestObject request = new RequestObject(RequestObject.GET, "get_friends", parameters, callback);
        Add(request);
    }

    public void SetFacebookId(string facebookId, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("facebook_id", facebookId)
        };

        RequestObject request = new RequestObject(RequestObject.GET, "set_facebook_id", parameters, callback);
        Add(request);
    }

    public void PickSave(string saveName, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("save_name", saveName)
        };

        // Facebook identity, name and a Graph picture URL built from the user id are added only
        // when the SDK is initialized and logged in.
        if (FB.IsInitialized && FB.IsLoggedIn)
        {
            parameters.Add(new KeyValuePair<string, string>("facebook_id", AccessToken.CurrentAccessToken.UserId));
            parameters.Add(new KeyValuePair<string, string>("username", FacebookHelpers.UserName));
            parameters.Add(new KeyValuePair<string, string>("userpic", String.Format("https://graph.facebook.com/{0}/picture?width=200&height=200", AccessToken.CurrentAccessToken.UserId)));
        }

        RequestObject request = new RequestObject(RequestObject.GET, "pick_save", parameters, callback);
        Add(request);
    }

    public void GetVersions(Action<DownloadHandler> callback)
    {
        // A null parameter list is valid here; the send coroutine replaces it with the default
        // parameters.
        RequestObject request = new RequestObject(RequestObject.GET, "get_versions", null, callback);
        Add(request);
    }

    public void GetStartInformation(Action<DownloadHandler> callback)
    {
        RequestObject request = new RequestObject(RequestObject.GET, "get_configuration", null, callback);
        Add(request);
    }

    public void SendSaveToServer(string savedState, Action<DownloadHandler> callback)
    {
        if (sendSavePaused)
        {
            return;
        }

        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
        parameters.Add(new KeyValuePair<string, string>("state", savedState));
        // System info is serialized with JsonUtility and travels as one form field alongside the
        // state.
        parameters.Add(new KeyValuePair<string, string>("sys_info", JsonUtility.ToJson(GameManager.instance.gameState.systemInfo)));

        RequestObject request = new RequestObject(RequestObject.POST, "save_state", parameters, callback);
        Add(request);
    }

    public void ActivatePromo(string code, Action<DownloadHandler> callback)
    {
        List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("promo_code", code),
        };

        RequestObject request = new RequestObject(RequestObject.GET, "activate_promo", parameters, callback);
        Add(request);
    }

    // add request in queue
    private void Add(RequestObject request)
    {
        // If a request is already in flight, this one waits in the queue until HandleResponse
        // calls TryToSend after a success.
        requestQueue.Enqueue(request);
        TryToSend();
    }

    public void ResendLastOne()
    { 
        // Nothing has been dequeued yet, so there is nothing to resend.
        if (lastRequest == null)
        {
            return;
        }

        // The resend bypasses the queue and reuses the same RequestObject, whose list already
        // holds the defaults from the first attempt.
        SendRequest(lastRequest, isResended: true);
    }

    // take first request from queue and send it to server
    public void TryToSend()
    {
        if (requestQueue.Count == 0 || waitForResponse)
        {
            return;
        }

        RequestObject request = requestQueue.Dequeue();
        // Recorded before sending so that a retry triggered by HandleResponse can find this
        // request.
        lastRequest = request;
        SendRequest(request);
    }

    // send different requests with different methods: GET or POST 
    private void SendRequest(RequestObject request, bool isResended = false)
    {
        // A requestType other than GET or POST starts no coroutine and leaves the request unsent.
        switch (request.requestType)
        {
            case RequestObject.GET:
                StartCoroutine(SendGetRequest(request.name, request.parameters, request.callback, isResended));
                break;
            case RequestObject.POST:
                StartCoroutine(SendPostRequest(request.name, request.parameters, request.callback, isResended));
                break;
        }
    }

    protected IEnumerator SendGetRequest(string actionName, List<KeyValuePair<string, string>> parameters, Action<DownloadHandler> callback, bool isResended = false)
    {
        string getterString = GetServerMainUrl();

        // AddRange and Add modify the request's own list, so on a resend HasDefaultParams finds
        // device/version and nothing is appended twice; a null list is replaced only locally, so
        // its defaults are rebuilt on each attempt.
        if (!HasDefaultParams(parameters))
        {
            if (parameters == null)
            {
                parameters = getDefaultParams();
            }
            else
            {
                parameters.AddRange(getDefaultParams());
            }

            // action
            parameters.Add(new KeyValuePair<string, string>("action", actionName));
        }

        // The first pair gets "?" because the URL still equals the base address, and every later
        // pair gets "&". Values are escaped for the URL.
        foreach (var parameter in parameters)
        {
            getterString += (getterString == GetServerMainUrl() ? "?" : "&");
            getterString += String.Format("{0}={1}", parameter.Key, Uri.EscapeDataString(parameter.Value ?? String.Empty));
        }

        // sendTime is filled only while it is zero.
        if (sendTime == 0)
        {
            sendTime = Helpers.GetUnityTime();
        }

        using UnityWebRequest www = UnityWebRequest.Get(getterString);
        // Set before yielding, so requests added while this one is pending are only queued.
        waitForResponse = true;

        yield return www.Send();

        HandleResponse(www, callback, isResended);
    }

    protected IEnumerator SendPostRequest(string actionName, List<KeyValuePair<string, string>> parameters, Action<DownloadHandler> callback, bool isResended = false)
    {
        if (!HasDefaultParams(parameters))
        {
            if (parameters == null)
            {
                parameters = getDefaultParams();
            }
            else
            {
                parameters.AddRange(getDefaultParams());
            }
        }

        WWWForm form = new WWWForm();
        // Action is written to the form rather than the parameter list, so resends do not
        // accumulate extra action entries.
        form.AddField("action", actionName);
        foreach (var parameter in parameters)
        {
            form.AddField(parameter.Key, parameter.Value);
        }

        if (sendTime == 0)
        {
            sendTime = Helpers.GetUnityTime();
        }

        using UnityWebRequest www = UnityWebRequest.Post(GetServerMainUrl(), form);
        waitForResponse = true;

        yield return www.Send();

        HandleResponse(www, callback, isResended);
    }

    private void HandleResponse(UnityWebRequest www, Action<DownloadHandler> callback, bool isResended = false)
    {
        // Failure means either a transport error or a body that equals SERVER_FAIL_MESSAGE; on
        // failure the callback is never called.
        if (www.isError || www.downloadHandler.text == ServerActions.SERVER_FAIL_MESSAGE)
        {
            // This is cleared before throwing; a retry sets it again, so the queue waits for the
            // resend. After a throw the queue stays idle until the next Add or TryToSend.
            waitForResponse = false;

            if (firstResendTime == 0)
            {
                firstResendTime = Helpers.GetCurrentTime();
            }

            // Only these four errors are retried. For example, if the first failure happens at
            // time 100, resends every 0.3 continue while now minus 100 is under 5, and at 105 the
            // code falls through to throwing.
            if (www.error == "Cannot resolve destination host" || www.error == "Unknown Error" || www.error == "Cannot connect to destination host" || www.error == "No Internet Connection")
            {
                if (Helpers.GetCurrentTime() - firstResendTime < TRY_RESEND_DURATION)
                {
                    waitForResponse = true;
                    Invoke("ResendLastOne", RESEND_INTERVAL);
                    return;
                }
            }

            // Cleared so that the next failure starts a fresh retry window.
            firstResendTime = 0;

            Debug.Log("CRASH");

            // Checks run in order, so "Unknown Error" and the unresolved-host errors are thrown
            // here once their retry window has run out.
            if (www.error == "Unknown Error")
            {
                throw new System.Exception("Unknown Error");
            }

            if (www.error == "Cannot resolve destination host" || www.error == "No Internet Connection")
            {
                throw new System.Exception("Cannot resolve destination host"); //нет интернета
            }

            // "Cannot connect" becomes a timeout only if more than RESPONSE_TIMEOUT has passed
            // since sendTime; otherwise it reaches the generic exception below.
            if (www.error == "Request timeout" || (www.error == "Cannot connect to destination host" && Helpers.GetUnityTime() - sendTime > RESPONSE_TIMEOUT))
            {
                throw new System.Exception("Response timeout");
            }

            // Reached when there was no transport error but the body was the fail marker.
            if (www.downloadHandler.text == ServerActions.SERVER_FAIL_MESSAGE)
            {
                throw new System.Exception("Server failed");
            }

            if (www.error == "Failed to receive data")
            {
                throw new System.Exception("Failed to receive data");
            }

            Debug.Log("_CRASH UNCAUGHT " + www.error);

            throw new System.Exception("No such error among processable");


        }

        firstResendTime = 0;

        // The callback runs while waitForResponse is still true, so requests it adds are only
        // queued and are then picked up by the TryToSend below.
        callback(www.downloadHandler);

        waitForResponse = false;
        TryToSend(); // try to send next request in queue
    }

    /// <summary>
    /// Either a device or a version key counts as having defaults, so a list that already holds
    /// either key gets no defaults and, for GET, no action pair.
    /// </summary>
    private static bool HasDefaultParams(List<KeyValuePair<string, string>> inputParameters)
    {
        if (inputParameters == null)
        {
            return false;
        }

        foreach (var entry in inputParameters)
        {
            string key = entry.Key;
            if ((key == "device") || (key == "version"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Callers here use the no-argument form, which always builds a new list.
    /// </summary>
    private static List<KeyValuePair<string, string>> getDefaultParams(List<KeyValuePair<string, string>> inputParameters = null)
    {
        List<KeyValuePair<string, string>> parameters = inputParameters ?? new List<KeyValuePair<string, string>>();

        //device id
        parameters.Add(new KeyValuePair<string, string>("device", DeviceIdentifier.DeviceId));

        //versions
        parameters.Add(new KeyValuePair<string, string>("version", Constants.versionNumber.ToString()));

        //Genuine
        parameters.Add(new KeyValuePair<string, string>("genuine",
                Application.genuineCheckAvailable
                    ? (Application.genuine ? "1" : "0")
                    : "-1"));

        // facebook_id is included only when the SDK is logged in and the game state says the id
        // has already been set.
        if (FB.IsInitialized && FB.IsLoggedIn
            && GameManager.instance != null
            && GameManager.instance.alwaysMyGameState != null
            && GameManager.instance.alwaysMyGameState.FacebookIdIsSet)
        {
            parameters.Add(new KeyValuePair<string, string>("facebook_id", AccessToken.CurrentAccessToken.UserId));
        }

        // Balances are sent only after the state has loaded; InvariantCulture keeps formatting
        // stable, so a pay sum of 4.99 is sent as "4.99" and never "4,99".
        if (GameManager.instance != null
            && GameManager.instance.alwaysMyGameState != null
            && GameManager.instance.alwaysMyGameState.isLoaded)
        {
            //Платежная сумма
            parameters.Add(new KeyValuePair<string, string>("pay_sum",
                GameManager.instance.alwaysMyGameState.PaySum.ToString(CultureInfo.InvariantCulture)));

            //exp
            parameters.Add(new KeyValuePair<string, string>("exp",
                GameManager.instance.alwaysMyGameState.getItemCount(Constants.EXP_ID).ToString(CultureInfo.InvariantCulture)));

            //money
            parameters.Add(new KeyValuePair<string, string>("money",
                GameManager.instance.alwaysMyGameState.getItemCount(Constants.COINS_ID).ToString(CultureInfo.InvariantCulture)));

            //diamonds
            parameters.Add(new KeyValuePair<string, string>("diamonds",
                GameManager.instance.alwaysMyGameState.getItemCount(Constants.DIAMOND_ID).ToString(CultureInfo.InvariantCulture)));
        }

        return parameters;
    }

    /// <summary>
    /// Queue entry; the constructor stores the caller's parameter list by reference, which is why
    /// the send coroutines' in-place additions persist across resends.
    /// </summary>
    public class RequestObject
    {
        /// <summary>
        /// Codes matched by the switch in SendRequest.
        /// </summary>
        public const int GET = 0x01;
        public const int POST = 0x02;

        public int requestType;
        public string name;
        public List<KeyValuePair<string, string>> parameters;
        public Action<DownloadHandler> callback;

        public RequestObject(int requestType, string name, List<KeyValuePair<string, string>> parameters, Action<DownloadHandler> callback)
        {
            this.requestType = requestType;
            this.name = name;
            this.parameters = parameters;
            this.callback = callback;
        }
    }
}
