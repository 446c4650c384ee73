/*
 * Central Unity UI controller that owns the game's windows, panels, edit modes and the attention
 * badges on its buttons, and registers itself on GameManager.instance in Awake. Windows are
 * prefabs loaded from Resources by name and tracked in one name-keyed dictionary. QueueWindow
 * holds a request back while any window is active, and OnWindowClose pops that queue, hides the
 * background overlay and fires the one-shot OnCloseAllWindows. Panels come from the inspector
 * collection and are rebuilt or hidden by the Show* and HideAllPanels methods, many of which then
 * let the tutorial engine re-evaluate. UpdateIndicators recomputes badge states from game state
 * when item counts or orders change, and UpdateExpBar drives the experience bar, storing a
 * level-up callback that chains further updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using ProgressBar;
using TutorialSystem;

public class MainGUI : MonoBehaviour
{
    // Windows constants
    public static List<string> DynamicWindows = new List<string>();
    public static List<string> StaticWindows = new List<string>();
    /// <summary>
    /// Windows in this list are instantiated under this object in Awake and stay in Windows; any
    /// other window name is instantiated only on its first showWindow call. Each entry must match a
    /// prefab under Resources/Windows, and a name listed twice would make Windows.Add throw in
    /// Awake.
    /// </summary>
    public static List<string> AlwaysWindows = new List<string> {
        WINDOW_FINALIZE, WINDOW_SETTINGS, WINDOW_DOCK, WINDOW_ERROR, WINDOW_EXIT, WINDOW_CHEATS, WINDOW_ABOUT, WINDOW_ORDERS,
        WINDOW_EVENT, WINDOW_SHOP, WINDOW_DIARY, WINDOW_BANK, WINDOW_FLYING_CHEST, WINDOW_ADS_CHEST, WINDOW_FRIENDS, WINDOW_LOTTERY, WINDOW_MINE,
        WINDOW_SAVINGS, WINDOW_EVENT_FINISH, WINDOW_EVENT_INFO, WINDOW_RATE_ME, WINDOW_COLLECTION_PRIZE, WINDOW_COLLECTION_ITEM, WINDOW_NO_ENERGY,
        WINDOW_TUTOR_ANIM, WINDOW_DAILY, WINDOW_ACTION, WINDOW_HERO, WINDOW_LEVELUP, WINDOW_TEASER, WINDOW_TEASER_DUNGEON, WINDOW_STORAGE,
        WINDOW_ACHIEVEMENTS, WINDOW_DUNGEON_VISIT, WINDOW_FRIEND_VISIT, WINDOW_CANCEL_CRAFT, WINDOW_SPECIAL_OFFER_POPUP, WINDOW_CHANGE_LANGUAGE,
        WINDOW_PRIVACY, WINDOW_TERMS, WINDOW_WORKSHOP, WINDOW_ROCKPLANT, WINDOW_BANK_BONUS, WINDOW_SUITCASE
    };

    public const int LOCATION_MAP = 1;
    public const int LOCATION_DUNGEON = 2;

    // Constants
    public const int MODE_NORMAL = 1;
    public const int MODE_EDIT = 2;
    public const int MODE_STARTMAP_EDIT = 3;
    /// <summary>
    /// Keys into Panels; they must equal the GameObject names of entries in PanelsCollection,
    /// because Awake keys that dictionary by object name.
    /// </summary>
    public const string BOTTOM_ITEMS_PANEL = "BottomItemsPanel";
    public const string CRAFT_PANEL = "Craft";

    /// <summary>
    /// Each comic instance is renamed to one of these, and the IsComixNClosed checks look for a
    /// direct child with that name.
    /// </summary>
    public const string COMIX_0 = "Comix0";
    public const string COMIX_1 = "Comix1";
    public const string COMIX_2 = "Comix2";
    public const string COMIX_3 = "Comix3";

    /// <summary>
    /// Every window name serves three roles: the prefab path after Windows/ in Resources, the key
    /// in Windows, and the instance's GameObject name that CloseErrorWindow and OnWindowClose look
    /// up with transform.Find.
    /// </summary>
    public const string WINDOW_DIARY = "Diary";
    public const string WINDOW_BANK = "Bank";
    public const string WINDOW_FLYING_CHEST = "BubbleChest";
    public const string WINDOW_ADS_CHEST = "VideoAD";
    public const string WINDOW_FRIENDS = "FriendPanel";
    public const string WINDOW_LOTTERY = "Lottery";
    public const string WINDOW_MINE = "Mine";
    public const string WINDOW_SAVINGS = "SavingsWindow";
    public const string WINDOW_EVENT_FINISH = "EventFinishWindow";
    public const string WINDOW_EVENT_INFO = "EventInfoWindow";
    public const string WINDOW_RATE_ME = "RateMe";
    public const string WINDOW_COLLECTION_PRIZE = "CollectionPrizeInfo";
    public const string WINDOW_COLLECTION_ITEM = "CollectionItemInfo";
    public const string WINDOW_NO_ENERGY = "NoEnergyWindow";
    public const string WINDOW_TUTOR_ANIM = "TutorAnimWindow";
    public const string WINDOW_DAILY = "DailyBonusWindow";
    public const string WINDOW_ACTION = "PopUp_action";
    public const string WINDOW_HERO = "HeroShare";
    public const string WINDOW_LEVELUP = "LevelUpWindow";
    public const string WINDOW_TEASER = "TeaserWindow";
    public const string WINDOW_TEASER_DUNGEON = "TeaserDungeon";
    public const string WINDOW_STORAGE = "StorageWindow";
    public const string WINDOW_ACHIEVEMENTS = "Achievements";
    public const string WINDOW_DUNGEON_VISIT = "DungeonVisit";
    public const string WINDOW_FRIEND_VISIT = "FriendVisitWindow";
    public const string WINDOW_SHOP = "ShopWindow";
    public const string WINDOW_FINALIZE = "FinalizeWindow";
    public const string WINDOW_SETTINGS = "SettingsWindowNew";
    public const string WINDOW_DOCK = "DockWindow";
    public const string WINDOW_ERROR = "ErrorWindow";
    public const string WINDOW_EXIT = "ExitWindow";
    public const string WINDOW_CHEATS = "CheatsWindow";
    public const string WINDOW_ABOUT = "AboutWindow";
    public const string WINDOW_ORDERS = "Orders";
    public const string WINDOW_EVENT = "EventWindow";
    public const string WINDOW_BUY = "BuyWindow";
    public const string WINDOW_CANCEL_CRAFT = "CancelCraftWindow";
    public const string WINDOW_SPECIAL_OFFER_POPUP = "PopUp_Pack";
    public const string WINDOW_CHANGE_LANGUAGE = "LanguageWindow";
    public const string WINDOW_PRIVACY = "PrivacyWindow";
    public const string WINDOW_TERMS = "TermsWindow";
    public const string WINDOW_WORKSHOP = "WorkshopWindow";
    public const string WINDOW_TERMS_OF_USE = "PopUp_TermsOfUse";
    public const string WINDOW_ROCKPLANT = "MineCombineWindow";
    public const string WINDOW_BANK_BONUS = "PopUp_bankbonus";
    public const string WINDOW_SUITCASE = "PopUp_actionbag";

    /// <summary>
    /// WINDOW_SCROLL, WINDOW_BUY and WINDOW_TERMS_OF_USE are absent from AlwaysWindows, so
    /// showWindow instantiates them on first use.
    /// </summary>
    public const string WINDOW_SCROLL = "ScrollWindow";

    /// <summary>
    /// Name-to-instance map of every window created so far; all visibility, queue and close queries
    /// scan this map, so objects instantiated another way, such as the comics, are not seen by
    /// them.
    /// </summary>
    private Dictionary<string, GameObject> Windows = new Dictionary<string, GameObject>();

    /// <summary>
    /// A deferred showWindow request: the window name, the payload handed to Window.Init and the
    /// callback passed along with it.
    /// </summary>
    private class WindowsQueueElement
    {
        public string Name;
        public object Payload;
        public Action Callback;

        public WindowsQueueElement(string name, object payload, Action callback)
        {
            Name = name;
            Payload = payload;
            Callback = callback;
        }
    }

    [Header("Modes objects")]
    public NormalModeGUI normalMode;
    public EditModeGUI editMode;
    public GameObject editStartMode;
    public GameObject backgroundOverlay;

    /// <summary>
    /// Holds one of the MODE_* constants; setMode writes it whenever it switches mode.
    /// </summary>
    [HideInInspector]
    public int currentGameMode = MODE_NORMAL;
    /// <summary>
    /// True when the current edit session was opened with fromShop, so ApplyBuilding treats the
    /// selected building as a purchase or a placement from storage; switching to MODE_NORMAL resets
    /// it.
    /// </summary>
    [HideInInspector]
    public bool editFromShop;



    [Header("Game Objects")]
    public GameObject FlyingChest;
    public GameObject AdsChest;
    public GameObject FlyStorage;
    public GameObject TutorialArrow;
    public GameObject DialogPanel;
    public GameObject TutorialPopup;
    /// <summary>
    /// CloseCurrentWindow closes this window through its empty-space tap handler.
    /// </summary>
    [HideInInspector]
    public GameObject CurrentVisibleWindow;

    /// <summary>
    /// Filled in Awake from PanelsCollection, keyed by each object's name; indexing it with a
    /// missing name throws KeyNotFoundException.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, GameObject> Panels = new Dictionary<string, GameObject>();
    public GameObject[] PanelsCollection;

    /// <summary>
    /// First-in, first-out list of window requests made while another window was visible;
    /// OnWindowClose shows them one at a time from the front.
    /// </summary>
    private List<WindowsQueueElement> _windowsQueue = new List<WindowsQueueElement>();

    public GameObject timerIndicators;

    [Header("Indicators")]
    public ButtonIndicator FriendsIndicator;
    public ButtonIndicator BoatsIndicator;
    public ButtonIndicator OrdersIndicator;
    public ButtonIndicator DiaryIndicator;
    public ButtonIndicator ShopIndicator;
    public ButtonIndicator DungeonIndicator;
    public ButtonIndicator EventIndicator;

    /// <summary>
    /// Read by CanHidePanels: panels can only be hidden by a tap that began while a panel was
    /// already active.
    /// </summary>
    [HideInInspector]
    public bool AnyPanelIsActiveOnTouchDown;
    [HideInInspector]
    public bool AnythingWasTouchedOnTouchDown;
    [HideInInspector]
    public bool AnyGUIElementIsDragged;
    [HideInInspector]
    public Draggable CurrentDraggable;

    /// <summary>
    /// Experience value the bar currently shows. It is loaded from the XP item count only on the
    /// initial UpdateExpBar call and afterwards only advanced by expCount.
    /// </summary>
    [HideInInspector]
    public int CurrentExpBarValue;
    private GameObject _expBar;
    /// <summary>
    /// Level-up continuation stored by UpdateExpBar and run by onExpBarFillComplete.
    /// </summary>
    private Action _expBarCompleteCallback;

    private GameObject _bottomGUI;
    private GameObject _heroQuestIndicator;

    [Header("Long tap")]
    public LongTapArrow longTapArrow;

    /// <summary>
    /// Awake overwrites this initial true with false.
    /// </summary>
    [HideInInspector]
    public bool CheatsEnabled = true;

    /// <summary>
    /// One-shot hook: OnWindowClose invokes it once no window is visible and the queue is empty,
    /// then clears it, so a subscriber has to register again for each use.
    /// </summary>
    [HideInInspector]
    public Action OnCloseAllWindows;

    /// <summary>
    /// Becomes true at the end of Start, right before GameManager.instance.CheckReady() runs.
    /// </summary>
    [HideInInspector]
    public bool IsReady;

    /// <summary>
    /// Delegate form of UpdateIndicators, assigned in Awake so a refresh can be triggered through a
    /// stored Action.
    /// </summary>
    public Action UpdateIndicatorsAction;

    public GameObject safeAreaBottomPanel; // used for popups poiritioning

    /// <summary>
    /// Registers this GUI on GameManager.instance before anything else, so other objects' Start
    /// methods, which run after every Awake, can reach it; then builds the always-present windows
    /// and the panel dictionary.
    /// </summary>
    void Awake()
    {
        GameManager.instance.GUI = this;

        // Close all Windows, add to Windows dictionary
        foreach (string windowName in AlwaysWindows)
        {
            // Instantiate parents the window under this object; renaming drops the "(Clone)"
            // suffix so transform.Find(windowName) and the dictionary key agree.
            GameObject window = Instantiate(Resources.Load<GameObject>("Windows/" + windowName), transform);
            window.name = windowName;
            Windows.Add(windowName, window);
        }

        // Close all Panels, add to Windows dictionary
        for (var i = 0; i < PanelsCollection.Length; i++)
        {
            // Panel names must be unique, otherwise Dictionary.Add throws and the rest of Awake
            // does not run.
            Panels.Add(PanelsCollection[i].name, PanelsCollection[i]);
            PanelsCollection[i].SetActive(true);    // Do this to call all components Awake methods
            PanelsCollection[i].SetActive(false);   // Do this to call all components Awake methods
        }

        // Find needed game object
        _expBar = transform.Find("SafeAreaContainer/NormalModeGUI/ExpProgress").gameObject;
        // These hierarchy paths are fixed; if one is renamed, Find returns null and the
        // .gameObject access throws during Awake.
        _bottomGUI = transform.Find("SafeAreaContainer/NormalModeGUI/BottomGUI").gameObject;
        safeAreaBottomPanel = transform.Find("SafeAreaBottomPanel").gameObject;
        _heroQuestIndicator = transform.Find("SafeAreaContainer/NormalModeGUI/LeftSidebar/QuestIndicator").gameObject;        

        UpdateIndicatorsAction = UpdateIndicators;

        CheatsEnabled = false;
    }

    /// <summary>
    /// Runs after every Awake, so the GameManager references used below (gameState, background)
    /// must already be set. Hides the windows built in Awake, wires the start-map editor buttons,
    /// loads the experience bar and subscribes to refresh events.
    /// </summary>
    void Start()
    {
        // Hide all Windows
        foreach (var keyValuePair in Windows)
        {
            // Switching each window on and then off lets prefabs that start inactive run Awake and
            // OnEnable once, and leaves every registered window inactive so AnyWindowIsVisible
            // starts out false.
            keyValuePair.Value.SetActive(true);
            keyValuePair.Value.SetActive(false);
        }

        // The overlay is switched on by showWindow when the first window opens and off by
        // OnWindowClose when none remain.
        backgroundOverlay.SetActive(false);

        // Attach callbacks to Edit Start Mode buttons
        var saveButton = Helpers.getChildByName(editStartMode, "SaveButton");
        // Start-map editor buttons call straight into game state and background methods; AddButton
        // opens the shop window.
        saveButton.GetComponent<Button>().onClick.AddListener(GameManager.instance.gameState.saveToStartBuildings);
        var deleteButton = Helpers.getChildByName(editStartMode, "DeleteButton");
        deleteButton.GetComponent<Button>().onClick.AddListener(GameManager.instance.background.deleteCurrentBuilding);
        var placeButton = Helpers.getChildByName(editStartMode, "PlaceButton");
        placeButton.GetComponent<Button>().onClick.AddListener(GameManager.instance.background.placeCurrentBuilding);
        var rotateButton = Helpers.getChildByName(editStartMode, "RotateButton");
        rotateButton.GetComponent<Button>().onClick.AddListener(GameManager.instance.background.rotateCurrentBuilding);
        var addButton = Helpers.getChildByName(editStartMode, "AddButton");
        addButton.GetComponent<Button>().onClick.AddListener(() => showWindow(WINDOW_SHOP));

        // Initial call: loads the bar value from the XP item count and sets the level label
        // without any level-up handling.
        UpdateExpBar(true);

        // Both events refresh the badges, so item and order changes anywhere update the indicators
        // without a direct call.
        EventManager.StartListening("EventManager.ItemCountChanged", UpdateIndicators);
        EventManager.StartListening("EventManager.OrdersUpdated", UpdateIndicators);

        IsReady = true;
        GameManager.instance.CheckReady();
    }

    /// <summary>
    /// These four badges on the normal-mode GUI are refreshed every frame, whatever the current
    /// mode or open windows.
    /// </summary>
    void Update() {
        normalMode.UpdateActionBadge();
        normalMode.UpdateBankX2Badge();
        normalMode.UpdateBank25ActionBadge();
        normalMode.UpdateSuitcaseBadge();
    }

    /// <summary>
    /// Picks the friend-visit or own-farm button layout from GameManager.atFriendsFarm.
    /// </summary>
    public void UpdateGUIButtons() {
        if (GameManager.instance.atFriendsFarm)
        {
            SetGUIForFriend();
        } else {
            SetGUIForMe();
        }
    }

    public void OnHomeButtonClick() {
        // The friend-visit window is opened with BACK_HOME before changeUser switches back to the
        // player's own save; the tutorial arrow and popup are cleared afterwards.
        GameManager.instance.GUI.showWindow(WINDOW_FRIEND_VISIT, FriendVisitWindow.BACK_HOME, null);
        GameManager.instance.changeUser(null, null, GameManager.instance.saveHolder.save, false);
        TutorialBase.RemoveArrow();
        GameManager.instance.GUI.HideTutorialPopup();
    }

    /// <summary>
    /// Decides which sale action should be active, treating the last entry of actionsHolder as the
    /// current one. Nothing changes while that action's new_finish_time is still ahead; once it has
    /// passed, an uncollected action in the same pay group is renewed or replaced by a
    /// higher-ranked one, and any other case starts a fresh starting action. The action badge is
    /// refreshed at the end in every case.
    /// </summary>
    public void CheckActions()
    {
        var time = Helpers.GetCurrentTime();
        var actionsHolder = GameManager.instance.gameState.actionsHolder;
        // An empty history means no action was ever started, so a starting action is picked
        // directly.
        if (actionsHolder.list.Count > 0)
        {
            // Action was in process
            var lastAction = actionsHolder.list.Last();

            StateHolder<ItemPackConfiguration> configurationsHolder = GameConfiguration.itemPackConfiguration;

            // The last action's id must exist in the item pack configuration; an unknown id throws
            // KeyNotFoundException here.
            ItemPackConfiguration currentActionConfiguration = configurationsHolder.dict[lastAction.action_id];

            // Check for action finishing
            if (time >= lastAction.new_finish_time)
            {
                // If action is not collected (not to last action in chain) and has same pay_group
                if (lastAction.get == 0 && GameManager.instance.gameState.CheckSamePayGroup(currentActionConfiguration))
                {
                    // User has not collected rewards

					if (currentActionConfiguration.action_type == 4)
					{
						// Action type 4 is renewed as the same configuration instead of competing
						// with other actions.
						GameManager.instance.gameState.AddAction(currentActionConfiguration);
					}
					else
					{
						// Not tutorial, check if it's not time to give higher priority action
						bool actionFound = false;

						// Candidates are scanned in list order and the first match wins. A lower
						// priority number ranks higher: with the current action at priority 5, a
						// candidate at priority 2 qualifies if its action_type is at least 2 and
						// not below the current one, its priority is not negative and its
						// restrictions pass. Negative priorities never qualify.
						foreach (ItemPackConfiguration configuration in configurationsHolder.list)
						{
							// Check all actions to start action with higher priority than current action has
							// Custom actions (9999-9999) should be skipped by this algorithm and move to start or loop
							if (configuration.action_type >= 2 && configuration.priority >= 0 && configuration.action_type >= currentActionConfiguration.action_type &&
								configuration.priority < currentActionConfiguration.priority && GameConfiguration.CheckActionRestrictions(configuration))
							{
								// Action found, need to switch to it
								GameManager.instance.gameState.AddAction(configuration);
								actionFound = true;

								break;
							}
						}

						// With no higher-ranked candidate, a looping action takes over.
						if (!actionFound)
						{
							// No action of higher priority found
							GameManager.instance.gameState.PickAnyLoopingAction();
						}
					}
                }
                else
                {
                    // Either the rewards were collected or the pay group changed, so the chain
                    // restarts from a starting action.
                    GameManager.instance.gameState.PickAnyStartingAction();
                }
            }
        }
        else
        {
            // No action was started before
            GameManager.instance.gameState.PickAnyStartingAction();
        }

        normalMode.UpdateActionBadge();
    }

    public void TruckButtonClick()
    {
        GameManager.instance.Truck.OnClick(false);
    }

    public void UFOButtonClick()
    {
        // Only the first building of each type is touched, so at least one placed UFO is needed
        // here, and ElevatorButtonClick below likewise needs a placed elevator, or the list index
        // throws.
        GameManager.instance.location.PlacedBuildings[
            GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_UFO)[0]
        ].ProcessTouch();
    }

    public void ElevatorButtonClick()
    {
        GameManager.instance.location.PlacedBuildings[
            GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_ELEVATOR)[0]
        ].ProcessTouch();
    }

    public void CheatClick()
    {
        Debug.Log("CHEAT NOT HERE ANIMORE");
    }

    /**
     * Animates heart changing with button
     * @param heroId hero id
     * @param oldReputation reputation BEFORE animation
     */
    public void ShowDiaryHero(int heroId, int oldReputation)
    {
        // Swaps the diary button from its book image to the hero view, then fills its progress bar
        // with the reputation left over past full hearts.
        normalMode.diaryButton.transform.Find("Diary_Button_Book").gameObject.SetActive(false);
        normalMode.diaryButton.transform.Find("Diary_Button_Hero").gameObject.SetActive(true);

        // Remove old hero if exists
        Helpers.RemoveAllInactiveChildren(normalMode.diaryButton.transform.Find("Diary_Button_Hero/HeroMask").gameObject);

        // Hero prefabs are loaded from Resources as "Heroes/Hero" plus the id and parented under
        // HeroMask without keeping their world position.
        GameObject hero = Instantiate(Resources.Load("Heroes/Hero" + heroId)) as GameObject;
        hero.transform.SetParent(normalMode.diaryButton.transform.Find("Diary_Button_Hero/HeroMask"), false);
        hero.SetActive(true);

        // Show progress
        int heartsCount = Mathf.FloorToInt(oldReputation/100f);
        // Every 100 reputation is one heart, so the bar shows only the remainder: an oldReputation
        // of 250 gives 2 hearts and a bar value of 50.
        int leftReputation = oldReputation - heartsCount*100;
        normalMode.diaryButton.transform.Find("Diary_Button_Hero/HeroPresentProgress").GetComponent<ProgressBarBehaviour>().SetCurrentValue(leftReputation);        
    }

    public void AnimateHeroReputation(int heroId)
    {
        // Reads the hero's reputation after the change from item counts, using the item id that
        // HeroIdToHeroReputation gives for this hero.
        int reputationAfter = GameManager.instance.gameState.getItemCount(HeroConfiguration.HeroIdToHeroReputation(heroId));
        int heartsCount = Mathf.FloorToInt(reputationAfter / 100f);
        int leftReputation = reputationAfter - heartsCount * 100;

        normalMode.diaryButton.GetComponent<Animator>().Play("GuiHeartsAdd", -1, 0f);
        // A remainder of exactly 0, as with 300 reputation, is drawn as 100 percent rather than as
        // an empty bar.
        normalMode.diaryButton.transform.Find("Diary_Button_Hero/HeroPresentProgress").GetComponent<ProgressBarBehaviour>().SetFillerSizeAsPercentage(leftReputation == 0 ? 100 : leftReputation);

        // Started by name, so StopCoroutine with the same string can cancel it; after two seconds
        // it restores the book view.
        StartCoroutine("HideDiaryIcon");
    }

    public void UpdateDiaryIndicator()
    {
        // Resets the hero progress bar and shows the diary badge with the number of hero rewards
        // whose is_taken is 0, hiding the badge when there are none.
        normalMode.diaryButton.transform.Find("Diary_Button_Hero/HeroPresentProgress").GetComponent<ProgressBarBehaviour>().SetCurrentValue(0);

        DiaryIndicator.gameObject.SetActive(GameManager.instance.gameState.heroRewards.list.Count(
            (heroReward) => heroReward.is_taken == 0
        ) > 0);
        DiaryIndicator.GetComponent<ButtonIndicator>().setState(ButtonIndicator.NEEDS_ATTENTION, ButtonIndicator.TYPE_READY, GameManager.instance.gameState.heroRewards.list.Count(
            (heroReward) => heroReward.is_taken == 0
        ));
    }

    IEnumerator HideDiaryIcon()
    {
        // After two seconds the heart animation is replaced by the Empty state, the book image
        // returns and the reward badge is recomputed the same way as in UpdateDiaryIndicator.
        yield return new WaitForSeconds(2f);
        normalMode.diaryButton.GetComponent<Animator>().Play("Empty", -1, 0f);
        normalMode.diaryButton.transform.Find("Diary_Button_Book").gameObject.SetActive(true);
        normalMode.diaryButton.transform.Find("Diary_Button_Hero").gameObject.SetActive(false);
        DiaryIndicator.gameObject.SetActive(GameManager.instance.gameState.heroRewards.list.Count(
            (heroReward) => heroReward.is_taken == 0
        ) > 0);
        DiaryIndicator.GetComponent<ButtonIndicator>().setState(ButtonIndicator.NEEDS_ATTENTION, ButtonIndicator.TYPE_READY, GameManager.instance.gameState.heroRewards.list.Count(
            (heroReward) => heroReward.is_taken == 0
        ));
    }


    /**
     * Buttons indicators
     */
    public void UpdateIndicators()
    {
        // Inside a dungeon only the dungeon badge is hidden; every other indicator keeps its
        // previous state.
        if (GameManager.instance.atDungeon)
        {
            DungeonIndicator.gameObject.SetActive(false);
            return;
        }

        // Sometimes function is called before GameState is Initialized. Prevent exception
        if (!GameManager.instance.InitializationIsDone) return;

        // userLevel is read from alwaysMyGameState, whereas most counts below read gameState.
        int userLevel = GameManager.instance.alwaysMyGameState.getUserLevel();
        int currentTime = Helpers.GetCurrentTime();
        
        // Build indicator for unvisited buildings section
        ShopIndicator.gameObject.SetActive(GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Count > 0);
        
        // The shop badge counts unwatched building group types and is hidden when there are none.
        if (GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Count > 0)
            ShopIndicator.GetComponent<ButtonIndicator>().setState(ButtonIndicator.NEEDS_ATTENTION, ButtonIndicator.TYPE_READY, GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Count);

        // Orders indicator
        int ordersCount = GameManager.instance.gameState.GetReadyOrdersCount(UserOrder.TYPE_NORMAL);
        // The super order adds at most 1 to the orders badge, and only when its hero level
        // requirement is met and the player holds its cost.
        int isSuperOrderReady = 0;
        UserOrder superOrder = GameManager.instance.gameState.GetSuperOrder();
        if (superOrder != null)
        {
            SpecialOrderConfiguration specialOrder = GameConfiguration.specialOrderConfiguration.dict[GameManager.instance.gameState.GetSuperOrder().start_order_id];
            int reputation = GameManager.instance.gameState.getItemCount(HeroConfiguration.HeroIdToHeroReputation(specialOrder.restriction_hero_id));
            // Hero level counts from 1: reputation 250 gives floor(2.5) + 1 = 3, which meets a
            // restriction_hero_level of 3.
            int currentHeroLevel = Mathf.FloorToInt(reputation / 100f) + 1; // +1 because start from zero

            if (currentHeroLevel >= specialOrder.restriction_hero_level && GameManager.instance.gameState.HasItems(superOrder.cost))
                isSuperOrderReady = 1;
            else
                isSuperOrderReady = 0;
        }


        // On a friend's farm the orders badge is hidden. Otherwise a truck waiting for unloading
        // shows the badge with count 0, else the badge shows ready normal orders plus the super
        // order; the chief house indicator follows the badge either way.
        if (!GameManager.instance.atFriendsFarm && (ordersCount + isSuperOrderReady > 0 || GameManager.instance.Truck.IsWaitingForUnLoading()))
        {
            OrdersIndicator.gameObject.SetActive(true);
            if (GameManager.instance.Truck.IsWaitingForUnLoading())
                OrdersIndicator.setState(ButtonIndicator.NEED_MORE_ITEMS, ButtonIndicator.TYPE_READY, 0);
            else
                OrdersIndicator.setState(ButtonIndicator.NEED_MORE_ITEMS, ButtonIndicator.TYPE_READY, ordersCount + isSuperOrderReady);

            // The chief house, bank, hero house and dock lookups take index 0, so each of these
            // buildings must be placed or the list index throws.
            GameManager.instance.location.PlacedBuildings[
                GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_CHIEF_HOUSE)[0]
            ].SetBuildingIndicator(true);
        }
        else
        {
            OrdersIndicator.gameObject.SetActive(false);           
            GameManager.instance.location.PlacedBuildings[
                GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_CHIEF_HOUSE)[0]
            ].SetBuildingIndicator(false);
        }

        // The chief house and the bank refresh their state on every call, whatever the orders
        // outcome.
        GameManager.instance.location.PlacedBuildings[
            GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_CHIEF_HOUSE)[0]
        ].UpdateState();

        GameManager.instance.location.PlacedBuildings[
            GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_BANK_BUILDING)[0]
        ].UpdateState();

        GameManager.instance.Truck.UpdateState();
     
        // Hero house indicator
        UserBuilding heroHouse = GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_HERO_HOUSE)[0];
        // The cost of the configuration with id + 1 is used as the next hero-house level's cost.
        var costForNextLevel = GameConfiguration.GetBuildingCost(heroHouse.configuration.id + 1);
        Building building = GameManager.instance.location.PlacedBuildings[
            heroHouse
        ];
        // The hero house indicator needs the player's own farm, Tutorial_07 reached (remembered
        // step Tutorial_07_1 or the completed quest), and either an affordable upgrade or a
        // level-2 house owned by a paying user.
        building.SetBuildingIndicator(
            !GameManager.instance.atFriendsFarm && 
            (
                GameManager.instance.alwaysMyGameState.RememberedTutorialsSteps.Contains("Tutorial_07_1") 
                ||  
                GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_07")
            ) &&
            (
                GameManager.instance.gameState.HasItems(costForNextLevel) ||
                heroHouse.configuration.level == 2 && AdsHelpers.IsPayingUser())
        );

        // Dock indicator
        var dockHouse = GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_DOCK)[0];
        // A boat is ready when it has not started (start_time <= 0) and at least one cost line
        // with item_count 0 is fully covered by the player's stock.
        var readyBoats = GameManager.instance.gameState.boatsHolder.list.Any(userBoat =>
            userBoat.start_time <= 0 && userBoat.cost.Any(userBoatCost => userBoatCost.item_count == 0 && GameManager.instance.gameState.getItemCount(userBoatCost.item_id) >= userBoatCost.need_item_count));
        // A boat is waiting when it has started and its finish_time has passed.
        var waitingBoats = GameManager.instance.gameState.boatsHolder.list.Any(userBoat => userBoat.start_time > 0 && currentTime >= userBoat.finish_time);
        // Pending boat help offers also count: entries whose accepted field is 0 and whose
        // help_type is boat.
        var availableBoatHelps = GameManager.instance.helpsToMe.Where(help => help["accepted"].i == 0 && help["help_type"].str == "boat").Count() > 0;

        bool showBoats = (
            (GameManager.instance.alwaysMyGameState.RememberedTutorialsSteps.Contains("Tutorial_17_2") || GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_17"))
            && (readyBoats || waitingBoats || availableBoatHelps));

        // On a friend's farm the result above is replaced: the boat badge shows only when that
        // friend has an open boat request, with a matching id, help_type boat and out_user_id 0.
        if (GameManager.instance.atFriendsFarm)
        {
            var requests = GameManager.instance.friendsHelpRequests
                .Where(request => request["id"].i.ToString() == GameManager.instance.friendId && request["help_type"].str == "boat" && request["out_user_id"].i == 0).ToList();
            showBoats = requests.Count > 0;
        }
        // The boats badge shows 1 rather than a count of boats.
        GameManager.instance.location.PlacedBuildings[dockHouse].SetBuildingIndicator(showBoats);
        if (showBoats)
        {
            BoatsIndicator.gameObject.SetActive(true);
            BoatsIndicator.setState(ButtonIndicator.NEED_MORE_ITEMS, ButtonIndicator.TYPE_READY, 1);
        }
        else
        {
            BoatsIndicator.gameObject.SetActive(false);
        }

        // UFO
        if (!GameManager.instance.atFriendsFarm)
        {
            // The UFO, event badge and dungeon badge are refreshed only on the player's own farm.
            GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_UFO)[0]].UpdateState();
            normalMode.eventButton.gameObject.SetActive(GameManager.instance.gameState.HasActiveEvent);
            if (GameManager.instance.gameState.HasActiveEvent)
            {
                UserUfo ufo = GameManager.instance.gameState.GetCurrentUfo(GameManager.instance.gameState.GetCurrentEvent());
                // hasLoadedItems is true when some cost line is not fully loaded yet and the
                // player holds its item_count; the event badge needs that and an elapsed ufo
                // finish_time.
                bool hasLoadedItems = ufo.cost.Any(ufoCost => ufoCost.item_count != ufoCost.item_count_loaded && GameManager.instance.gameState.getItemCount(ufoCost.item_id) >= ufoCost.item_count);

                if (currentTime >= ufo.finish_time && hasLoadedItems)
                {
                    EventIndicator.gameObject.SetActive(true);
                    EventIndicator.setState(ButtonIndicator.NEED_MORE_ITEMS, ButtonIndicator.TYPE_READY, 1);
                }
                else
                {
                    EventIndicator.gameObject.SetActive(false);
                }
            }
            else
            {
                EventIndicator.gameObject.SetActive(false);
            }

            // The dungeon button appears from user level 8; the dungeon badge counts collection
            // rewards not yet taken.
            normalMode.dungeonButton.gameObject.SetActive(userLevel >= 8);
            
            int dungeonRewardsCount = GameManager.instance.gameState.GetCollectionNotTakenRewards();
            GameManager.instance.GUI.DungeonIndicator.gameObject.SetActive(dungeonRewardsCount > 0);
            GameManager.instance.GUI.DungeonIndicator.setState(ButtonIndicator.NEED_MORE_ITEMS, ButtonIndicator.TYPE_READY, dungeonRewardsCount);
        }
        
        
        // Friends indicator
        if (userLevel < 7)
        {
            // Below level 7 the friends button is hidden and the friends badge is left as it was.
            normalMode.friendsButton.gameObject.SetActive(false);
        }
        else
        {

            normalMode.friendsButton.gameObject.SetActive(true);
            // needHelps stays 1 until both TutorialNeighbourHelped and
            // TutorialNeighbourRewardTaken are true.
            int needHelps = (userLevel >= 7 && GameManager.instance.alwaysMyGameState.TutorialNeighbourHelped && GameManager.instance.alwaysMyGameState.TutorialNeighbourRewardTaken) ? 0 : 1;

            int receivedInHelps = GameManager.instance.inRequests.Count;
            // Unaccepted helps to the player count once per sending user: three pending helps from
            // two friends count as 2.
            int inHelpsCount = GameManager.instance.helpsToMe.Where(help => help["accepted"].i == 0).GroupBy(help => help["out_user_id"].i).Select(help => help.First()).ToList().Count;
            // Friends' help requests with no helper yet (out_user_id 0) count once per requesting
            // user, and help rewards once per in_user_id.
            int inHelpsCountSingle = GameManager.instance.friendsHelpRequests.Where(help => help["out_user_id"].i == 0).GroupBy(help => help["in_user_id"].i).Select(help => help.First()).ToList().Count;
            int inHelpsRewards = GameManager.instance.helpRewards.GroupBy(help => help["in_user_id"].i).Select(help => help.First()).ToList().Count;
            int inHelpsAll = inHelpsCountSingle + inHelpsRewards;

            // Example: needHelps 1, one received request and two grouped helps give a badge of 4;
            // when every term is 0 the badge is hidden and its state is not set.
            FriendsIndicator.gameObject.SetActive(needHelps > 0 || receivedInHelps > 0 || inHelpsCount > 0 || inHelpsAll > 0);
            if (needHelps + receivedInHelps + inHelpsCount + inHelpsAll > 0)
                FriendsIndicator.setState(ButtonIndicator.NEEDS_ATTENTION, ButtonIndicator.TYPE_READY, needHelps + receivedInHelps + inHelpsCount + inHelpsAll);
        }

        // Check if warehouse can be sold
        List<UserBuilding> warehouses = GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_WAREHOUSE);
        // Only the first warehouse is refreshed, and only when one exists.
        if (warehouses.Count > 0)
            GameManager.instance.location.PlacedBuildings[warehouses[0]].UpdateState();

        // Workshop ticket
        normalMode.ticketsCounter.SetActive(userLevel >= 7);

        // Super hero
        normalMode.superHeroIndicator.Check();
        
        // Check for elevator
        normalMode.elevatorIndicator.Check();

        // Ends with the hero quest notification, which ShowHeroQuest and ApplyBuilding also
        // refresh.
        checkHeroQuests();
    }

     /**
     * Shows notifications about new hero quests
     */
    private void checkHeroQuests()
    {
        // Shows the quest indicator while any hero quest has is_shown 0, with the portrait of the
        // first such quest in list order; otherwise hides it.
        List<UserHeroQuest> heroQuests = GameManager.instance.gameState.heroQuests.list.Where(quest => quest.is_shown == 0).ToList();

        if (heroQuests.Count > 0)
        {
            _heroQuestIndicator.SetActive(true);
            // The portrait sprite name is built from the quest's hero_id and resolved through
            // GameManager.GetImage.
            _heroQuestIndicator.transform.Find("HeroPortrait").GetComponent<Image>().sprite = GameManager.instance.GetImage("tab_her_" + heroQuests[0].hero_id + "_i");
            _heroQuestIndicator.transform.Find("Indicator").GetComponent<ButtonIndicator>().setState(ButtonIndicator.NEEDS_ATTENTION, ButtonIndicator.CONTENT_STATE_ALERT, 0);
        }
        else
        {
            _heroQuestIndicator.SetActive(false);
        }
    }

    public void ShowHeroQuest()
    {
        // Opens the first unshown quest (the list must not be empty, or indexing throws), marks it
        // shown through the dict entry with the same id, then re-runs checkHeroQuests so the
        // indicator moves to the next unshown quest or hides.
        List<UserHeroQuest> heroQuests = GameManager.instance.gameState.heroQuests.list.Where(quest => quest.is_shown == 0).ToList();

        showWindow(WINDOW_HERO, heroQuests[0], () => { });

        GameManager.instance.gameState.heroQuests.dict[heroQuests[0].id].is_shown = 1;

        checkHeroQuests();
    }

    private void onExpBarFillComplete()
    {
        // Runs the stored level-up continuation if one was set.
        if (_expBarCompleteCallback != null) _expBarCompleteCallback();
    }

    /// <summary>
    /// Redraws the experience bar from CurrentExpBarValue. The level is compared with the number in
    /// the level label rather than a stored field, so the label text is what records which level
    /// the bar currently shows.
    /// </summary>
    public void UpdateExpBar(bool initial = false, int expCount = 0)
    {
        if (initial)
            CurrentExpBarValue = GameManager.instance.gameState.getItemCount(MyGameState.XP_ID);

        // expCount is the gain being added; the initial call from Start passes 0.
        CurrentExpBarValue += expCount;

        ProgressBarBehaviour progressBar = _expBar.GetComponent<ProgressBarBehaviour>();
        // The level label must hold an integer, or Convert.ToInt32 throws.
        int userLevelBefore = Convert.ToInt32(_expBar.transform.Find("Image/Lable_Level").GetComponent<Text>().text);

        // Below level 0's exp threshold the bar shows level 0; otherwise it uses getUserLevel from
        // the stored state.
        int checkLevel=  CurrentExpBarValue < GameConfiguration.levels.dict[0].exp ?   
                            0 : GameManager.instance.gameState.getUserLevel();

        LevelConfiguration nextLevelConfiguration = GameConfiguration.levels.dict[checkLevel + 1];
        LevelConfiguration currentLevelConfiguration = GameConfiguration.levels.dict[checkLevel];

        // Width of the current level, kept as float so the percentage below uses floating-point
        // division.
        float expToNextLevel = nextLevelConfiguration.exp - currentLevelConfiguration.exp;

        if (initial)
        {
            _expBar.transform.Find("Image/Lable_Level").GetComponent<Text>().text = checkLevel.ToString();
            progressBar.SetMaximumTextValue(expToNextLevel);
            // Fill percentage example: with current level exp 100, next level exp 250 and a bar
            // value of 175, the span is 150 and the fill is 75 / 150 * 100 = 50.
            progressBar.SetFillerSizeAsPercentage((CurrentExpBarValue - currentLevelConfiguration.exp) / expToNextLevel * 100);
        }
        // New level
        else if (checkLevel > userLevelBefore)
        {
            Fabric.Crashlytics.Crashlytics.SetKeyValue("Level",GameManager.instance.gameState.getUserLevel(-1).ToString());
            GameManager.instance.gameState.OrdersFromLevelUp = 0;

            // The bar is drawn full and the rest of the level-up waits in the callback below.
            progressBar.SetFillerSizeAsPercentage(100);

            _expBarCompleteCallback = () =>
            {
                Debug.Log("Showing LevelUp window to level: " + (userLevelBefore + 1));
                // Queued rather than shown, so it waits until other open windows have closed.
                QueueWindow(WINDOW_LEVELUP, GameConfiguration.levels.dict[userLevelBefore + 1], () => { });
                OrdersGenerator.CheckCount();
                BoatsGenerator.CheckBoats();
                UFOGenerator.CheckEvents();

                GameObject dock = GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_DOCK)[0]].gameObject;
                dock.GetComponent<DockBuilding>().UpdateState();

                // The label advances by one level at a time; the nested UpdateExpBar below
                // compares again, so a gain that crosses two levels stores a fresh callback for
                // the second one.
                _expBar.transform.Find("Image/Lable_Level").GetComponent<Text>().text = (Convert.ToInt32(_expBar.transform.Find("Image/Lable_Level").GetComponent<Text>().text) + 1).ToString();
                progressBar.ResetBarValues();
                progressBar.SetMaximumTextValue(expToNextLevel);

                UpdateExpBar();
                UpdateIndicators();
                CheckActions();

                // The flying chest is switched on when the new level equals the first special
                // order's start_level plus one; dict key 1 must exist.
                if ((userLevelBefore + 1) == GameConfiguration.specialOrderConfiguration.dict[1].start_level + 1)
                {
                    FlyingChest.SetActive(true);
                }
                RateMeWindow.CheckRateMeWindow();
                global::AdsChest.CheckConditions();

                // check for elevator indicator
                GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.TYPE_ELEVATOR)[0]].UpdateState();
            };
        }
        else
        {
            // No level change: only the fill is updated, with the same formula as the initial
            // call.
            progressBar.SetFillerSizeAsPercentage((CurrentExpBarValue - currentLevelConfiguration.exp) / expToNextLevel * 100);
        }
    }


    public void setEditMode() {
        setMode(MODE_EDIT);
    }


    /* Mode manipulations */
    public void setMode(int mode, bool fromShop = false)
    {
        // Not allow to set edit mode in friend farm
        if (GameManager.instance.atFriendsFarm && mode != MODE_NORMAL) return;

        // Not allow to edit if expirience bar filling was not complete
        if (FlyingIcon.ExpForNewLevelIsFlying && mode != MODE_NORMAL) return;

        // Any non-normal mode is ignored on a friend's farm or while new-level experience is still
        // flying. MODE_EDIT closes panels and stops the girl walking before the edit GUI appears;
        // MODE_STARTMAP_EDIT only swaps the GUI objects and leaves the map and panels as they are.
        switch (mode)
        {
            case MODE_NORMAL:
                currentGameMode = mode;
                editFromShop = false;
                normalMode.gameObject.SetActive(true);
                editMode.gameObject.SetActive(false);
                editStartMode.SetActive(false);
                // The map call receives true for normal mode and false for edit mode.
                GameManager.instance.location.SetMapForEditMode(true);
                break;
            case MODE_EDIT:
                GameManager.instance.GUI.HideAllPanels();
                GameManager.instance.background.girl.StopWalking();

                currentGameMode = mode;
                editFromShop = fromShop;
                normalMode.gameObject.SetActive(false);
                editMode.gameObject.SetActive(true);
                editStartMode.SetActive(false);
                GameManager.instance.location.SetMapForEditMode(false);
                editMode.SetEditButtons();
                break;
            case MODE_STARTMAP_EDIT:
                currentGameMode = mode;
                editFromShop = fromShop;
                normalMode.gameObject.SetActive(false);
                editMode.gameObject.SetActive(false);
                editStartMode.SetActive(true);
                break;
        }
    }

    // Buttons onTouch methods
    public void ApplyBuilding(bool exitEditMode = true)
    {
        // Checkup if currentrly editable user building was by user and not placed yet
        if (editFromShop)
        {
            // Until the end of this block, a building picked in the shop is handled before
            // placement: analytics, paying its cost unless it came from storage, then quest and
            // notification bookkeeping.
            AnalyticsProcessor.TrackBuildingStart(GameManager.instance.background.currentlySelected.userBuilding.configuration.group_type);

            // Checkup if building must be taken from storage

            // Decrease items count (only if building was purschead)
            if (!GameManager.instance.fromStorage)
            {
                // The cost is taken and its icons animated from the building's position; for a
                // decoration whose cost includes the decorations item, that achievement also
                // advances by the paid count.
                Building building = GameManager.instance.background.currentlySelected;

                var buildingCost = GameConfiguration.GetBuildingCost(building.userBuilding.building_id);
                GameManager.instance.gameState.DecreaseItems(buildingCost, Helpers.TagAnalyticsBuilding, building.userBuilding.building_id.ToString());

                DecreasingIcon.AnimateIcons(buildingCost, building.transform);
				
                // Check decorations collecting quest
                ItemWithCount decorationCount = Helpers.GetItemWithCount(buildingCost, ResourceManager.DECORATIONS_ID);
                if (BuildingConfiguration.IsDecoration(building.userBuilding.configuration.type) && decorationCount != null)
                {
                    GameManager.instance.gameState.achievementCounter.IncrementAchievement(ResourceManager.DECORATIONS_ID, decorationCount.item_count);
                }
            }

            // Mark quest as showed
            if (GameManager.instance.background.currentlySelected.userBuilding.configuration.type == BuildingConfiguration.TYPE_OUTSIDE)
            {
                // Hero quests tied to this outside building are marked shown, so their
                // notification disappears.
                int buildingId = GameManager.instance.background.currentlySelected.userBuilding.configuration.id;
                List<UserHeroQuest> newQuests = GameManager.instance.gameState.heroQuests.list
                    .Where(quest => quest.building_id == buildingId).ToList();

                // Each matching quest is checked against the current list before its dict entry is
                // updated, then dropped from the local copy until none are left.
                while (newQuests.Count > 0)
                {
                    if (GameManager.instance.gameState.heroQuests.list.Contains(newQuests[0]))
                        GameManager.instance.gameState.heroQuests.dict[newQuests[0].id].is_shown = 1;
                    newQuests.RemoveAt(0);
                }
            }

            checkHeroQuests();

            // Clear buildings unwatched notifications
            if (GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Contains(BuildingConfiguration.GROUP_TYPE_BED))
            {
                // The count adds one for the building being placed: with max_beds 5 and 4 beds
                // already placed, 5 >= 5 clears the bed notification and refreshes the badges.
                int placedBedsCount = GameManager.instance.gameState.GetBuildingsBySubType(BuildingConfiguration.GROUP_TYPE_BED).Count + 1; // Count in new building
                if (placedBedsCount >= LevelConfiguration.getCurrentLevelConfiguration().max_beds)
                {
                    GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Remove(BuildingConfiguration.GROUP_TYPE_BED);
                    UpdateIndicators();
                }
            }
        }

        // With nothing selected there is nothing to place; exitEditMode decides whether to return
        // to normal mode.
        if (GameManager.instance.background.currentlySelected == null)
        {
            if (exitEditMode) setMode(MODE_NORMAL);
            return;
        }
        
        // The configuration is read before placeCurrentBuilding so the branch below works from the
        // building just placed.
        BuildingConfiguration configuration = GameManager.instance.background.currentlySelected.userBuilding.configuration;
        
        GameManager.instance.background.placeCurrentBuilding();

        // Call TutorialEngine if running from Tutorial
        if (editFromShop && configuration.IsAvailable)
        {
            // Placing from storage offers the next copy of the same group while any remain in
            // storage; otherwise the editor closes.
            if (GameManager.instance.fromStorage)
            {
                int left = GameManager.instance.gameState.GetBuildingStorageCount(configuration.group_type);
                if (left > 0)
                {
                    GameManager.instance.PlaceFromStorage(configuration);
                }
                else
                {
                    setMode(MODE_NORMAL);
                }
            }
            else
            {
                var cost = GameConfiguration.GetBuildingCost(configuration.id);
                // If the player can pay for another copy of the same configuration, TryToBuy gets
                // a callback that creates it; otherwise edit mode ends and the bank opens on the
                // gold tab if the cost includes gold, and on crystals otherwise.
                if (GameManager.instance.gameState.HasItems(cost))
                {
                    GameManager.instance.gameState.TryToBuy(
                        cost,
                        Helpers.TagAnalyticsBuilding,
                        configuration.id.ToString(),
                        () =>
                        {
                            GameManager.instance.CreateNewBuilding(configuration);
                        },
                        false
                    );
                    
                }
                else
                {
                    setMode(MODE_NORMAL);
                    
                    if (Helpers.HasItem(cost, GameManager.ITEM_GOLD_ID))
                    {
                        GameManager.instance.GUI.ShowBankWithGold();
                    }
                    else
                    {
                        GameManager.instance.GUI.ShowBankWithCrystals();
                    }

                }
            }
        }
        else
        {
            if (exitEditMode)
                setMode(MODE_NORMAL);
        }

        // The tutorial engine runs after every ApplyBuilding outcome except the early return with
        // nothing selected.
        GameManager.instance.TutorialEngine.Process();
    }

    public void HideToStorage()
    {
        GameManager.instance.background.MoveBuildingToStorage();
    }

    public void DiscardBuilding() {
        GameManager.instance.background.discardCurrentBuilding();
        setMode(MODE_NORMAL);
    }

    /**
     * Check if the window (or one of similar) queued to show
     * Used by ad system only
     * @param windowName
     */
    public bool IsWindowQueuedOrShown(string windowName)
    {
        // Scans the whole queue for an element with this name, then also checks whether the window
        // is active now.
        bool queued = false;
        foreach (WindowsQueueElement element in _windowsQueue)
        {
            if (element.Name == windowName)
                queued = true;
        }

        return IsWindowVisible(windowName) || queued;
    }

    /* Window manipulations*/

    /**
     * Saves to and shows now (may be queued) window which was requested
     * 
     * Actually it will queue a window only if another window is visible already.
     */
    public void QueueWindow(string windowName, object payload = null, Action action = null)
    {
        // Shows the window at once when none is active; otherwise the request waits at the end of
        // the queue until OnWindowClose finds no visible window.
        if (AnyWindowIsVisible())
        {
            _windowsQueue.Add(new WindowsQueueElement(windowName, payload, action));
        }
        else
        {
            showWindow(windowName, payload, action);
        }
    }

    /**
     * Hooked up with Window.closeWindow();
     */
    public void OnWindowClose(string windowName)
    {
        // Acts only once the last visible window is gone. The next queued window opens unless the
        // dialog panel is active; in that case, or with an empty queue, the overlay is hidden, and
        // OnCloseAllWindows fires only when the queue is empty.
        if (!AnyWindowIsVisible())
        {
            if (!DialogPanel.activeSelf && _windowsQueue.Count > 0)
            {
                var element = _windowsQueue[0];
                _windowsQueue.RemoveAt(0);
                showWindow(element.Name, element.Payload, element.Callback);
            }
            else
            {
                backgroundOverlay.SetActive(false);

                if (_windowsQueue.Count == 0)
                {
                    if (OnCloseAllWindows != null) OnCloseAllWindows();
                    OnCloseAllWindows = null;
                }
            }
        }

        // A null name, as passed by OnHideTutorialPanel, skips the ad chest check, tutorial
        // processing and close analytics but still runs the queue logic above.
        if (windowName != null)
        {
            global::AdsChest.CheckConditions();
            GameManager.instance.TutorialEngine.Process();
            AnalyticsProcessor.TrackWindowClose(windowName);
        }

        // Windows listed in DynamicWindows are destroyed on close and dropped from Windows, so the
        // next showWindow loads them fresh from Resources.
        if (!String.IsNullOrEmpty(windowName) && DynamicWindows.Contains(windowName))
        {
            // Destroy a window to free memory
            Transform window = transform.Find(windowName);

            if (window != null)
            {
                Destroy(window.gameObject);
                // Destroy takes effect only at the end of the frame, so the object is detached at
                // once to keep transform.Find from returning it in the meantime.
                window.SetParent(null);
            }

            if (Windows.ContainsKey(windowName))
                Windows.Remove(windowName);
        }

        ScheduleRemovingUnusedAssets();
    }

    /// <summary>
    /// Restarting the coroutine by name debounces unloading: three windows closed within two
    /// seconds lead to a single Resources.UnloadUnusedAssets call, two seconds after the last
    /// close.
    /// </summary>
    public void ScheduleRemovingUnusedAssets()
    {
        StopCoroutine("ClearUnusedAssets");
        StartCoroutine("ClearUnusedAssets");
    }

    IEnumerator ClearUnusedAssets()
    {
        yield return new WaitForSeconds(2f);

        Resources.UnloadUnusedAssets();
    }
    
    public GameObject GetWindow(string windowName)
    {
        // Returns null for a window that was never instantiated or was destroyed as a dynamic
        // window.
        return Windows.ContainsKey(windowName) ? Windows[windowName] : null;
    }


    /**
     * Shows (may be queued) window which was requested
     */
    public void showWindow(string windowName)
    {
        showWindow(windowName, null, null);
    }

    public void showWindow(string windowName, object payload, Action action = null)
    {
        // The shop cannot open while new-level experience is flying; the request is dropped, not
        // queued.
        if(windowName == WINDOW_SHOP && FlyingIcon.ExpForNewLevelIsFlying)
        {
            return;
        }
		
        // The overlay is switched on only for the first window; showWindow itself never queues, so
        // a further window opens over the current one.
        if (!AnyWindowIsVisible()) {
            backgroundOverlay.SetActive(true);
        }

        GameObject window;
        if (!Windows.ContainsKey(windowName))
        {
            // First use: the window is loaded from Resources, registered and renamed, toggled off
            // and on to run its enable cycle, then initialised with the payload and callback.
            window = Instantiate(Resources.Load<GameObject>("Windows/" + windowName), transform);
            Windows.Add(windowName, window);
            window.name = windowName;
            window.SetActive(false);
            window.SetActive(true);
            window.GetComponent<Window>().Init(payload, action);
        }
        else
        {
            // Registered windows are reactivated and initialised again, so Init is called on the
            // same instance every time the window is shown.
            Windows[windowName].SetActive(true);
            Windows[windowName].GetComponent<Window>().Init(payload, action);
        }


        // Hide all panels
        if (windowName != WINDOW_CANCEL_CRAFT && windowName != WINDOW_BUY && windowName != WINDOW_MINE && windowName != WINDOW_BANK) {
            // Exceptional case
            if (windowName != WINDOW_FINALIZE || payload != null)
                HideAllPanels();
        }

        // Panels close for every window except cancel-craft, buy, mine and bank, and the finalize
        // window keeps them open only when its payload is null; the tutorial engine then
        // re-evaluates with the window open.
        GameManager.instance.TutorialEngine.Process();

        // Analytics tag: null for every window but the bank; for the bank, an int payload equal to
        // TAB_CRYSTALS gives the crystals tag and any other payload, including null, gives the
        // coins tag.
        string tag = !windowName.Equals(WINDOW_BANK) ? null : !(payload is int) || (int)payload != BankWindow.TAB_CRYSTALS ? Helpers.TagAnalyticsCoins : Helpers.TagAnalyticsCrystals;
        
        AnalyticsProcessor.TrackWindowOpen(windowName, tag);
    }

    public void CloseCurrentWindow()
    {
        // Ignored while any window is mid-close; the visible window closes through the same
        // handler as a tap on empty space.
        if (CurrentVisibleWindow != null && !AnyWindowIsClosing())
        {
            CurrentVisibleWindow.GetComponent<Window>().emptySpaceTap();
        }
    }

    // TEMP SHORUCITS


    public void ShowBankWithGold()
    {
        // The bank shortcuts pass the tab constant as the payload and an empty callback.
        showWindow(WINDOW_BANK, BankWindow.TAB_GOLD, () => { });
    }

    public void ShowBankWithCrystals()
    {
        showWindow(WINDOW_BANK, BankWindow.TAB_CRYSTALS, () => { });
    }

    public void ShowSuitcaseWindow() {
        // The suitcase window receives 1 as its payload.
        showWindow(WINDOW_SUITCASE, 1, () => { });
    }

    public void ShowEnergyWindow(object payload)
    {
        showWindow(WINDOW_NO_ENERGY, payload, null);
    }

    public void ShowCollectionPrizeWindow(object payload)
    {
        showWindow(WINDOW_COLLECTION_PRIZE, payload, null);
    }

    public void ShowCollectionItemWindow(object payload)
    {
        showWindow(WINDOW_COLLECTION_ITEM, payload, null);
    }

    public void ShowCancelCraftWindow(object payload, Action callback) {
        showWindow(WINDOW_CANCEL_CRAFT, payload, callback);
    }

    // Check hide/show shait

    public bool AnyWindowIsClosing()
    {
        // Only active windows count as closing.
        return Windows.Any(keyValue =>
        {
            var window = keyValue.Value.GetComponent<Window>();
            return window.gameObject.activeSelf && window.IsClosing;
        });
    }

    public bool AnyWindowIsOpening()
    {
        // Checks the IsOpening flag of every registered window.
        return Windows.Any(keyValue => keyValue.Value.GetComponent<Window>().IsOpening);
    }

    /// <summary>
    /// Visibility means activeSelf, so a window counts as visible until its object is deactivated,
    /// including while it is closing.
    /// </summary>
    public bool AnyWindowIsVisible()
    {
        foreach (KeyValuePair<string, GameObject> keyValue in Windows)
        {
            if (keyValue.Value.activeSelf) return true;
        }

        return false;
    }

    /// <summary>
    /// Same scan as AnyWindowIsVisible, but the named window is ignored.
    /// </summary>
    public bool AnyWindowIsVisibleExcept(string windowName)
    {
        foreach (KeyValuePair<string, GameObject> keyValue in Windows)
        {
            if (keyValue.Value.activeSelf && keyValue.Key != windowName) return true;
        }

        return false;
    }

    /// <summary>
    /// Compares GameObjects, so the window is matched whatever name it is registered under.
    /// </summary>
    public bool AnyWindowIsVisibleExcept(Window window)
    {
        foreach (KeyValuePair<string, GameObject> keyValue in Windows)
        {
            if (keyValue.Value.activeSelf && keyValue.Value != window.gameObject) return true;
        }

        return false;
    }

    /// <summary>
    /// Unknown names return false rather than throwing.
    /// </summary>
    public bool IsWindowVisible(string windowName)
    {
        return Windows.ContainsKey(windowName) && Windows[windowName].activeSelf;
    }

    public bool AnyPanelIsVisible()
    {
        foreach (KeyValuePair<string, GameObject> keyValue in Panels)
        {
            if (keyValue.Value.activeSelf) return true;
        }

        return false;
    }

    public bool AnyPanelIsVisibleExcept(string panelName)
    {
        foreach (KeyValuePair<string, GameObject> keyValue in Panels)
        {
            if (keyValue.Value.activeSelf && keyValue.Key != panelName) return true;
        }

        return false;
    }

    /// <summary>
    /// Unlike AnyPanelIsVisible, this reads the Panel component's IsHidden flag instead of
    /// activeSelf, and an unknown name throws.
    /// </summary>
    public bool IsPanelVisible(string panelName) {
        return !Panels[panelName].GetComponent<Panel>().IsHidden;
    }

    /// <summary>
    /// True when an active panel is under the current touch, as judged by
    /// Helpers.CheckIfGUIElementTouched.
    /// </summary>
    public bool AnyPanelIsTouched()
    {
        return Panels.Any(keyValue => keyValue.Value.activeSelf && Helpers.CheckIfGUIElementTouched(keyValue.Value));
    }

    /// <summary>
    /// Decides whether a tap may close the open panels: never while the tutorial has a clickable
    /// GUI element, never when a touched building or animal would not need an active panel to
    /// redraw, and otherwise only when a panel is visible, was active at touch-down, is not itself
    /// touched and nothing is being dragged.
    /// </summary>
    public bool CanHidePanels(Building touchedBuilding = null, Animal touchedAnimal = null)
    {
        if (GameManager.instance.TutorialEngine.ClickableGuiElement != null)
            return false;

        bool canHide = AnyPanelIsVisible() && AnyPanelIsActiveOnTouchDown && !AnyPanelIsTouched() && !AnyGUIElementIsDragged;

        if (touchedBuilding != null && Panels.Any(keyValue => keyValue.Value.activeSelf && !keyValue.Value.GetComponent<Panel>().NeedsRedraw(touchedBuilding)))
            return false;

        if (touchedAnimal != null && Panels.Any(keyValue => keyValue.Value.activeSelf && !keyValue.Value.GetComponent<Panel>().NeedsRedraw(touchedAnimal)))
            return false;

        return canHide;
    }
    /// <summary>
    /// Closes every active panel, stops any pulsing building and, unless called with
    /// fromTutorialEngine, lets the tutorial engine re-evaluate; showWindow and MODE_EDIT both call
    /// it.
    /// </summary>
    public void HideAllPanels(bool fromTutorialEngine = false, bool skipRestoringCameraPositions = false)
    {
        ShowBottomButtons();

        // Close old panels if previous building was selected
        foreach (KeyValuePair<string, GameObject> keyValue in Panels)
        {
            if (!keyValue.Value.activeSelf)
                continue;
            // Panels with a Panel component hide through it and receive
            // skipRestoringCameraPositions; others are simply deactivated. Inactive panels are
            // skipped.
            Panel panel = keyValue.Value.GetComponent<Panel>();
            if (panel != null)
                panel.Hide(skipRestoringCameraPositions);
            else
                keyValue.Value.SetActive(false);
        }

        // Unpulse building
        if (Building.CurrentlyPulsingBuilding != null)
        {
            // The building left pulsing by a previous selection is stopped and the static
            // reference cleared.
            Building.CurrentlyPulsingBuilding.PulseWithBlack(false);
            Building.CurrentlyPulsingBuilding = null;
        }


        if (!fromTutorialEngine)
        {
            GameManager.instance.TutorialEngine.Process();
        }
    }

    public void HideBottomButtons()
    {
        _bottomGUI.GetComponent<BottomButtons>().Hide();
    }

    public void ShowBottomButtons()
    {
        _bottomGUI.GetComponent<BottomButtons>().Show();
    }


    // Show panels shait

    public void ShowBottomPanel<T>(Building building, List<T> items, Action<object> callback)
    {
        // Do nothing if window needs redraw
        if (!Panels[BOTTOM_ITEMS_PANEL].GetComponent<Panel>().NeedsRedraw(building)) return;

        // Past the guard the bottom panel is rebuilt for this building: bottom buttons hide, the
        // panel is toggled off and on so it starts fresh, then it is filled with the items and the
        // selection callback.
        HideBottomButtons();

        // Reinitialize bottom panel
        Panels[BOTTOM_ITEMS_PANEL].SetActive(false);
        Panels[BOTTOM_ITEMS_PANEL].SetActive(true);
        Panels[BOTTOM_ITEMS_PANEL].GetComponent<BottomPanel>().Init(building, items, callback);
        // Moving safeAreaBottomPanel to the end of the sibling order makes it render after the
        // bottom items panel.
        safeAreaBottomPanel.transform.SetAsLastSibling();   // reorder popups in panel
        
        GameManager.instance.TutorialEngine.Process();
    }

    public void ShowBottomPanelForCropsAndAnimals(Building building, string toolName, Action callback)
    {
        // Do nothing if window needs redraw
        if (!Panels[BOTTOM_ITEMS_PANEL].GetComponent<Panel>().NeedsRedraw(building)) return;

        // Same flow as ShowBottomPanel, but the panel is built from a tool name instead of an item
        // list, and the safe-area panel keeps its sibling order.
        HideBottomButtons();

        // Reinitialize bottom panel
        Panels[BOTTOM_ITEMS_PANEL].SetActive(false);
        Panels[BOTTOM_ITEMS_PANEL].SetActive(true);
        Panels[BOTTOM_ITEMS_PANEL].GetComponent<BottomPanel>().Init(building, toolName, callback);
        
        GameManager.instance.TutorialEngine.Process();
    }

    public void ShowCraftMenu(Building building, List<RecipeConfiguration> recipes, Action<object> callback)
    {
        // Reinitialize craft panel
        Panels[CRAFT_PANEL].SetActive(false);
        // The craft panel is reset even when ShowBottomPanel then returns early because the bottom
        // panel needs no redraw.
        Panels[CRAFT_PANEL].SetActive(true);
        Panels[CRAFT_PANEL].GetComponent<CraftPanel>().Init(building);

        // Show list
        ShowBottomPanel(building, recipes, callback);
    }

    /// <summary>
    /// Each SpeedUpPanel overload activates the panel before Init and then lets the tutorial engine
    /// react; no other panel is closed first.
    /// </summary>
    public void ShowSpeedUpPanel(Building building)
    {
        Panels["SpeedUpPanel"].SetActive(true);
        Panels["SpeedUpPanel"].GetComponent<SpeedUpPanel>().Init(building);
        
        GameManager.instance.TutorialEngine.Process();
    }

    public void ShowSpeedUpPanel(Animal animal)
    {
        Panels["SpeedUpPanel"].SetActive(true);
        Panels["SpeedUpPanel"].GetComponent<SpeedUpPanel>().Init(animal);
        
        GameManager.instance.TutorialEngine.Process();
    }

    public void ShowSpeedUpPanel(Extension extension)
    {
        Panels["SpeedUpPanel"].SetActive(true);
        Panels["SpeedUpPanel"].GetComponent<SpeedUpPanel>().Init(extension);
        
        GameManager.instance.TutorialEngine.Process();
    }

    public void ShowDialogPanel(int leftHeroId, int rightHeroId, List<KeyValuePair<int, string>> phrases, Action callback)
    {
        HideBottomButtons();

        Debug.Log("Showing dialog");

        // The dialog panel is a separate object, not part of Panels; while it is active
        // OnWindowClose holds back queued windows.
        DialogPanel.SetActive(true);
        DialogPanel.GetComponent<DialogPanel>().Init(leftHeroId, rightHeroId, phrases, callback);
    }

    public void ShowDialogPanelExtended(List<KeyValuePair<KeyValuePair<int, int>, string>> phrases, Action callback)
    {
        HideBottomButtons();
        
        DialogPanel.SetActive(true);
        DialogPanel.GetComponent<DialogPanel>().Init(phrases, callback);
    }

    public void ShowAdvicePanel(Adviser.AdviceHolder advice)
    {
        // Here Init runs before activation, the reverse of the speed-up panel.
        Panels["AdvicePanel"].GetComponent<AdvicePanel>().Init(advice);
        Panels["AdvicePanel"].SetActive(true);
    }

    public void HideAdvicePanel(bool hideByAction = false)
    {
        Panels["AdvicePanel"].GetComponent<AdvicePanel>().HideByAction();
    }
    
    public void OnHideTutorialPanel()
    {
        ShowBottomButtons();
        this.OnWindowClose(null);   // First invoke OnWindowClose manually because bellow call TutorialEngine.Process() which must be called
                                    // when all gui menus closed. However, dialog panel is closing by animation wich means that for couple of frames
                                    // OnWindowClose won't be called.
                                    // This called only when Hide() has no disappering animations
    }

    public void ShowTutorialPopup(string text, Vector2 position, bool fromSuperHero = false, bool fromNeighbor = false, bool fromTyphoon = false)
    {
        GameManager.instance.GUI.TutorialPopup.SetActive(true);
        GameManager.instance.GUI.TutorialPopup.transform.SetAsLastSibling(); // to make sure it will always on top
        // Exactly one portrait shows when at most one flag is set; the girl appears only when all
        // three flags are false.
        GameManager.instance.GUI.TutorialPopup.transform.Find("Image/Image/HeroGirl").gameObject.SetActive(!fromSuperHero && !fromNeighbor && !fromTyphoon);
        GameManager.instance.GUI.TutorialPopup.transform.Find("Image/Image/HeroMan").gameObject.SetActive(fromSuperHero);
        GameManager.instance.GUI.TutorialPopup.transform.Find("Image/Image/HeroGrandpa").gameObject.SetActive(fromNeighbor);
        GameManager.instance.GUI.TutorialPopup.transform.Find("Image/Image/HeroTyphoon").gameObject.SetActive(fromTyphoon);
        GameManager.instance.GUI.TutorialPopup.transform.localPosition = position;
        GameManager.instance.GUI.TutorialPopup.transform.Find("Bubble/Text").GetComponent<Text>().text = text;
        
        // Layout is rebuilt from the text outward to the whole popup, so the bubble fits the new
        // text in this frame instead of at the next layout pass.
        LayoutRebuilder.ForceRebuildLayoutImmediate( GameManager.instance.GUI.TutorialPopup.transform.Find("Bubble/Text").transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate( GameManager.instance.GUI.TutorialPopup.transform.Find("Bubble").transform as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate( GameManager.instance.GUI.TutorialPopup.transform as RectTransform);
    }

    public void HideTutorialPopup()
    {
        GameManager.instance.GUI.TutorialPopup.SetActive(false);
    }


    /// <summary>
    /// Comics 1 to 3 hide the normal-mode GUI behind the overlay, and OnComixClose reverses both;
    /// comics are not registered in Windows.
    /// </summary>
    public void ShowComix1()
    {
        backgroundOverlay.SetActive(true);
        normalMode.gameObject.SetActive(false);

        var comix = Instantiate(Resources.Load<GameObject>("Windows/Comix1"), transform);
        comix.name = COMIX_1;
        comix.SetActive(true);
    }

    public void ShowComix2()
    {
        backgroundOverlay.SetActive(true);
        normalMode.gameObject.SetActive(false);

        var comix = Instantiate(Resources.Load<GameObject>("Windows/Comix2"), transform);
        comix.name = COMIX_2;
        comix.SetActive(true);
    }

    public void ShowComix3()
    {
        backgroundOverlay.SetActive(true);
        normalMode.gameObject.SetActive(false);

        var comix = Instantiate(Resources.Load<GameObject>("Windows/Comix3"), transform);
        comix.name = COMIX_3;
        comix.SetActive(true);
    }

    /// <summary>
    /// Comic 0 leaves the overlay and the normal-mode GUI as they are.
    /// </summary>
    public void ShowComix0()
    {
        var comix = Instantiate(Resources.Load<GameObject>("Windows/Comix0"), transform);
        comix.name = COMIX_0;
        comix.SetActive(true);
    }

    public void OnComixClose()
    {
        backgroundOverlay.SetActive(false);
        normalMode.gameObject.SetActive(true);
    }

    /// <summary>
    /// A comic counts as closed once no direct child carries its name.
    /// </summary>
    public bool IsComix1Closed()
    {
        return transform.Find(COMIX_1) == null;
    }

    public bool IsComix2Closed()
    {
        return transform.Find(COMIX_2) == null;
    }

    public bool IsComix3Closed()
    {
        return transform.Find(COMIX_3) == null;
    }

    public bool IsComix0Closed()
    {
        return transform.Find(COMIX_0) == null;
    }


    /* Anim text messages */
    public void ShowAnimTextMessage(Vector3 position, string text)
    {
        // The message prefab is loaded from Resources, parented under this GUI with unit scale,
        // then placed at the given world position.
        AnimTextMessage e = Instantiate(Resources.Load<AnimTextMessage>("AnimNewTextMessage"));
        e.text = text;

        e.transform.SetParent(gameObject.transform);
        e.transform.localScale = Vector3.one;

        e.transform.position = position;
    }

	// GUI Friend/User
	public void SetGUIForMe() {
        // Own-farm layout; the event, dungeon and small home buttons are left to UpdateIndicators
        // and SetGUIForFriend.
        normalMode.friend.SetActive(false);
        normalMode.actions.SetActive(true);
        normalMode.leftSidebar.SetActive(true);
        normalMode.editorButton.gameObject.SetActive(true);
		normalMode.boatButton.gameObject.SetActive(true);
		normalMode.truckButton.gameObject.SetActive(true);
		normalMode.diaryButton.gameObject.SetActive(true);
		normalMode.shopButton.gameObject.SetActive(true);
        normalMode.homeButton.gameObject.SetActive(false);
    }

	public void SetGUIForFriend() {
        Debug.Log("SET GUI FOR FRIEND");
        JSONObject friend;

        // For the trash user id a record holding only the id is built; any other friendId must
        // match an entry in userFriends, or ToList()[0] throws.
        if (GameManager.instance.friendId == Helpers.trash_user_id.ToString()) {
            friend = new JSONObject();
            friend.AddField("id" , GameManager.instance.friendId);
        } else {
            friend = GameManager.instance.userFriends.Where(
                friend_ => friend_["id"].i.ToString() == GameManager.instance.friendId
            ).ToList()[0];
        }

        // Set friend avatar
        if (friend.HasField("facebook_id") && !friend["facebook_id"].IsNull && 
            GameManager.instance.facebookInfo.ContainsKey(friend["facebook_id"].i.ToString()) &&
            GameManager.instance.facebookPictures.ContainsKey(friend["facebook_id"].i.ToString())) {

            // The cached picture is applied only when the friend's facebook_id is present in both
            // facebookInfo and facebookPictures; SetUserpic below runs in every case.
            normalMode.friend.transform.Find("FriendAvatar").GetComponent<Image>().sprite = GameManager.instance.facebookPictures[friend["facebook_id"].i.ToString()];
        }
        normalMode.friend.transform.Find("FriendName").GetComponent<Text>().text = SocialHelpers.GetUsername(friend);
        SocialHelpers.SetUserpic(friend, normalMode.friend.transform.Find("FriendAvatar").gameObject, new Dictionary<string, List<GameObject>>());

        normalMode.friend.transform.Find("AddFriendButton").gameObject.SetActive(false);
        // The trash user shows a fixed level of 50; other friends get their level from their exp
        // through getUserLevel.
        normalMode.friend.transform.Find("FriendAvatar/FriendLevel/Lable_FriendLevel").GetComponent<Text>().text =
            (GameManager.instance.friendId == Helpers.trash_user_id.ToString()) ? "50" : GameManager.instance.gameState.getUserLevel((int)friend["exp"].i).ToString();
        
        // The name text and its parent are laid out again at once so the frame sizes to the new
        // name.
        LayoutRebuilder.ForceRebuildLayoutImmediate( normalMode.friend.transform.Find("FriendName") as RectTransform);
        LayoutRebuilder.ForceRebuildLayoutImmediate( normalMode.friend.transform.Find("FriendName").parent as RectTransform);

        normalMode.friend.SetActive(true);
        normalMode.actions.SetActive(false);
        normalMode.leftSidebar.SetActive(false);
        normalMode.editorButton.gameObject.SetActive(false);
		normalMode.boatButton.gameObject.SetActive(false);
		normalMode.truckButton.gameObject.SetActive(false);
		normalMode.diaryButton.gameObject.SetActive(false);
		normalMode.shopButton.gameObject.SetActive(false);
        normalMode.homeButton.gameObject.SetActive(true);
        normalMode.eventButton.gameObject.SetActive(false);
        // The dungeon button and the small home button split on atDungeon, and both require level
        // 8 as read from gameState.
        normalMode.dungeonButton.gameObject.SetActive(!GameManager.instance.atDungeon && GameManager.instance.gameState.getUserLevel() >= 8);
        normalMode.homeButtonSmall.gameObject.SetActive(GameManager.instance.atDungeon && GameManager.instance.gameState.getUserLevel() >= 8);
        GameManager.instance.GUI.DungeonIndicator.gameObject.SetActive(false);
    }


    public void CloseErrorWindow() {

        // In the Preloader scene the error window is found as a child by name instead of through
        // Windows; elsewhere it is closed only when registered.
        bool isPreloader = SceneManager.GetActiveScene().name == "Preloader";
        if (isPreloader)
        {
            var window = transform.Find(WINDOW_ERROR).gameObject;
            window.GetComponent<Window>().closeWindow(false);
        }
        else if (Windows.ContainsKey(WINDOW_ERROR))
        {

            Windows[WINDOW_ERROR].GetComponent<Window>().closeWindow(false);
        }
    }

    public void CloseAllWindowsNow()
    {
        // Every active window is closed with true passed to closeWindow, where the other close
        // calls here pass false.
        foreach (KeyValuePair<string, GameObject> keyValue in Windows)
        {
            Window window = keyValue.Value.GetComponent<Window>();
            if (window != null && window.gameObject.activeSelf)
            {
                window.closeWindow(true);
            }
        }
    }

    /**
     * Close windows that belongs to venn diagrams (eg. can be closed simultaneously)
     */
    public void CloseActionWindows()
    {
        // GetWindow returns null for unregistered windows and the implicit bool check skips those,
        // so either window may be absent.
        GameObject actionWindow = GetWindow(WINDOW_ACTION);
        if (actionWindow && actionWindow.activeSelf)
        {
            actionWindow.GetComponent<Window>().closeWindow(false);
        }

        GameObject specialOfferWindow = GetWindow(WINDOW_SPECIAL_OFFER_POPUP);
        if (specialOfferWindow && specialOfferWindow.activeSelf)
        {
            specialOfferWindow.GetComponent<Window>().closeWindow(false);
        }
    }

    void updateFriendGUIActionButton() {
    }

    public IEnumerator ScheduleRateMeWindow()
    {
        // Coroutine: waits three seconds, then queues the rate-me window unless a tutorial is
        // active at that moment.
        yield return new WaitForSeconds(3f);

        if (GameManager.instance.TutorialIsActive) yield break;

        GameManager.instance.GUI.QueueWindow(WINDOW_RATE_ME, null, () => {
        });
    }
}
