/*
 * Keeps one game controller alive across scenes: it loads the player's GameState by choosing
 * between the local save and the server save, autosaves it, refreshes friends, help requests and
 * Facebook profile data from the server, and schedules local notifications when the app pauses or
 * quits. It also acts as the Unity IAP store listener. It builds the product catalog, restores
 * subscriptions from receipts, and grants item packs only after IAPvalidator approves a Google
 * Play receipt. The shared state is gameState, which points at a neighbour's farm while visiting,
 * while myGameStateAtFriend holds the player's own state, plus flags such as InitializationIsDone
 * and wasError that gate saving and per-frame checks. The required order is Awake, which loads the
 * state and prefabs, then Start, which sets IsReady and calls CheckReady, which runs OnReady once
 * the location or dungeon and the GUI all report ready.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Fabric.Crashlytics;
using ChartboostSDK;
using UnityEngine.Networking;
using System.Linq;
using DG.Tweening;
using System.Text.RegularExpressions;
using System;
using SmartLocalization;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Facebook.Unity;
using TutorialSystem;

public class GameManager : MonoBehaviour, IStoreListener
{
		/// <summary>
		/// Set by the first Awake; any later copy destroys itself, so every caller of
		/// GameManager.instance reaches the object created first.
		/// </summary>
		public static GameManager instance = null;
		public static int ServerTime = 0;
		public static int UnityTimeCorrection = 0;
		/// <summary>
		/// Gates the corner-tap cheat sequence at the end of Update, which runs only when this
		/// value equals the fixed string compared there.
		/// </summary>
		public static string Hash = string.Empty;

		/// <summary>
		/// Raised from OnApplicationPause when the app resumes, before the blocking version
		/// request.
		/// </summary>
		public event Action OnAppResurrectedEvent;

		/// <summary>
		/// The five NOTIFICATION_DAY_n / NOTIFICATION_DAY_n_HOURS pairs give days ahead of server
		/// time and the hour of that day for the return reminders in CreateNotifications; for
		/// example, DAY_2 = 3 with HOURS = 15 means three days from now at 15:00.
		/// </summary>
		public const int ITEM_GOLD_ID = ItemConfiguration.ITEM_MONEY;
		public const int NOTIFICATION_DAY_1 = 1;
		public const int NOTIFICATION_DAY_1_HOURS = 20;
		public const int NOTIFICATION_DAY_2 = 3;
		public const int NOTIFICATION_DAY_2_HOURS = 15;
		public const int NOTIFICATION_DAY_3 = 7;
		public const int NOTIFICATION_DAY_3_HOURS = 22;
		public const int NOTIFICATION_DAY_4 = 14;
		public const int NOTIFICATION_DAY_4_HOURS = 20;
		public const int NOTIFICATION_DAY_5 = 30;
		public const int NOTIFICATION_DAY_5_HOURS = 20;
		private const string DUNGEON_SCENE = "Dungeon";
		private const string MAIN_SCENE = "UserLocation";
		/// <summary>
		/// Seconds between autosave attempts in Update, measured from lastSaveTime; lastSaveTime
		/// starts at 0, so the first check passes as soon as the current time reaches 20.
		/// </summary>
		private const int SAVE_INTERVAL = 20;
		private int lastSaveTime = 0;
		public BackgroundController background = null;
		public LocationController location = null; 
		public Dungeon dungeon = null;
		public GameState gameState = null;
		/// <summary>
		/// Holds the player's own state while gameState points at a neighbour's farm; changeUser
		/// fills and clears it, and alwaysMyGameState reads it.
		/// </summary>
		public GameState myGameStateAtFriend = null;
	    public Engine TutorialEngine;
		public Truck Truck;
		public MainGUI GUI;
		/// <summary>
		/// Set by the first exception HandleException sees; from then on Update and DoQuittingJobs
		/// skip every save, and errorMessage keeps that exception's text for the autosave log.
		/// </summary>
		private bool wasError = false;
		private string errorMessage = string.Empty;
		/// <summary>
		/// When true, DoQuittingJobs still reschedules notifications but skips the save.
		/// </summary>
		public bool shouldReset = false;

		[Header ("Prefabs")]
		[HideInInspector]
		public Dictionary<string,GameObject>
				buildings = new Dictionary<string,GameObject> ();
		/// <summary>
		/// Sprites from Sprites keyed by name; on duplicate names the first one is kept. Read
		/// through GetImage.
		/// </summary>
		private Dictionary<string,Sprite>
				_images = new Dictionary<string,Sprite> ();
		/// <summary>
		/// Animal prefabs from animalList keyed by name; duplicate names make Awake throw.
		/// </summary>
		public Dictionary<string,GameObject>
				animals = new Dictionary<string,GameObject> ();
		[HideInInspector]
		public List<JSONObject> userFriends = new List<JSONObject> ();
		[HideInInspector]
		public List<string> userFacebookFriends = new List<string> ();
		[HideInInspector]
		public List<JSONObject> randomFriends = new List<JSONObject> ();
		[HideInInspector]
		public List<JSONObject> outRequests = new List<JSONObject> ();
		[HideInInspector]
		public List<JSONObject> inRequests = new List<JSONObject> ();
		/// <summary>
		/// The four help lists are replaced by each GetHelpRequests reply; all but myHelpRequests
		/// are sorted by descending "exp".
		/// </summary>
		[HideInInspector]
		public List<JSONObject> myHelpRequests = new List<JSONObject> ();
		[HideInInspector]
		public List<JSONObject> helpsToMe = new List<JSONObject> ();
		[HideInInspector]
		public List<JSONObject> friendsHelpRequests = new List<JSONObject> ();
		[HideInInspector]
		public List<JSONObject> helpRewards = new List<JSONObject> ();
		[HideInInspector]
		public Dictionary<string,JSONObject>
				facebookInfo = new Dictionary<string,JSONObject> ();
		[HideInInspector]
		public Dictionary<string,Sprite>
				facebookPictures = new Dictionary<string,Sprite> ();
		[Header ("Others")]
		public TextAsset userLocationJson;
		public List<GameObject> animalList;
		public List<Texture2D> Textures = new List<Texture2D> ();
		public List<Sprite> Sprites = new List<Sprite> ();
		public Material moveBuildingMaterial;
		/// <summary>
		/// Whole seconds of Time.time at the last tap that advanced the cheat sequence, or -1
		/// before any such tap; the next field is the index of the corner expected next in
		/// _cheatsSequence.
		/// </summary>
		private int _lastCheatClickTime = -1;
		private int _currentCheatClickSequencePosition;
		/// <summary>
		/// Set in Start; CheckReady needs it before either ready path can run.
		/// </summary>
		private bool _isReady;
		public bool IsReady {
				get { return _isReady; }
		}

		[NonSerialized]
		public SaveHolder saveHolder;

		public Adviser adviser;
		public AdviceManager AdviceManager;
		public SFAchievementManager achievementManager;
		public bool SoundEnabledBeforeAd;
		public bool MusicEnabledBeforeAd;

		public bool IsLocalAdsDisabled { get; set; }

	    public bool TutorialIsActive
	    {
	        get { return TutorialEngine.HasWorkingTutorials; }
	    }

    /// <summary>
    /// The singleton check comes first so that a duplicate from a reloaded scene is destroyed
    /// before it loads or overwrites any state.
    /// </summary>
    void Awake ()
		{
				//Singleton
				if (instance == null) {
						instance = this;
				} else if (instance != this) {
						DestroyImmediate (gameObject);
						return;
				}
		    DontDestroyOnLoad(gameObject);

		    // A GameObject named "SaveHolder" must exist when this runs; its startSave string,
		    // when present, is the server copy compared with the local save.
		    saveHolder = GameObject.Find("SaveHolder").GetComponent<SaveHolder>();

		    TutorialEngine = new Engine();

		    // With startLoad true, LoadGameState weighs the local save against this server string;
		    // an empty string yields a state that is not IsNormal, so the local save wins if it
		    // parses.
		    LoadGameState(!saveHolder.HasStartSave ? string.Empty : saveHolder.startSave, true);
				// Stamped after loading so it marks this session's start and not the loaded
				// save's.
				gameState.startTime = Helpers.GetCurrentTime ();

				GameObject[] buildingList;
		    buildingList = Resources.LoadAll<GameObject>("Buildings");
				
				foreach (GameObject building in buildingList) {
						buildings.Add (building.name, building);
				}

				foreach (GameObject animal in animalList) {
						animals.Add (animal.name, animal);
				}

				foreach (Sprite sprite in Sprites) {
						if (!_images.ContainsKey (sprite.name))
								_images.Add (sprite.name, sprite);
				}
				
				// Stamping both timers now makes Update wait a full FRIENDS_UPDATE_TIME before its
				// next friend refresh, since the GetFriends call below runs at startup anyway.
				lastFriendsTime = Helpers.GetCurrentTime ();
				lastHelpRequestsTime = Helpers.GetCurrentTime ();

				achievementManager = new SFAchievementManager();
				// The first friend fetch; the no-op callback is needed because
				// getFacebookUsersInfo invokes whatever callback it receives.
				GetFriends (() => {
				return;
				});

				Crashlytics.SetUserIdentifier (DeviceIdentifier.DeviceId);
				// Uses alwaysMyGameState so the reported level is the player's own.
				Crashlytics.SetKeyValue ("Level", alwaysMyGameState.getUserLevel ().ToString ());

				// Clears userNotifications on the freshly loaded state before achievements are
				// updated.
				gameState.userNotifications.clear();
				SFAchievementManager.UpdateAchievements();
		}


		/// <summary>
		/// Every subscription here is removed in OnDisable; adding one without the matching removal
		/// would leave handlers attached to static events after this object is disabled.
		/// </summary>
		void OnEnable ()
		{
				SceneManager.sceneLoaded += OnLevelFinishedLoading;

		    Chartboost.didCompleteRewardedVideo += OnDidCompleteRewardedVideo;
		    Chartboost.didCloseRewardedVideo += OnDidCloseRewardedVideo;
				Chartboost.shouldDisplayRewardedVideo += OnShouldDisplayRewardedVideo;
				// Every log message reaches HandleException, which acts only on LogType.Exception.
				Application.logMessageReceived += HandleException;
		}

		// An uncaught exception (no network, the server failed) stops the saves and shows the error window; its button closes the game.
		void HandleException (string condition, string stackTrace, LogType type)
		{
				// Only the first exception counts. One logged while GUI is still null is ignored
				// entirely and does not set wasError, so saving continues.
				if (type != LogType.Exception || wasError || GUI == null) return;
				wasError = true;
				errorMessage = condition;
				GUI.showWindow ("ErrorWindow", new List<string> { string.Empty, LanguageManager.Instance.GetTextValue ("error_window_text"), "Ok" }, () => {
						Application.Quit ();
				});
		}

	    private void OnDisable()
	    {
		    SceneManager.sceneLoaded -= OnLevelFinishedLoading;
			Chartboost.didCompleteRewardedVideo -= OnDidCompleteRewardedVideo;
		    Chartboost.didCloseRewardedVideo -= OnDidCloseRewardedVideo;
		    Chartboost.shouldDisplayRewardedVideo -= OnShouldDisplayRewardedVideo;
		    Application.logMessageReceived -= HandleException;
	    }

    void OnLevelFinishedLoading (Scene scene, LoadSceneMode mode)
		{
		}

		/// <summary>
		/// With startLoad, the local save and the server string are both parsed and IsNormal picks
		/// the usable one: if neither parses, a fresh empty state is used; if only one parses, that
		/// one is used; if both parse, GetNewestSave decides. Without startLoad, an unparsable
		/// string also gives a fresh empty state. Each path then runs DoAfterCreate and attaches
		/// new system information.
		/// </summary>
		public void LoadGameState(string stateSave ="", bool startLoad = false)
		{
			if (startLoad)
			{
				var localSave = DataSaver.LoadLocalSaveString(GameState.SAVE_NAME);
				var gameStateLocal = new GameState(localSave);
				var gameStateFromServer = new GameState(stateSave);

				if (!gameStateLocal.IsNormal && !gameStateFromServer.IsNormal)
				{
					gameState = new GameState(string.Empty);
					Debug.Log("BOTH SAVES FAILED");
				}
				else if (!gameStateLocal.IsNormal && gameStateFromServer.IsNormal)
				{
					gameState = gameStateFromServer;
					Debug.Log("LOCAL SAVE FAILED");
				}
				else if (gameStateLocal.IsNormal && !gameStateFromServer.IsNormal)
				{
					gameState = gameStateLocal;
					Debug.Log("SERVER SAVE FAILED");
				}
				else
				{
					// GetNewestSave returns its first argument on a tie, so with equal experience
					// the local save is kept.
					gameState = GetNewestSave (gameStateLocal, gameStateFromServer);
				}				
			}
			else
			{
				var newSave = new GameState(stateSave);
				if (!newSave.IsNormal)
				{
					gameState = new GameState(string.Empty);
				}
				else
				{
					gameState = newSave;
				}			
		    }

			// Runs on every path, including freshly created empty states.
			gameState.DoAfterCreate();
			gameState.systemInfo = new SystemInfoContainer();
			gameState.systemInfo.setSystemInformation();

			Debug.Log ("GameState loaded");
	}

    /// <summary>
    /// Auto-rotation is re-read when focus returns, since the device setting may have changed while
    /// the app was in the background; the tutorial engine is processed on both gaining and losing
    /// focus.
    /// </summary>
    void OnApplicationFocus(bool haveFocus)
		{
				if (haveFocus) {
						ToggleAutoRotation ();
				}
                TutorialEngine.Process();
		}		

		/// <summary>
		/// Copies the Android system auto-rotate switch onto both landscape orientations; with
		/// Screen.orientation set to AutoRotation, Unity then rotates only between the orientations
		/// that are allowed.
		/// </summary>
		private static void ToggleAutoRotation ()
		{
      bool canAutorotate = DeviceAutoRotationIsOn();
      Screen.autorotateToLandscapeLeft  = canAutorotate;
      Screen.autorotateToLandscapeRight = canAutorotate;
      Screen.orientation = ScreenOrientation.AutoRotation;
		}

		/// <summary>
		/// Reads Settings.System "accelerometer_rotation" through the Android content resolver over
		/// JNI; the value 1 means the user has auto-rotate on, and any other value returns false.
		/// </summary>
		private static bool DeviceAutoRotationIsOn()
		{
			using(AndroidJavaClass systemGlobal = new AndroidJavaClass("android.provider.Settings$System")){
				AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
				int accelerometer_rotation = systemGlobal.CallStatic<int>("getInt", contentResolver, "accelerometer_rotation");
				return accelerometer_rotation == 1;
			}
		}

		/// <summary>
		/// Treats the save with more experience (ITEM_EXP count) as the newer one. For example,
		/// save1 with 1200 and save2 with 900 returns save1, 900 against 1200 returns save2, and
		/// equal counts return save1.
		/// </summary>
		private GameState GetNewestSave (GameState save1, GameState save2)
		{
				if (save1.getItemCount (ItemConfiguration.ITEM_EXP, false) > save2.getItemCount (ItemConfiguration.ITEM_EXP, false)) {
						Debug.Log ("Save1 is newer");
						return save1;
				} else if (save2.getItemCount (ItemConfiguration.ITEM_EXP, false) > save1.getItemCount (ItemConfiguration.ITEM_EXP, false)) {
						Debug.Log ("Save2 is newer");

						return save2;
				} else {
						Debug.Log ("Save1 is newer");
						return save1;
				}
		}

		/// <summary>
		/// Sleep timeout -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on.
		/// CheckReady runs OnReady here only if the location or dungeon and the GUI are already
		/// ready at this point.
		/// </summary>
		void Start ()
		{
				ToggleAutoRotation ();

				Screen.sleepTimeout = -1;
				_isReady = true;
				CheckReady ();

				Debug.Log ("_ID Device id " + DeviceIdentifier.DeviceId);
		}

		[HideInInspector]
		public int lastFriendsTime;
		[HideInInspector]
		public const int FRIENDS_UPDATE_TIME = 600;
		[HideInInspector]
		public int lastHelpRequestsTime;
		[HideInInspector]
		public const int HELP_REQUESTS_UPDATE_TIME = 300;

		//Neighbor properties
		[HideInInspector]
		public bool atFriendsFarm;

		[HideInInspector]
		public string friendId;

		[HideInInspector]
		public JSONObject friendObject;
		[HideInInspector]
		//Dungeon
		public bool atDungeon;

		#region 25 ACTION
		/// <summary>
		/// One day in seconds: the length of a running 25% bank action, the delay before one may
		/// start, and the multiplier turning subscription durations in days into seconds.
		/// </summary>
		private const int ACTION_25_TIME_DELTA = 86400;
		#endregion

		/// <summary>
		/// Escape steps through, in order: nothing while any window is opening or closing; closing
		/// the visible window through its empty-space tap, which during a tutorial is allowed only
		/// for ExitWindow; hiding all panels if any panel other than AdvicePanel is visible;
		/// otherwise opening ExitWindow, whose confirm button quits.
		/// </summary>
		void Update ()
		{
				if (Input.GetKeyDown (KeyCode.Escape) && GUI != null) {
						Debug.Log (GUI.AnyWindowIsClosing ());
						Debug.Log (GUI.AnyWindowIsOpening ());
						Debug.Log (GUI.CurrentVisibleWindow);
						Debug.Log (TutorialIsActive);

						if (GUI != null && !GUI.AnyWindowIsClosing () && !GUI.AnyWindowIsOpening ()) {
								if (GUI.CurrentVisibleWindow != null && (!TutorialIsActive || GUI.CurrentVisibleWindow.name == "ExitWindow")) {
										GUI.CurrentVisibleWindow.GetComponent<Window>().emptySpaceTap ();
								} else if (GUI.AnyPanelIsVisibleExcept ("AdvicePanel")) {
										GUI.HideAllPanels ();
								} else {
										GUI.showWindow ("ExitWindow", new List<string> { LanguageManager.Instance.GetTextValue ("exit_window_title"),
						LanguageManager.Instance.GetTextValue ("exit_window_close"),
												LanguageManager.Instance.GetTextValue ("exit_window_dont_close") }, () => {
												Application.Quit ();
										});
								}
						}
				}
		
				//Check canceled orders
				if (!atDungeon && !atFriendsFarm && InitializationIsDone) {
						if (GUI != null) {
								GameObject ordersWindow = GUI.GetWindow ("Orders");
								if (ordersWindow != null && !ordersWindow.activeSelf) {
										gameState.CheckCanceledOrders (GUI.UpdateIndicatorsAction);//Check canceled orders
								}

								GameObject docksWindow = GUI.GetWindow ("DockWindow");
								if (docksWindow != null && !docksWindow.activeSelf) {
										docksWindow.GetComponent<DocksWindow> ().CheckBoatsForDelivery ();//Check boats return
								}

								GameObject eventWindow = GUI.GetWindow ("EventWindow");
								if (eventWindow != null && !eventWindow.activeSelf) {
										eventWindow.GetComponent<EventWindow> ().CheckUFOs ();//Check UFO return
								}
						}
				}
		
				// Autosave every SAVE_INTERVAL seconds. For example, with lastSaveTime 985, a time
				// of 1000 waits and 1005 saves. An error, a non-normal GUI mode or a neighbour
				// visit skips the save, but lastSaveTime still advances, so the next attempt is a
				// full interval later.
				int curTime = Helpers.GetCurrentTime ();
				if (curTime >= lastSaveTime + SAVE_INTERVAL) {
						if (wasError) {
								Debug.Log ("_SAVE_ There vas error, save failed");
								Debug.Log ("_SAVE_ " + errorMessage);
						} else if (GUI != null && GUI.currentGameMode != MainGUI.MODE_NORMAL) {
								Debug.Log ("_SAVE_ Not normal mode, save wait");
						} else {
		
								if (instance.atFriendsFarm) {
										Debug.Log ("_SAVE_ At neighbour");
								}
								else {
										gameState.saveGameState ();
										Debug.Log ("_SAVE_ Save game " + Helpers.GetCurrentTime ());
								}
						}

						lastSaveTime = Helpers.GetCurrentTime ();
				}

				//Update helpers
				if (curTime >= lastFriendsTime + FRIENDS_UPDATE_TIME) {
						GetFriends (() => {
								return;
						});
				}

		    // While the network is unreachable and the error window is closed, the first such
		    // frame stores a timestamp, and once more than 5 seconds pass the exception below is
		    // thrown. Unity logs it, so HandleException shows the quitting error window. Any frame
		    // with network clears the timestamp.
		    if (Application.internetReachability == NetworkReachability.NotReachable &&
		        GUI != null)
		    {
		        var errorWindow = GUI.GetWindow("ErrorWindow");
		        if (errorWindow != null && !errorWindow.activeSelf)
		        {
		            if (this._timeFromPreviousNoNetwork == 0)
		            {
		                this._timeFromPreviousNoNetwork = Helpers.GetCurrentTime();
		            }
                    if (Helpers.GetCurrentTime() - this._timeFromPreviousNoNetwork > 5)
		            {
		                this._timeFromPreviousNoNetwork = 0;
		                throw new Exception("No avaliable network");
		            }
		        }
		    }
		    else
		    {
		        this._timeFromPreviousNoNetwork = 0;
		    }

				
				// Everything below, the cheat corner taps, runs only when Hash matches this value.
				if (Hash != "d11eaa1546f1c3b4c614296a52f58193") {
						return;
				}

		    // Only a single finger in its Ended phase counts, so each tap registers once, on
		    // release.
		    bool isTouched = false;
		    Vector3 touchPosition = Vector3.zero;
		    if (Input.touchCount == 1)
		    {
		        var t = Input.GetTouch(0);
                isTouched = t.phase == TouchPhase.Ended;
		        touchPosition = t.position;
		    }

		    if (isTouched)
				{
						// Each corner is a square whose side is one seventh of the longer screen
						// side, for example 1920 / 7 = 274 pixels on a 1920×1080 screen. Touch
						// positions are in Unity screen coordinates, whose origin is the
						// bottom-left corner.
						int spaceMinSize = Mathf.Max (Screen.width, Screen.height) / 7;
						bool isInLeftUpCorner = touchPosition.x <= spaceMinSize &&
								touchPosition.y <= spaceMinSize;
						bool isInRightUpCorner = touchPosition.x >= (Screen.width - spaceMinSize) &&
								touchPosition.y <= spaceMinSize;
						bool isInLeftDownCorner = touchPosition.x <= spaceMinSize &&
								touchPosition.y >= (Screen.height - spaceMinSize);
						bool isInRightDownCorner = touchPosition.x >= (Screen.width - spaceMinSize) &&
								touchPosition.y >= (Screen.height - spaceMinSize);
						// -1 means the tap hit no corner; the first matching test wins if the
						// squares overlap.
						int cornerPosition = -1;
						if (isInLeftUpCorner) {
								cornerPosition = 0;
						} else if (isInRightUpCorner) {
								cornerPosition = 1;
						} else if (isInLeftDownCorner) {
								cornerPosition = 2;
						} else if (isInRightDownCorner) {
								cornerPosition = 3;
						}

						// A tap advances the sequence only if it hits the expected corner and is
						// either the first step or within 3 seconds of the previous advancing tap.
						// Any other tap restarts the sequence at index 1 if it equals the
						// sequence's first corner and at 0 otherwise. For example, with taps 0, 0,
						// 3 then 1, the 1 does not match 3, and 1 differs from the first corner 0,
						// so the index returns to 0.
						if (cornerPosition >= 0 && _cheatsSequence [_currentCheatClickSequencePosition] == cornerPosition) {
								int currentTimeToSeconds = Mathf.FloorToInt (Time.time);
								if (_currentCheatClickSequencePosition == 0 || _lastCheatClickTime == -1 ||
										currentTimeToSeconds <= _lastCheatClickTime + 3) {
										_currentCheatClickSequencePosition++;
										_lastCheatClickTime = currentTimeToSeconds;
										// After the whole sequence the cheats window opens if the
										// GUI is ready, and the index restarts as with a miss, so
										// a sequence ending on corner 0 would already count as the
										// first step of the next one.
										if (_currentCheatClickSequencePosition >= _cheatsSequence.Count) {
												if (GUI != null && GUI.IsReady) {
														GUI.showWindow ("CheatsWindow");
												}
												_currentCheatClickSequencePosition = (_cheatsSequence [0] != cornerPosition) ? 0 : 1;
										}
								} else {
										_currentCheatClickSequencePosition = (_cheatsSequence [0] != cornerPosition) ? 0 : 1;
								}
						} else {
								_currentCheatClickSequencePosition = (_cheatsSequence [0] != cornerPosition) ? 0 : 1;
						}
				}
		}

		/// <summary>
		/// Sends the server ids of userFriends joined by commas (an empty string if there are
		/// none), then replaces all four help lists from the reply. Afterwards it asks for Facebook
		/// info on everyone in the three sorted lists and refreshes the GUI indicators if the GUI
		/// is ready. GetServerFriends calls it after assigning userFriends, so the ids sent are the
		/// fresh ones.
		/// </summary>
		public void GetHelpRequests ()
		{
				lastHelpRequestsTime = Helpers.GetCurrentTime ();

				var forServerStringArray = userFriends.Select((userFriend) => userFriend["id"].i.ToString()).ToList();
		    ServerActions.GetHelpRequests(string.Join(",", forServerStringArray.ToArray()), (downloadHandler) =>
				{
						JSONObject resultObject = new JSONObject (downloadHandler.text);
						myHelpRequests = resultObject ["my_help_requests"].list;
						helpsToMe = resultObject ["helps_to_me"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).ToList ();
						friendsHelpRequests = resultObject ["friend_help_requests"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).ToList ();

						helpRewards = resultObject ["help_rewards"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).ToList ();
		
								
						List<JSONObject> forInfoFriends = new List<JSONObject> ();
						forInfoFriends.AddRange (helpsToMe);
						forInfoFriends.AddRange (friendsHelpRequests);
						forInfoFriends.AddRange (helpRewards);

					getFacebookUsersInfo(forInfoFriends, () => {});
						if (GUI.IsReady) {
								GUI.UpdateIndicators ();
						}
				});
		}

		/// <summary>
		/// Marks friend loading as in progress and stamps lastFriendsTime at once. With the
		/// Facebook SDK initialised and logged in, and either a stored Facebook id or forced set,
		/// it first reads /me/friends and passes the distinct friend ids to the server. Otherwise
		/// it passes null. In both cases the callback reaches getFacebookUsersInfo through
		/// GetServerFriends.
		/// </summary>
		public void GetFriends (Action callback, bool forced = false)
		{
				Debug.Log ("GET FRIENDS");
				isGettingFriendsInfo = true;
				lastFriendsTime = Helpers.GetCurrentTime ();
				if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn && (gameState.FacebookIdIsSet || forced)) {
						//Update facebook ids
						Facebook.Unity.FB.API ("/me/friends", Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult result) {
								JSONObject inviteResult = new JSONObject (result.RawResult);
								userFacebookFriends = new List<string> ();
								// A reply without a non-empty "data" array leaves
								// userFacebookFriends empty, and null is sent instead of an empty
								// id list.
								if (inviteResult.keys != null && inviteResult.keys.Contains ("data") && inviteResult ["data"].IsArray && inviteResult ["data"].Count > 0) {
										for (int i = 0; i < inviteResult ["data"].list.Count; i++) {
												if (!userFacebookFriends.Contains (inviteResult ["data"].list [i] ["id"].str)) {
														userFacebookFriends.Add (inviteResult ["data"].list [i] ["id"].str);
												}
										}						
								}

								GetServerFriends (userFacebookFriends.Count > 0 ? string.Join (",", userFacebookFriends.ToArray ()) : null, callback);
						}, null);
				} else {
						GetServerFriends (null, callback);
				}
		}

		private void UpdateFriendsAchievement ()
		{
				// Skipped while the loaded state has no achievement counter yet.
				if (gameState.achievementCounter == null) {
						return;
				}
				gameState.achievementCounter.SetCount (13, userFriends.Count);
		}	

		/// <summary>
		/// Replaces the four friend lists from the server reply, each sorted by descending "exp",
		/// with inRequests cut to the 10 highest. The chain continues in order: Facebook info for
		/// userFriends plus randomFriends, which runs the caller's callback; then GetHelpRequests;
		/// then the friends achievement count.
		/// </summary>
		private void GetServerFriends (string facebookFriendsIds, Action callback)
		{
				ServerActions.GetFriendsInformation (facebookFriendsIds, (downloadHandler) => {
						JSONObject resultObject = new JSONObject (downloadHandler.text);
						userFriends = resultObject ["user_friends"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).ToList ();
						randomFriends = resultObject ["random_friends"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).ToList ();
						outRequests = resultObject ["out_requests"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).ToList ();
						inRequests = resultObject ["in_requests"].list.OrderByDescending (
								(userFriend) => userFriend ["exp"].i).Take (10).ToList ();
			
						var friendsForInfo = new List<JSONObject> ();
						friendsForInfo.AddRange (userFriends);
						friendsForInfo.AddRange (randomFriends);
						getFacebookUsersInfo (friendsForInfo, callback.Invoke);
						GetHelpRequests ();
						UpdateFriendsAchievement ();
				});
		}

		/// <summary>
		/// When logged in to Facebook, gathers every friend's facebook_id plus the player's own id
		/// into one Graph request for first name and a 200×200 picture, and starts a picture
		/// coroutine for each new id. When not logged in, it stores a minimal entry using the
		/// server username as first_name and loads the picture by id. Both branches call the
		/// callback straight away, before any picture has arrived.
		/// </summary>
		private void getFacebookUsersInfo (List<JSONObject> friends, Action callback)
		{
				if (Facebook.Unity.FB.IsInitialized && Facebook.Unity.FB.IsLoggedIn) {
						var facebookIds = friends.Where ((userFriend) => !userFriend ["facebook_id"].IsNull)
					.Select ((userFriend) => userFriend ["facebook_id"].i.ToString ()).ToList ();
						facebookIds.Add (Facebook.Unity.AccessToken.CurrentAccessToken.UserId);
						FB.API ("/?ids=" + string.Join (",", facebookIds.ToArray ()) + "&fields=id,first_name,picture.width(200).height(200)", Facebook.Unity.HttpMethod.GET, delegate (Facebook.Unity.IGraphResult friendsResult) {
								// The raw Graph reply is passed through Regex.Unescape before
								// parsing, and the picture coroutine also removes backslashes from
								// the picture URL.
								JSONObject friendsList = new JSONObject (Regex.Unescape (friendsResult.RawResult));
								if (friendsList.IsObject) {
										for (int i = 0; i < friendsList.keys.Count; i++) {
												string key = friendsList.keys [i];
												if (!facebookInfo.ContainsKey (key)) {
														// The counter is raised before each coroutine
														// starts; every path through both picture coroutines
														// lowers it exactly once, so it returns to 0 when
														// all pictures have finished.
														friendPhotoWatingCount++;
														facebookInfo.Add (key, friendsList [key]);
														StartCoroutine ("getFacebookProfilePicture", friendsList [key]);
												}
										}					
								}

								OnFriendInfoReady ();
								callback.Invoke ();
						});
				} else {
						for (int i = 0; i < friends.Count; i++) {
								if (friends [i].HasField ("facebook_id") && !friends [i] ["facebook_id"].IsNull) {
										var friendInfo = new JSONObject ();
										friendInfo.AddField ("first_name", friends [i] ["username"].str);
										if (!facebookInfo.ContainsKey (friends [i] ["facebook_id"].i.ToString ())) {
												friendPhotoWatingCount++;
												facebookInfo.Add (friends [i] ["facebook_id"].i.ToString (), friendInfo);
												StartCoroutine ("getFacebookProfilePicture", friends [i] ["facebook_id"].i.ToString ());
										}
								}
						}
		        
						OnFriendInfoReady ();
						callback.Invoke ();
				}
		}

		/// <summary>
		/// Called after each picture and after each batch; only the call that sees zero pending
		/// pictures clears isGettingFriendsInfo and redraws the friend panel, if it is open.
		/// </summary>
		private void OnFriendInfoReady ()
		{
		                                
				if (friendPhotoWatingCount == 0) {
						isGettingFriendsInfo = false;
						var friendWindow = instance.GUI.GetWindow ("FriendPanel");
						if (friendWindow != null && friendWindow.activeSelf) {
								friendWindow.GetComponent<FriendsWindow> ().DrawFriends ();
						}
				}
		}

		/// <summary>
		/// Number of profile-picture coroutines started and not yet finished; isGettingFriendsInfo
		/// stays true until it is back to 0.
		/// </summary>
		public int friendPhotoWatingCount;

		/// <summary>
		/// Picture loader for Graph profile JSON. It downloads from picture.data.url and stores a
		/// sprite only if the id is still in facebookInfo. Any failure is swallowed, including
		/// Dictionary.Add throwing for an id that already has a picture, so the first picture
		/// stored for an id is kept.
		/// </summary>
		IEnumerator getFacebookProfilePicture (JSONObject userInfo)
		{
				Debug.Log (userInfo.ToString ());
				if (userInfo.HasField ("picture") && userInfo ["picture"].HasField ("data") && userInfo ["picture"] ["data"].HasField ("url")) {
						using (UnityWebRequest www = UnityWebRequest.GetTexture(userInfo ["picture"] ["data"] ["url"].str.Replace ("\\", String.Empty))) {

								yield return www.Send ();
								try {
										if (facebookInfo.ContainsKey (userInfo ["id"].str)) {
												Texture tex = DownloadHandlerTexture.GetContent (www);
												facebookPictures.Add (userInfo ["id"].str, Sprite.Create (DownloadHandlerTexture.GetContent (www), new Rect (0, 0, tex.width, tex.height),
						new Vector2 (0, 0)));
										}
								} catch (Exception) {
								}
								friendPhotoWatingCount--;
								OnFriendInfoReady ();
						}
				} else {
						friendPhotoWatingCount--;
						OnFriendInfoReady ();
				}
		}

		/// <summary>
		/// Picture loader for bare ids, used when not logged in; it builds a 200×200 Graph picture
		/// URL from the id and otherwise behaves like the JSON overload, with the sprite pivot at
		/// the bottom-left.
		/// </summary>
		IEnumerator getFacebookProfilePicture (string facebookId)
		{
				using (UnityWebRequest www = UnityWebRequest.GetTexture("https://graph.facebook.com/" + facebookId + "/picture?width=200&height=200")) {
						yield return www.Send ();
						if (facebookInfo.ContainsKey (facebookId)) {
								try {
										Texture tex = DownloadHandlerTexture.GetContent (www);
										facebookPictures.Add (facebookId, Sprite.Create (DownloadHandlerTexture.GetContent (www), new Rect (0, 0, tex.width, tex.height),
							new Vector2 (0, 0)));
								} catch (Exception) {
								}
						}

						friendPhotoWatingCount--;
						OnFriendInfoReady ();
				}
		}

		/// <summary>
		/// Drops the notification, without moving it, if it is less than 60 seconds ahead (past
		/// times included) or if the converted time falls in hours 22–23 or 0–7. For example, a
		/// crop finishing at 23:30 gets no notification at all.
		/// </summary>
		private void TryToCreateNotification (int notificationTime, string title, string message)
		{
				if (notificationTime  - Helpers.GetCurrentTime() < 60)
						return;
				// Check 10PM-8AM
				var notificationDate = Helpers.UnixTimeStampToDateTime (notificationTime);
				if (notificationDate.Hour > 21 || notificationDate.Hour < 8)
						return;
				NotificationHelper.CreateNotification (title,
						message,
						notificationTime);

		}

		/// <summary>
		/// On resume, the listeners are raised first, and then a version request is sent and waited
		/// on in a loop on the main thread. A host that cannot be resolved or reached throws, which
		/// HandleException turns into the quitting error window; any other error is ignored. A
		/// successful reply updates the server time. On both pause and resume, any dragged object
		/// is reset and DoQuittingJobs runs.
		/// </summary>
		void OnApplicationPause (bool pauseStatus)
		{
				if (!pauseStatus) {
						if (OnAppResurrectedEvent != null) {
								OnAppResurrectedEvent ();
						}
						using UnityWebRequest www = UnityWebRequest.Get (ServerActions.GetServerMainUrl () + "?action=get_versions");
						www.Send ();
						while (!www.isDone) {
						}

						if (www.isError) {
								if (www.error == "Cannot resolve destination host") {
										throw new System.Exception ("Cannot resolve destination host");
								} else if (www.error == "Cannot connect to destination host") {
										throw new System.Exception ("Server failed");
								}
						} else {
								Debug.Log ("Got versions");
								Debug.Log (www.downloadHandler.text);
								var versions = JsonUtility.FromJson<Versions> (www.downloadHandler.text);
								Helpers.SetServerTime(versions.serverTime);
						}
				}

		if (GUI.CurrentDraggable != null)
		{
		    GUI.CurrentDraggable.ResetDragable();
		}
				
		DoQuittingJobs();
		}

		void OnApplicationQuit ()
		{
				DoQuittingJobs ();
		}

		/// <summary>
		/// Any building being placed in edit mode is discarded first. Notifications are rescheduled
		/// in every case, while the save is skipped after an error, during a reset, in edit mode,
		/// or at a neighbour's farm.
		/// </summary>
		void DoQuittingJobs ()
		{
				if (GUI.currentGameMode == MainGUI.MODE_EDIT) {
						GUI.DiscardBuilding ();
				}

				CreateNotifications ();
				if (wasError) {
						Debug.Log ("There was an error, close without saving");
				} else if (shouldReset) {
						Debug.Log ("Reset app");
				} else if (GUI.currentGameMode == MainGUI.MODE_EDIT) {
						Debug.Log ("It was edit mode");
				} else {
						if (instance.atFriendsFarm) {
								Debug.Log ("At neighbour");
						}
						else {
								gameState.saveGameState ();
								Debug.Log ("GameState saved");
								Debug.Log ("Application ending after " + Time.time + " seconds");
						}
				}
		}

		/// <summary>
		/// Clears every scheduled notification, then schedules one for the earliest timer of each
		/// kind (seed, tree, building, animal, extension, boat, craft) and for the next daily
		/// bonus, all through the 60-second and night-hour filter. Then it adds the five return
		/// reminders.
		/// </summary>
		void CreateNotifications ()
		{
				NotificationHelper.ClearNotifications ();

				var earliestSeed = gameState.GetEarliestSeed ();

				if (null != earliestSeed) {
						var cropName = GameConfiguration.GetTranslation (GameConfiguration.GetItem (earliestSeed.seedId).notification.ToString ());
						TryToCreateNotification (earliestSeed.finishTime, LanguageManager.Instance.GetTextValue ("notification_title"), cropName);
				}
	    
				var earliestTree = gameState.GetEarliestTree ();
				if (null != earliestTree) {
						// A tree's notification text comes from the most valuable item in the
						// reward for its building type and grow count.
						var rewards = GameConfiguration.GetTreeReward (this.gameState.buildingsHolder.dict [earliestTree.userBuildingId].building_id, earliestTree.growCount);
						var itemId = Helpers.GetValuableItemId (rewards);

						var treeName = GameConfiguration.GetTranslation (GameConfiguration.GetItem (itemId).notification.ToString ());
						TryToCreateNotification (earliestTree.finishTime, LanguageManager.Instance.GetTextValue ("notification_title"), treeName);
				}
	    
				var earliestBuilding = gameState.GetEarliestBuilding ();
				if (null != earliestBuilding) {
						TryToCreateNotification (earliestBuilding.finish_time, LanguageManager.Instance.GetTextValue ("notification_title"), LanguageManager.Instance.GetTextValue ("notification_building_completed"));
				}

				var earliestAnimal = gameState.GetEarliestAnimal ();
				if (null != earliestAnimal) {
						var animalName = GameConfiguration.GetTranslation (GameConfiguration.GetAnimal (earliestAnimal.animal_id).notification.ToString ());

						TryToCreateNotification (earliestAnimal.finish_time, LanguageManager.Instance.GetTextValue ("notification_title"), animalName);
				}

				var earliestExtension = gameState.GetEarliestExtension ();
				if (null != earliestExtension) {
						TryToCreateNotification (earliestExtension.finishTime, LanguageManager.Instance.GetTextValue ("notification_title"), LanguageManager.Instance.GetTextValue ("notification_extension_completed"));
				}

				var earliestBoat = gameState.GetEarliestBoat ();
				if (null != earliestBoat) {
						TryToCreateNotification (earliestBoat.finish_time, LanguageManager.Instance.GetTextValue ("notification_title"), LanguageManager.Instance.GetTextValue ("notification_boat_returned"));
				}

				var earliestCraftBuilding = gameState.GetEarliestBuildingCraft ();
				if (null != earliestCraftBuilding) {
						// Only the earliest craft of the building whose craft finishes first is
						// announced, under that building's notification text.
						var earliestCraft = earliestCraftBuilding.GetEarliestCraft ();
						TryToCreateNotification (earliestCraft.finish_time, LanguageManager.Instance.GetTextValue ("notification_title"), GameConfiguration.GetTranslation (earliestCraftBuilding.configuration.notification.ToString ()));
				}

				TryToCreateNotification (gameState.NextDailyBonusAt, LanguageManager.Instance.GetTextValue ("notification_title"), LanguageManager.Instance.GetTextValue ("notification_daily"));
				   
				// The return reminders are created directly and skip the night filter, so the
				// day-7 reminder at hour 22 is scheduled even though TryToCreateNotification would
				// drop that hour.
				var day1 = Helpers.GetServerDateTime ().AddDays (NOTIFICATION_DAY_1);
				int notificationTime = Helpers.LocalTimeToUnixTime (Helpers.SetDateHours (NOTIFICATION_DAY_1_HOURS, day1));
				NotificationHelper.CreateNotification (
						LanguageManager.Instance.GetTextValue ("notification_title"),
						LanguageManager.Instance.GetTextValue ("notification_return_day1"),
						notificationTime);

				var day2 = Helpers.GetServerDateTime ().AddDays (NOTIFICATION_DAY_2);
				notificationTime = Helpers.LocalTimeToUnixTime (Helpers.SetDateHours (NOTIFICATION_DAY_2_HOURS, day2));
				NotificationHelper.CreateNotification (
						LanguageManager.Instance.GetTextValue ("notification_title"),
						LanguageManager.Instance.GetTextValue ("notification_return_day2"),
						notificationTime);

				var day3 = Helpers.GetServerDateTime ().AddDays (NOTIFICATION_DAY_3);
				notificationTime = Helpers.LocalTimeToUnixTime (Helpers.SetDateHours (NOTIFICATION_DAY_3_HOURS, day3));
				NotificationHelper.CreateNotification (
						LanguageManager.Instance.GetTextValue ("notification_title"),
						LanguageManager.Instance.GetTextValue ("notification_return_day3"),
						notificationTime);

				var day4 = Helpers.GetServerDateTime ().AddDays (NOTIFICATION_DAY_4);
				notificationTime = Helpers.LocalTimeToUnixTime (Helpers.SetDateHours (NOTIFICATION_DAY_4_HOURS, day4));
				NotificationHelper.CreateNotification (
						LanguageManager.Instance.GetTextValue ("notification_title"),
						LanguageManager.Instance.GetTextValue ("notification_return_day4"),
						notificationTime);

				var day5 = Helpers.GetServerDateTime ().AddDays (NOTIFICATION_DAY_5);
				notificationTime = Helpers.LocalTimeToUnixTime (Helpers.SetDateHours (NOTIFICATION_DAY_5_HOURS, day5));
				NotificationHelper.CreateNotification (
						LanguageManager.Instance.GetTextValue ("notification_title"),
						LanguageManager.Instance.GetTextValue ("notification_return_day5"),
						notificationTime);
		}

    #region GUI Functions
    /// <summary>
    /// Computed once as 0.5% of the screen width, for example 9.6 pixels at 1920 wide, and then
    /// cached in a static; a later change of resolution does not update it.
    /// </summary>
    public static float MoveDelta {
		get {
			if (_moveDelta == 0)
			{
				_moveDelta = Screen.width * 0.005f;
			}
			return _moveDelta;
		}
	}


		/// <summary>
		/// Returns null with a warning for unknown names; callers must handle the null.
		/// </summary>
		public Sprite GetImage (string imageName)
		{
				if (!_images.ContainsKey (imageName)) {
						Debug.LogWarning ("Image is missing: " + imageName);
						return null;
				}
				return _images [imageName];
		}
    #endregion GUI Functions
		/// <summary>
		/// The player's own state, whether at home or visiting a neighbour.
		/// </summary>
		public GameState alwaysMyGameState {
				get {
						return !atFriendsFarm ? gameState : myGameStateAtFriend;
				}
		}

		/// <summary>
		/// A new building starts at 0,0 with fromStorage cleared; background takes over selection
		/// and placement.
		/// </summary>
		public void CreateNewBuilding (BuildingConfiguration building)
		{
				fromStorage = false;
				UserBuilding userBuilding = new UserBuilding (building, 0, 0);
				background.SelectNewBuilding (userBuilding);
		}

		/// <summary>
		/// Takes the stored building of this group type from the state and marks it as coming from
		/// storage.
		/// </summary>
		public void PlaceFromStorage (BuildingConfiguration building)
		{
		    fromStorage = true;		    
				UserBuilding userBuilding = gameState.GetStorageBuilding (building.group_type);
				background.SelectNewBuilding (userBuilding);
		}

		/// <summary>
		/// When entering a neighbour from home, the player's state is parked in
		/// myGameStateAtFriend; when hopping between neighbours it is left alone, so the parked
		/// state is not overwritten. When returning home, the save just loaded is discarded and the
		/// parked state is put back. InitializationIsDone is cleared so the per-frame checks in
		/// Update wait until the reloaded scene reaches OnReady.
		/// </summary>
		public void changeUser (string userId, JSONObject userObject, string save, bool isNeighbour)
		{	
				if (isNeighbour && !atFriendsFarm)
						myGameStateAtFriend = gameState;
				atDungeon = false;
				atFriendsFarm = isNeighbour;
				friendId = !isNeighbour ? null : userId;
				friendObject = !isNeighbour ? null : userObject;

				LoadGameState(save, false);

				if (!isNeighbour) {
						gameState = myGameStateAtFriend;
						myGameStateAtFriend = null;
				}
				InitializationIsDone = false;

				SceneManager.LoadScene (MAIN_SCENE);
		}

		public void GoToDungeon ()
		{
				StartCoroutine (OnGoToDungeon ());
		}

		/// <summary>
		/// Shows the dungeon transition and fades the sound, and only after one second sets
		/// atDungeon and loads the scene, so ReadyGUIUpdate sees the dungeon flag.
		/// </summary>
		IEnumerator OnGoToDungeon ()
		{
				InitializationIsDone = false;
				GUI.showWindow ("DungeonVisit", true);
				SoundPlayer.instance.FadeVolume (false);

				yield return new WaitForSeconds (1);
				atDungeon = true;
				SceneManager.LoadScene (DUNGEON_SCENE);
		}

		public void GoToMainScene ()
		{
				GoToMainScene (0);
		}

		public void GoToMainScene (int userBuildingId)
		{
				StartCoroutine (OnGoToMainScene (userBuildingId));
		}

		/// <summary>
		/// buildingFromDungeon is stored before the scene loads; ReadyGUIUpdate reads it to place
		/// that building, and 0 means none.
		/// </summary>
		IEnumerator OnGoToMainScene (int userBuildingId)
		{
				InitializationIsDone = false;
				GUI.showWindow ("DungeonVisit", false);
				buildingFromDungeon = userBuildingId;
				SoundPlayer.instance.FadeVolume (false);


				yield return new WaitForSeconds (1);
				atDungeon = false;
				SceneManager.LoadScene (MAIN_SCENE);
		}

		public void MakeActionWithDelay (int delay, Action action)
		{
				StartCoroutine (makeAction (delay, action));
		}

		/// <summary>
		/// WaitForSeconds uses scaled time, so the delay stretches or stops with Time.timeScale.
		/// </summary>
		IEnumerator makeAction (int delay, Action action)
		{
				yield return new WaitForSeconds (delay);
				action.Invoke ();
		}

		/// <summary>
		/// The home location is checked first and the dungeon second; both also need IsReady, which
		/// Start sets.
		/// </summary>
		public void CheckReady ()
		{
				//Если локация загружена и GUI загружен
				if (IsReady && background != null && background.IsReady && GUI != null && GUI.IsReady) {
						OnReady ();
				} else if (IsReady && dungeon != null && dungeon.IsReady && GUI != null && GUI.IsReady) {
						OnDungeonReady ();
				}
		}

		public void OnDungeonReady ()
		{
				ReadyGUIUpdate ();
				TutorialEngine.Process ();
		}

		/// <summary>
		/// In the dungeon only the dungeon layout is applied. On the map, a non-zero
		/// buildingFromDungeon switches to edit mode and places that building at the zero position,
		/// already selected; otherwise the normal mode is set.
		/// </summary>
		private void ReadyGUIUpdate ()
		{
				if (atDungeon) {
						GUI.normalMode.UpdateForLocation (MainGUI.LOCATION_DUNGEON);
				} else {
						GUI.normalMode.UpdateForLocation (MainGUI.LOCATION_MAP);
						if (buildingFromDungeon != 0) {
								UserBuilding userBuilding = gameState.buildingsHolder.dict [buildingFromDungeon];
								GUI.setEditMode ();
								Building goCreated = location.PlaceNewBuilding (userBuilding, Vector2.zero);
								background.SelectedBuilding (goCreated);
						} else {
				    GUI.setMode(MainGUI.MODE_NORMAL);
						}
				}
		}

		/// <summary>
		/// Runs once the scene and GUI are ready: it sets up purchasing and ads, shows the daily
		/// bonus or starts the tutorial, runs the order, boat and UFO generators, and only then
		/// sets InitializationIsDone, which enables the per-frame checks in Update. The session
		/// counter keeps the larger of the saved value and PlayerPrefs and writes it back to both.
		/// The call to the Android activity's hideProgress comes near the end.
		/// </summary>
		public void OnReady ()
		{
				ReadyGUIUpdate ();

				InitializePurchasing ();

				AdsHelpers.InitializeUnityAds ();

				Chartboost.cacheRewardedVideo (CBLocation.locationFromName("CrossPromo"));
				AdsChest.CheckConditions ();

				GUI.CheckActions ();

				// If the bonus can be doubled by an ad, the window waits up to 10 for an ad to
				// load; in both cases the tutorial starts only after the bonus windows close.
				// Without a bonus the tutorial starts here.
				if (DailyBonusWindow.CanTakeDailyBonus ()) {
						var placement = "dailyBonus";
						if (AdsHelpers.MayBeDoubled(placement))
						{
								StartCoroutine(ShowDailyBonusDelayed(placement, 10));
						}
						else
						{
								ShowDailyBonusImmediately();
						}
				} else {
						TutorialEngine.Start();
						TutorialEngine.Process();
				}

				Debug.Log ("Ready for action");
				Debug.Log (LanguageManager.Instance.CurrentlyLoadedCulture.englishName);

				gameState.CheckCanceledOrders (() => {//Check canceled orders
						return;
				});
				OrdersGenerator.CheckCount (); 
				BoatsGenerator.CheckBoats ();
				UFOGenerator.CheckEvents ();

				InitializationIsDone = true;

		GUI.UpdateIndicators();

		var diaryButtonBook = GUI.normalMode.diaryButton.transform.Find("Diary_Button_Book").gameObject;
		var diaryButtonHero = GUI.normalMode.diaryButton.transform.Find("Diary_Button_Hero").gameObject;

		diaryButtonBook.SetActive(true);
		diaryButtonHero.SetActive(false);
		GUI.UpdateDiaryIndicator();

				int userLevel = gameState.getUserLevel ();
				// The flying chest is hidden at neighbours and below level 3.
				if (atFriendsFarm || userLevel < 3) {
						GUI.FlyingChest.SetActive (false);
				}

		if (instance.TutorialEngine.IsQuestCompleted ("Tutorial_00")) {
				SoundPlayer.instance.currentBackground.Play ();
		}

		GUI.UpdateGUIButtons ();

				//Session numbers
				int sessionNums = PlayerPrefs.GetInt ("sessionNums");
		gameState.SessionNum = Math.Max(gameState.SessionNum, sessionNums);
				PlayerPrefs.SetInt ("sessionNums", gameState.SessionNum);

				AndroidJavaClass UnityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject> ("currentActivity");
				currentActivity.Call ("hideProgress");
				gameState.achievementCounter.SetCalculatableCounts ();
				achievementManager.UpdateBuildingIndicator ();		
				AnalyticsProcessor.TrackAppLoadTime ();
		GenerateSpecialOffers();
		TryToShowSpecialOffers();
				Evaluate25Action (true);
				gameState.suitcaseSuperdeal.StartNew();
				NotificationHelper.ClearOldNotifications ();
		}

		/// <summary>
		/// Waits until an ad for the placement is available or Helpers.GetUnityTime passes
		/// startTime + delay. For example, with start 100 and delay 10, the window opens at 111 at
		/// the latest, or earlier if an ad loads.
		/// </summary>
		IEnumerator ShowDailyBonusDelayed (string placement, int delay)
		{
				int startTime = Helpers.GetUnityTime ();
				yield return new WaitUntil (() => AdsHelpers.HasAd (placement) || Helpers.GetUnityTime () > startTime + delay);
				ShowDailyBonusImmediately ();
				Debug.Log ("__AD Delay of doubling bonus in seconds: " + (Helpers.GetUnityTime () - startTime));
		}

		/// <summary>
		/// The close-all callback is set before the window opens, so the tutorial starts only once
		/// the bonus window and anything queued after it have closed.
		/// </summary>
		private void ShowDailyBonusImmediately ()
		{
				GUI.OnCloseAllWindows = () => {
						TutorialEngine.Start ();
						TutorialEngine.Process ();
				};
				GUI.showWindow ("DailyBonusWindow");
		}

	    #region Dungeon
		public int buildingFromDungeon;
		public bool fromStorage;
	    #endregion

		[HideInInspector]
		public bool
				InitializationIsDone;

		/// <summary>
		/// Allows one special-offer pop-up attempt per session; cleared by the first
		/// TryToShowSpecialOffers call that gets past its purchase and offers checks.
		/// </summary>
		private bool showSpecialOfferInSession = true;

		public const string
				SUPERFARM_TALRINIX_ID = "408";

		/// <summary>
		/// Price and currency of the last purchase, saved in ProcessPurchase and sent to analytics
		/// after validation; _lastTransactionID is used by ValidatorCB to drop a repeated
		/// transaction.
		/// </summary>
		private decimal
				lastLocalizedPrice;
		private string lastISOCurrencyCode = string.Empty;
		private string _lastTransactionID = string.Empty;

		public bool
				purchaseInitialized;
	    #region StoreController
	    public IStoreController StoreController;             // The Unity Purchasing system.
				public IExtensionProvider
				StoreExtensions;                     // The store-specific Purchasing subsystems.
	    #endregion
	    #region ServerActions
	    public ServerActions ServerActions;
	    #endregion

	    /// <summary>
	    /// Registers each item pack as a consumable under its numeric id and each subscription
	    /// under its stringId, adding a Google Play or App Store id only when that id is non-empty.
	    /// Initialization is asynchronous, and the result arrives in OnInitialized or
	    /// OnInitializeFailed.
	    /// </summary>
	    public void InitializePurchasing ()
	    {
	        //The first phase of initialization is to create a ConfigurationBuilder object that contains a collection of purchasable products.
	        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

	        #region FILLING_THE_BUILDER

	        // Add all products to the builder
	        List<ItemPackConfiguration> itemPackList = GameConfiguration.itemPackConfiguration.list;
	        foreach (ItemPackConfiguration item in itemPackList)
	        {
		        
	            IDs ids = new IDs();
                if (!string.IsNullOrEmpty(item.google_id))
	            {
	                ids.Add(item.google_id, GooglePlay.Name);
	            }
                if (!string.IsNullOrEmpty(item.apple_id))
	            {
	                ids.Add(item.apple_id, AppleAppStore.Name);
	            }
	            builder.AddProduct(item.id.ToString(), ProductType.Consumable, ids);
	        }

	        #endregion
	        // Add subscriptions
	        List<SubscriptionConfiguration> subscriptionList = GameConfiguration.subscriptionConfiguration.list;
	        foreach (SubscriptionConfiguration subscriptionConfiguration in subscriptionList)
	        {
		        
	            IDs ids = new IDs();
                if (!string.IsNullOrEmpty(subscriptionConfiguration.apple_id))
                {
	                ids.Add(subscriptionConfiguration.apple_id, AppleAppStore.Name);
	            }
	            if (!string.IsNullOrEmpty(subscriptionConfiguration.google_id))
	            {
		            ids.Add(subscriptionConfiguration.google_id, GooglePlay.Name);
	            }
	
	            builder.AddProduct(subscriptionConfiguration.stringId, ProductType.Subscription, ids);
	        }

	        // Start IAP service
			    UnityPurchasing.Initialize (this, builder);	        // Initialize IAP service
	    }

	    /// <summary>
	    /// For each product with a receipt, the receipt is read as Google purchase data and matched
	    /// to a subscription by product id. purchaseTime is in milliseconds, so its last three
	    /// digits are cut off: "1600000000000" becomes 1600000000, and a 7-day subscription then
	    /// ends at 1600604800. A subscription is deactivated when purchaseState is not 0 or when it
	    /// does not renew and its end has passed; otherwise it is marked active. If none stays
	    /// active, all subscriptions are cleared.
	    /// </summary>
	    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	    {
	        this.StoreController = controller;
	        this.StoreExtensions = extensions;

		Debug.Log ("__PURCHASE ON INITIALIZED");
		
			    bool isSubscription = false;
			    foreach (Product product in controller.products.all) {
				    GooglePurchaseData purchaseData = new GooglePurchaseData(product.receipt);
				    if (product.hasReceipt) {
					    Debug.Log ("__PURCHASE autoRenewing " + purchaseData.json.autoRenewing);
					    Debug.Log ("__PURCHASE orderId " + purchaseData.json.orderId);
					    Debug.Log ("__PURCHASE packageName " + purchaseData.json.packageName);
					    Debug.Log ("__PURCHASE productId " + purchaseData.json.productId);
					    Debug.Log ("__PURCHASE purchaseTime " + purchaseData.json.purchaseTime);
					    Debug.Log ("__PURCHASE purchaseState " + purchaseData.json.purchaseState);
	            
					    UserSubscription subscription = gameState.GetSubscriptionByGoogleId (purchaseData.json.productId);
					    if (subscription != null && purchaseData.json.purchaseTime.Length > 3) {
							    bool autoRenewing = bool.Parse (purchaseData.json.autoRenewing);
							    int purchaseTime = int.Parse (purchaseData.json.purchaseTime.Substring (0, purchaseData.json.purchaseTime.Length - 3));
							    
							    int addTime = subscription.configuration.duration * ACTION_25_TIME_DELTA;
					            bool isAfter = (purchaseTime + addTime) < Helpers.GetCurrentTime();
							    bool purchased = int.Parse (purchaseData.json.purchaseState) == 0;
					            bool needDeactivate = !purchased || (!autoRenewing && isAfter);
					    		if (needDeactivate) {
							        gameState.DeactivateSubscriptionByGoogleId (subscription.configuration.google_id);
					            } else {
								        subscription.isAcitve = true;
								        isSubscription = true;
					            }
	                } 
	            }
	        }

		    if (!isSubscription) {
			        gameState.DeactivateAllSubscriptions();
		    }
		    // Setting this lets TryToShowSpecialOffers proceed, which is why it is called straight
		    // after.
		    purchaseInitialized = true;

		TryToShowSpecialOffers ();
	        UpdateBank();
	    }

	    /// <summary>
	    /// Decodes the base64 receipt, validates it with AppleValidator against AppleTangle data,
	    /// and activates the first in-app subscription whose expiration is later than the current
	    /// time, then stops. The comparison is done in UTC.
	    /// </summary>
	    private void HandleAppleReceipt (string receiptString)
	    {
		    byte[] receiptData = Convert.FromBase64String (receiptString);
		    Debug.Log ("__PURCHASE ON INITIALIZED receiptData " + receiptData);
		    var validator = new AppleValidator (AppleTangle.Data ());

		    AppleReceipt receipt = validator.Validate (receiptData);
		
		    Debug.Log ("__PURCHASE ON INITIALIZED receipt " + receipt);		

		    Debug.Log ("__PURCHASE receipt.bundleID " + receipt.bundleID);
		    Debug.Log ("__PURCHASE receipt.receiptCreationDate " + receipt.receiptCreationDate);

		    foreach (AppleInAppPurchaseReceipt inAppPurchaseReceipt in receipt.inAppPurchaseReceipts)
		    {
				Debug.Log ("__PURCHASE quantity " + inAppPurchaseReceipt.quantity);
				Debug.Log ("__PURCHASE productID " + inAppPurchaseReceipt.productID);
				Debug.Log ("__PURCHASE transactionID " + inAppPurchaseReceipt.transactionID);
				Debug.Log ("__PURCHASE originalTransactionIdentifier " + inAppPurchaseReceipt.originalTransactionIdentifier);
				Debug.Log ("__PURCHASE purchaseDate " + inAppPurchaseReceipt.purchaseDate);
				Debug.Log ("__PURCHASE originalPurchaseDate " + inAppPurchaseReceipt.originalPurchaseDate);
				Debug.Log ("__PURCHASE subscriptionExpirationDate " + inAppPurchaseReceipt.subscriptionExpirationDate);
				Debug.Log ("__PURCHASE cancellationDate " + inAppPurchaseReceipt.cancellationDate);


				Debug.Log ("__PURCHASE purchaseDate UNIVERSAL " + inAppPurchaseReceipt.purchaseDate.ToUniversalTime());
				Debug.Log ("__PURCHASE originalPurchaseDate UNIVERSAL " + inAppPurchaseReceipt.originalPurchaseDate.ToUniversalTime());
				Debug.Log ("__PURCHASE subscriptionExpirationDate UNIVERSAL " + inAppPurchaseReceipt.subscriptionExpirationDate.ToUniversalTime());
				Debug.Log ("__PURCHASE cancellationDate UNIVERSAL " + inAppPurchaseReceipt.cancellationDate.ToUniversalTime());

				DateTime serverTime = Helpers.GetServerDateTime();
				DateTime currentTime = Helpers.UnixTimeStampToDateTime(Helpers.GetCurrentTime());

				Debug.Log ("__PURCHASE server time " + serverTime + " current time " + currentTime);
				Debug.Log ("__PURCHASE server time UNIVERSAL " + serverTime.ToUniversalTime() + " current time " + currentTime.ToUniversalTime());

				DateTime dateTime = currentTime.ToUniversalTime ();
				DateTime expireTime = inAppPurchaseReceipt.subscriptionExpirationDate.ToUniversalTime();

				bool isActive = DateTime.Compare(dateTime, expireTime) < 0;
				Debug.Log ("__PURCHASE COMPARE " + dateTime + " " + expireTime + " is active " + isActive);

				if (isActive) {
					gameState.ActivateSubscriptionByAppleId(inAppPurchaseReceipt.productID);
					return;
				}
		    }
	    }

	    public void OnInitializeFailed(InitializationFailureReason error)
	    {
	        Debug.Log("IAP FAIL " + error);
	    }


		/// <summary>
		/// Returning Pending keeps the transaction open in the store until ValidatorCB confirms it
		/// after server validation; the price metadata is kept for analytics.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs e)
		{
			Debug.Log ("__PURCHASE Start ProcessPurchase product = " + e.purchasedProduct.definition.id);
			lastISOCurrencyCode = e.purchasedProduct.metadata.isoCurrencyCode;
			lastLocalizedPrice = e.purchasedProduct.metadata.localizedPrice;

		    PrepareAndValidateData (e.purchasedProduct.receipt);
		    return PurchaseProcessingResult.Pending;
		}
		
		/// <summary>
		/// Fills the validator request from the Google purchase data. An unparsable receipt returns
		/// without validating, so the purchase stays pending and nothing is granted.
		/// </summary>
		void PrepareAndValidateData(string receipt) {

			IAPvalidator.Data data = new IAPvalidator.Data();

			GooglePurchaseData purchaseData = new GooglePurchaseData (receipt);
			if (!purchaseData.parseResult) {
				return;
			}

			data.timeUTC = purchaseData.json.purchaseTime;
			data.productID = purchaseData.json.productId;
			data.token = purchaseData.json.purchaseToken;
			data.storeID = IAPvalidator.StoreID.GP;
			data.packageName = Application.identifier;
			data.appID = SUPERFARM_TALRINIX_ID;
			data.cb = this.ValidatorCB;

			Debug.Log ("__PURCHASE PrepareAndValidateData before validate");
			IAPvalidator.Instance().Validate(data);
		}

		/// <summary>
		/// On OK the product is found by its store-specific id. A non-NonConsumable product whose
		/// transaction id matches the last confirmed one is dropped without being granted again;
		/// only that one previous id is compared. Otherwise the purchase is confirmed and then
		/// granted. Error and Fail only show different error texts and leave the purchase
		/// unconfirmed.
		/// </summary>
		private void ValidatorCB(IAPvalidator.Result res, string productID) {

			Debug.Log ("__PURCHASE ValidatorCB Validation result " + res);
			Debug.Log ("__PURCHASE ValidatorCB product id " + productID);
			
			switch (res) 
			{
			case IAPvalidator.Result.OK:
				{
					Product purchasedProduct =  StoreController.products.WithStoreSpecificID(productID);
					if (purchasedProduct.definition.type != ProductType.NonConsumable) {
						//   (1) Store the transactionID so that duplicate transactions can be
						// discarded in the future
						if (purchasedProduct.transactionID == _lastTransactionID) {
							Debug.Log("__PURCHASE ValidatorCB duplicate transaction:  " + this._lastTransactionID);
							return;
						}
						_lastTransactionID = purchasedProduct.transactionID; 
						//   (2) Ask the store to mark the transaction complete
						// release lock(s) of the current transaction and allow new ones to occur in the future
						StoreController.ConfirmPendingPurchase(purchasedProduct);
					} else {
							StoreController.ConfirmPendingPurchase (purchasedProduct);
					}
						Debug.Log("__PURCHASE ValidatorCB CONFIRMED");
					HandlePurchaseAfterValidation (productID);
					Debug.Log("__PURCHASE ValidatorCB after Handling result OK");
					break;
				}
			case IAPvalidator.Result.Error: 
				{
					List <string> forErrorWindow = new List<string>() {
						string.Empty, 
						LanguageManager.Instance.GetTextValue ("validation_cant_check"), 
						"Ok"
					};


		            GameManager.instance.GUI.showWindow ("ErrorWindow", forErrorWindow, () =>  {
									return;
							});
					break;
				}
			case IAPvalidator.Result.Fail: 
				{
					List<string> forErrorWindow = new List<string>() {
						string.Empty, 
						LanguageManager.Instance.GetTextValue ("validation_not_aprouve"), 
						"Ok"
					};
					
					
					GameManager.instance.GUI.showWindow ("ErrorWindow", forErrorWindow, () => {
						return;
					});
					
					break;
				}
			}		
		}

	    /// <summary>
	    /// Product ids containing "subscription" activate that subscription. Otherwise, the first
	    /// item pack with this Google id is granted. Its results are filtered by the player's
	    /// level, with both bounds inclusive, adjusted for the suitcase deal and the bank doubling
	    /// action, and topped up by any running 25% bank bonus. Payment stats, the action badge and
	    /// the bank are then updated. Analytics are tracked in every case, with a receipt value of
	    /// 0 and empty names for subscriptions.
	    /// </summary>
	    public void HandlePurchaseAfterValidation(string productId)
	    {
		    var isSubscription = productId.Contains("subscription");

		    string actionType = String.Empty;
		    string itemName = String.Empty;
		    int lastReceiptInt = 0;

		    if (isSubscription) {
				      actionType = "Subscription";
		        
				      Debug.Log ("__PURCHASE HandlePurchaseAfterValidation ACTIVATE SUBSCRIPTION " + productId);
				      gameState.ActivateSubscriptionByGoogleId(productId);
		        
				      UpdateBank();
		    } else if (GameConfiguration.itemPackConfiguration.list.Any((ItemPackConfiguration itemPackConfiguration) => {
				      return itemPackConfiguration.google_id == productId;
				    })) {
			        int userLevel = alwaysMyGameState.getUserLevel();
				      ItemPackConfiguration itemPack = GameConfiguration.itemPackConfiguration.list.Where((ItemPackConfiguration itemPackConfiguration) => {
				        return itemPackConfiguration.google_id == productId;
				      }).ToList()[0];

				Debug.Log ("__PURCHASE HandlePurchaseAfterValidation Processing " + productId);
				      if (itemPack.IsSpecialOffer) {
				        gameState.boughtSpecialOffers.Add(itemPack.id);
				      }
		        
				      List<ItemPackResultConfiguration> itemPackResultsToAdd =
				          GameConfiguration.itemPackResultConfiguration.list.Where(
				              (ItemPackResultConfiguration itemPackResult) => {
				                return itemPackResult.item_pack_id == itemPack.id &&
		                       userLevel >= itemPackResult.min_user_level &&
		                       userLevel <= itemPackResult.max_user_level;})
		                       .ToList();
		        
				      // For the suitcase deal, the crystal count comes from suitcaseSuperdeal and
				      // not from the configuration, and the deal is marked bought.
				      if (itemPack.IsSuitcase)
	            {
	                foreach (var i in itemPackResultsToAdd)
	                {
	                    if (i.item_id == ResourceType.CRYSTAL)
	                    {
	                        i.item_count = gameState.suitcaseSuperdeal.CrystalsCount;
	                    }
	                }
	                gameState.suitcaseSuperdeal.isBought = true;
	            }

		        // During the bank doubling action, copies are made with crystals doubled and other
		        // items unchanged; for example 50 crystals and 1000 coins become 100 and 1000.
		        if (this.HasBankX2Action() && itemPack.IsBankPack) {
			        List<ItemPackResultConfiguration> newList = new List<ItemPackResultConfiguration>();
			        foreach (ItemPackResultConfiguration i in itemPackResultsToAdd) {
				        ItemPackResultConfiguration newItem = new ItemPackResultConfiguration();
				        newItem.item_id = i.item_id;
				        newItem.item_count = i.item_id != ResourceType.CRYSTAL
					        ? i.item_count : i.item_count * 2;
				        newList.Add(newItem);
			        }
			        itemPackResultsToAdd = newList;
		        }
				      // Add resources to the user according to itemPack
				      List<ItemPackResultConfiguration> itemPackResultsAdd25PercList = null;
		        bool isPack = itemPack.IsBankPack;
				      // Each item with a running 25% action gets an extra ceil(25%) of its count,
				      // for example 50 crystals give 13. The doubling action and this bonus do not
				      // stack, because IsRunning25Action returns false while HasBankX2Action is
				      // true.
				      if (isPack && IsRunning25Action()) {
	                foreach (ItemPackResultConfiguration item in itemPackResultsToAdd)
	                {
				              if (!IsRunning25Action(item.item_id)) {
		                    continue;
	                    }
				              int addInt25 = (int) Math.Ceiling(item.item_count * 0.25f);
	                    if (addInt25 == 0)
	                    {
	                        continue;
	                    }
				        itemPackResultsAdd25PercList = new List<ItemPackResultConfiguration>();
				              ItemPackResultConfiguration addItem25 = new ItemPackResultConfiguration();
				              addItem25.item_id = item.item_id;
				              addItem25.item_count = addInt25;
				              itemPackResultsAdd25PercList.Add(addItem25);
				          }
				      }

				      alwaysMyGameState.AddItems<ItemPackResultConfiguration>(itemPackResultsToAdd, "Bank", itemPack.id);
				      FlyingIcon.AnimateIcons<ItemPackResultConfiguration>(itemPackResultsToAdd, GUI.normalMode.transform);

				      if (itemPackResultsAdd25PercList != null) {
				          alwaysMyGameState.AddItems<ItemPackResultConfiguration>(itemPackResultsAdd25PercList, "Bank25Bonus", itemPack.id);
				        FlyingIcon.AnimateIcons<ItemPackResultConfiguration>(itemPackResultsAdd25PercList, GUI.normalMode.transform);
				      }

		        
				      // Adds the pack's cost times 100, rounded; for example a cost of 4.99 adds
				      // 499. The same value is reused as the analytics receipt value.
				      alwaysMyGameState.PaySum += Mathf.RoundToInt(
				          GameConfiguration.itemPackCostConfiguration.list.Where((ItemPackCostConfiguration itemPackCost) => {
				            return itemPackCost.item_pack_id == itemPack.id;
				          }).ToList()[0].item_count * 100);
				      
				      alwaysMyGameState.PayCount++;
				      Debug.Log("Pay sum: " + alwaysMyGameState.PaySum + " Pay count: " + alwaysMyGameState.PayCount);
		        
				      lastReceiptInt = Mathf.RoundToInt(
				          GameConfiguration.itemPackCostConfiguration.list.Where((ItemPackCostConfiguration itemPackCost) => {
				            return itemPackCost.item_pack_id == itemPack.id;
				          }).ToList()[0].item_count * 100);

					  actionType = itemPack.action_type == 0 ? "Bank" : "Action";
					  // The analytics item name comes only from the first result: "Crystal" if it
					  // is crystals, "Coins" otherwise.
					  itemName = itemPackResultsToAdd[0].item_id == ResourceType.CRYSTAL ? "Crystal" : "Coins";

					// Only the user action for this pack with the latest finish time is marked as
					// taken.
					List<UserAction> userActions = alwaysMyGameState.actionsHolder.list.Where((UserAction userAction) => {
						return userAction.action_id == itemPack.id;
					}).OrderByDescending((UserAction userAction) => {
						return userAction.finish_time;
					}).ToList();
					if (userActions.Count > 0) {
							userActions[0].get = 1;
					}
					GUI.normalMode.UpdateActionBadge();
					UpdateBank();

					SoundPlayer.instance.PlayFanfar();
					GUI.CloseActionWindows();

	    	}
	      AnalyticsProcessor.TrackPurchase(lastISOCurrencyCode, lastLocalizedPrice, lastReceiptInt, itemName, actionType, productId);
	    }

		/// <summary>
		/// A duplicate transaction is sent for validation again, so ValidatorCB can grant and
		/// confirm it or drop it as a repeat. A purchase that is already pending shows an error
		/// window with a fixed Russian-language text.
		/// </summary>
		public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
		{
			Debug.LogWarning ("__PURCHASE OnPurchaseFailed failed " + failureReason.ToString ());
			if (failureReason == PurchaseFailureReason.DuplicateTransaction) {
					Debug.Log("__PURCHASE OnPurchaseFailed FinishAdditionalTransaction id = " + product.definition.id + " transactionID = " + product.transactionID);
			        PrepareAndValidateData(product.receipt);
				
			}
			if (failureReason == PurchaseFailureReason.ExistingPurchasePending) {
				List<string> forErrorWindow = new List<string>() {
					"Заголовок",          
					"Покупка обрабатывается, пожалуйста подождите",
					"Ok"
				};
			
			
				GameManager.instance.GUI.showWindow ("ErrorWindow", forErrorWindow, () => {
					return;
				});
			}

		}
		#region AdsChest
		/// <summary>
		/// Restores the sounds and music that OnShouldDisplayRewardedVideo muted, then lets
		/// AdsHelpers run the reward callback.
		/// </summary>
		private void OnDidCompleteRewardedVideo(CBLocation location, int reward) {
			if (SoundEnabledBeforeAd) {
				SoundPlayer.instance.SetSoundsEnabled (true);
			}
			if (MusicEnabledBeforeAd) {
				SoundPlayer.instance.SetMusicEnabled (true);
			}
			AdsHelpers.InvokeCallback();
		}
		
		/// <summary>
		/// Closing the video only restores audio and grants nothing.
		/// </summary>
		private void OnDidCloseRewardedVideo(CBLocation location) {
			if (SoundEnabledBeforeAd) {
				SoundPlayer.instance.SetSoundsEnabled (true);
			}
			if (MusicEnabledBeforeAd) {
				SoundPlayer.instance.SetMusicEnabled (true);
			}
		}
		
		/// <summary>
		/// Records which audio was on and mutes it before the video plays; returning true lets
		/// Chartboost show every rewarded video.
		/// </summary>
		private bool OnShouldDisplayRewardedVideo(CBLocation location) {
			if (gameState.SoundsEnabled) {
				 SoundEnabledBeforeAd = true;
				 SoundPlayer.instance.SetSoundsEnabled (false);
			}
			if (gameState.MusicEnabled) {
				MusicEnabledBeforeAd = true;
				SoundPlayer.instance.SetMusicEnabled (false);
			}
			return true;
		}

		/// <summary>
		/// Time the network was first seen unreachable, or 0 while it is reachable or not yet
		/// counted.
		/// </summary>
		private int _timeFromPreviousNoNetwork = 0;

		#endregion

		#region SpecialOffers
		/// <summary>
		/// Offers are regenerated when more than time_special seconds have passed since the last
		/// generation, and UpdateSpecialOffers is scheduled for when the current set expires. For
		/// example, with 3600 seconds, generation at 1000 and a current time of 2800, the next call
		/// comes in 1800 seconds.
		/// </summary>
		public void GenerateSpecialOffers ()
		{
				int specialTime = Convert.ToInt32 (GameConfiguration.GetCustomVariable ("time_special"));
				bool needGenerate = Helpers.GetCurrentTime () - gameState.specialOfferGenerateTime > specialTime;
				if (needGenerate) {
						gameState.specialOfferGenerateTime = Helpers.GetCurrentTime ();
						gameState.specialOffers = SpecialOffersGenerator.Generate ();
						gameState.specialOfferShown = false;
						Invoke ("UpdateSpecialOffers", specialTime);
				} else {
						Invoke ("UpdateSpecialOffers", gameState.specialOfferGenerateTime + specialTime - Helpers.GetCurrentTime ());
				}
		}

		/// <summary>
		/// Regenerating schedules the next call again, so offers keep refreshing for as long as
		/// this object lives.
		/// </summary>
		public void UpdateSpecialOffers ()
		{
				GenerateSpecialOffers ();
				UpdateBank ();
		}

		/// <summary>
		/// GetWindow("Bank") must return a window; it is refreshed only while active.
		/// </summary>
		public void UpdateBank ()
		{
				GameObject bankWindow = GUI.GetWindow ("Bank");
				if (bankWindow.activeSelf) {
						bankWindow.GetComponent<BankWindow> ().UpdateBank ();
				}
		}

		/// <summary>
		/// The time at which the current special offers expire and GenerateSpecialOffers replaces
		/// them.
		/// </summary>
		public int NextSpecialOffersTime {
				get {
						int specialTime = Convert.ToInt32 (GameConfiguration.GetCustomVariable ("time_special"));
						return gameState.specialOfferGenerateTime + specialTime;
				}
		}

		/// <summary>
		/// Returns null before the store has initialized.
		/// </summary>
		public Product GetPurchaseProduct (string productId)
		{
				return StoreController == null ? null : StoreController.products.WithID (productId);
		}

		/// <summary>
		/// OnReady calls this before purchasing has finished initializing, so that call returns
		/// early, and the call from OnInitialized is the one that decides. A random unbought offer
		/// is queued only at home, at level 8 or above, with no tutorial running and no offer shown
		/// yet; this session's chance is used up whether or not one is queued.
		/// </summary>
		public void TryToShowSpecialOffers ()
		{
				if (!purchaseInitialized || gameState.specialOffers == null) {
						return;
				}

				bool levelIsEnough = gameState.getUserLevel () >= 8;
				List<ItemPackConfiguration> notBoughtOffers = new List<ItemPackConfiguration> ();
				foreach (ItemPackConfiguration offer in gameState.specialOffers) {
						if (!offer.IsBought) {
								notBoughtOffers.Add (offer);
						}
				}

				if (!atFriendsFarm && levelIsEnough && !TutorialIsActive && notBoughtOffers.Count > 0 && !gameState.specialOfferShown && showSpecialOfferInSession) {
						ItemPackConfiguration offerToShow = notBoughtOffers [UnityEngine.Random.Range (0, notBoughtOffers.Count)];
						GUI.QueueWindow ("PopUp_Pack", offerToShow.id, null);
				}
				showSpecialOfferInSession = false;
		}
		#endregion

		#region 25 ACTION
		/// <summary>
		/// True only at or above the configured bank_x2_level and while the current time is in
		/// [bank_x2_start, bank_x2_finish), with the finish excluded.
		/// </summary>
		public bool HasBankX2Action ()
		{
				int minLevel = Convert.ToInt32 (GameConfiguration.GetCustomVariable ("bank_x2_level"));
				if (gameState.getUserLevel () < minLevel) {
						return false;
				}
				int startTime = Convert.ToInt32 (GameConfiguration.GetCustomVariable ("bank_x2_start"));
				int finishTime = Convert.ToInt32 (GameConfiguration.GetCustomVariable ("bank_x2_finish"));
				int currentTime = Helpers.GetCurrentTime ();
				if (currentTime < startTime || currentTime >= finishTime) {
						return false;
				}
				return true;
		}

		/// <summary>
		/// Skipped during the doubling action and below level 8; crystals use a threshold of 5, and
		/// item 2, whose times live in the coins fields, uses 100.
		/// </summary>
		public void Evaluate25Action (bool fromStart)
		{
				if (HasBankX2Action ()) {
						return;
				}
				if (gameState.getUserLevel () < 8) {
						return;
				}
				Evaluate25ActionById (ResourceType.CRYSTAL, ref gameState.action25CrystalsStartTime, ref gameState.action25CrystalsFinishTime, fromStart, 5);
				Evaluate25ActionById (2, ref gameState.action25CoinsStartTime, ref gameState.action25CoinsFinishTime, fromStart, 100);
		}

		/// <summary>
		/// startTime and finishTime act as a small state machine. Both -1 means idle; a future
		/// start with finish -1 means waiting; a past start with finish -1 means ready; both set
		/// means running or expired. Below the threshold, an idle action is scheduled to become
		/// ready a day later, and a ready one starts on a launch (fromStart) with the bank pop-up,
		/// running for one day. An expired one resets and is rescheduled at once. At or above the
		/// threshold, the action resets to idle.
		/// </summary>
		private void Evaluate25ActionById (int itemId, ref int startTime, ref int finishTime, bool fromStart, int minItemCount)
		{
				int itemCount = gameState.getItemCount (itemId, false);
				if (itemCount < minItemCount) {
						print ("_25Action Try to start");
						// Only one 25% action may start while either one is running.
						if (IsRunning25Action ()) {
								return;
						}
						int currentTime = Helpers.GetCurrentTime ();
						bool canStart = startTime > 0 && startTime < currentTime && finishTime < 0;
						print ("Remain " + (startTime - currentTime));
						if (fromStart && canStart) {
								print ("_25Action Start");
								GUI.QueueWindow ("PopUp_bankbonus", null, null);
								startTime = currentTime;
								finishTime = currentTime + ACTION_25_TIME_DELTA;
								return;
						}
						bool isExpired = startTime < currentTime && finishTime < currentTime && finishTime > 0;
						if (isExpired) {
								print ("_25Action is expired, reset");
								startTime = -1;
								finishTime = -1;
						}
						if (startTime < 0) {
								print ("_25Action Can start. Wait " + ACTION_25_TIME_DELTA);
								startTime = currentTime + ACTION_25_TIME_DELTA;
								finishTime = -1;
						}
				} else {
						print ("_25Action More than need. Reset");
						startTime = -1;
						finishTime = -1;
				}
		}

		/// <summary>
		/// Crystals take priority when both are running; 0 means none.
		/// </summary>
		public int GetRunning25ActionItemId ()
		{
				if (IsRunning25Action (ResourceType.CRYSTAL)) {
						return ResourceType.CRYSTAL;
				}
				if (IsRunning25Action (2)) {
						return 2;
				}
				return 0;
		}

		public bool IsRunning25Action ()
		{
				return IsRunning25Action (ResourceType.CRYSTAL) || IsRunning25Action (2);
		}

		/// <summary>
		/// Running means start &lt;= now &lt;= finish; waiting and ready states fail this because
		/// their start is in the future or their finish is -1.
		/// </summary>
		public bool IsRunning25Action (int itemId)
		{
				if (HasBankX2Action ()) {
						return false;
				}
				if (gameState.getUserLevel () < 8) {
						return false;
				}
				int currentTime = Helpers.GetCurrentTime ();
				if (itemId == ResourceType.CRYSTAL) {
						return gameState.action25CrystalsStartTime <= currentTime && gameState.action25CrystalsFinishTime >= currentTime;
				}
				if (itemId == 2) {
						return gameState.action25CoinsStartTime <= currentTime && gameState.action25CoinsFinishTime >= currentTime;
				}
				return false;
		}

		/// <summary>
		/// The longer remaining time of the two actions, or 0 if neither is running.
		/// </summary>
		public int GetRemainTime25Action ()
		{
				return Math.Max (GetRemainTime25Action (ResourceType.CRYSTAL), GetRemainTime25Action (2));
		}

		public int GetRemainTime25Action (int itemId)
		{
				if (!IsRunning25Action (itemId)) {
						return 0;
				}
				int currentTime = Helpers.GetCurrentTime ();
				if (itemId == ResourceType.CRYSTAL) {
						return gameState.action25CrystalsFinishTime - currentTime;
				}
				if (itemId == 2) {
						return gameState.action25CoinsFinishTime - currentTime;
				}
				return 0;
		}

		/// <summary>
		/// Non-positive start times count as unset and become int.MaxValue, so with neither set the
		/// result is int.MaxValue.
		/// </summary>
		private int GetNextStartTime25Action ()
		{
				int crystalsStart = gameState.action25CrystalsStartTime <= 0 ? int.MaxValue : gameState.action25CrystalsStartTime;
				int coinsStart = gameState.action25CoinsStartTime <= 0 ? int.MaxValue : gameState.action25CoinsStartTime;
				return Math.Min (crystalsStart, coinsStart);
		}
		#endregion

		/// <summary>
		/// Falls back to the raw Facebook user id when no profile info is stored for it; needs a
		/// current access token.
		/// </summary>
		public string GetUserFacebookName ()
		{
				return !facebookInfo.ContainsKey (AccessToken.CurrentAccessToken.UserId)
						? AccessToken.CurrentAccessToken.UserId
						: Helpers.DecodeStringFromUTF (facebookInfo [AccessToken.CurrentAccessToken.UserId] ["first_name"].str);
		}

		#region Friends
		/// <summary>
		/// True from the start of GetFriends until OnFriendInfoReady sees no pictures pending.
		/// </summary>
		public bool isGettingFriendsInfo = false;
		#endregion
		public bool ufoSended = false;

		// Пасхалка: нажатие на разные углы в определённлй последовательности - вызывает окошко с чит кодами.
		// Если сделать не по порядку, или будет промежуток более 3 секунд, то надо начинать спочатку.
		private static List<int> _cheatsSequence = new List<int> { 0, 0, 3, 3, 0, 1, 0, 2 };

		/// <summary>
		/// Cache for MoveDelta; 0 means not yet computed.
		/// </summary>
		static private float _moveDelta = 0;

}
