/*
 * Builds a developer cheat panel and runs the action behind each of its buttons. Init puts
 * labelled actions in a dictionary, makes one copy of a hidden template button per entry, and
 * links each click to its action. Most actions change GameManager.instance.gameState directly
 * (items, rooms, warehouse, orders, UFO and event timings, chests, promotions) or write state to
 * the Unity console. The reset actions go through DoDeleteSaveJob, which deletes the local save,
 * flags the manager for reset and builds a server GET request. The tutorial is paused while the
 * panel is open and resumed in closeWindow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TutorialSystem;

public class CheatsWindow : Window
{
    /// <summary>
    /// Parent of the generated buttons; found once in Awake, so Init must run after Awake.
    /// </summary>
    private GameObject _buttonsContainer;
    /// <summary>
    /// Template button that is kept inactive and copied for each cheat; its "Text" child takes the
    /// label.
    /// </summary>
    private GameObject _buttonExample;

    private Text _userId;

    /// <summary>
    /// Set on the first ResetGame call and never cleared, because the coroutine ends by quitting
    /// the application.
    /// </summary>
    private bool _isResetting;

    public CheatsWindow()
	{
    }

    void Awake()
	{
        // Transform.Find returns null for a missing path, so a changed prefab hierarchy makes
        // these lines throw NullReferenceException.
        _buttonsContainer = transform.Find("ButtonsContainer").gameObject;
        _buttonExample = transform.Find("ButtonsContainer/Button").gameObject;
        _buttonExample.SetActive(false);

        _userId = transform.Find("UserId").GetComponent<Text>();
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        _userId.text = DeviceIdentifier.DeviceId;
        var buttons = new Dictionary<string, Action>();

        var currentServerMainUrl = ServerActions.GetServerMainUrl();
        // A server-switch button is offered only for servers other than the one in use; ids 1, 2
        // and 3 map to the three URLs in this order.
        if (currentServerMainUrl != "http://game-server.example/mobile_one/") {
            buttons.Add("На сервер 1", new Action(() => { ChangeServer(1); }));
        }
        if (currentServerMainUrl != "http://game-server.example/mobile_two/") {
            buttons.Add("На сервер 2", new Action(() => { ChangeServer(2); }));
        }
        if (currentServerMainUrl != "http://game-server.example/mobile_test/") {
            buttons.Add("На сервер ТЕСТ", new Action(() => { ChangeServer(3); }));
        }

        // Dictionary.Add throws ArgumentException on a repeated key, so every label added here
        // must be unique.
        buttons.Add("Уровень +1", Plus1Level);
        buttons.Add("Уровень +5", Plus5Level);
        buttons.Add("Уровень +10", Plus10Level);

        buttons.Add("Опыт +10", new Action(() => { AddUserItem(ItemConfiguration.ITEM_EXP, 10); }));
        buttons.Add("Опыт +100", new Action(() => { AddUserItem(ItemConfiguration.ITEM_EXP, 100); }));
        buttons.Add("Опыт +1000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_EXP, 1000); }));
        buttons.Add("Опыт +10000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_EXP, 10000); }));

        buttons.Add("Монеты +100", new Action(() => { AddUserItem(ItemConfiguration.ITEM_MONEY, 100); }));
        buttons.Add("Монеты +1000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_MONEY, 1000); }));
        buttons.Add("Монеты +10000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_MONEY, 10000); }));
        buttons.Add("Монеты +100000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_MONEY, 100000); }));

        buttons.Add("Кристаллы +10", new Action(() => { AddUserItem(ItemConfiguration.ITEM_DIAMONDS, 10); }));
        buttons.Add("Кристаллы +100", new Action(() => { AddUserItem(ItemConfiguration.ITEM_DIAMONDS, 100); }));
        buttons.Add("Кристаллы +1000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_DIAMONDS, 1000); }));
        buttons.Add("Кристаллы +10000", new Action(() => { AddUserItem(ItemConfiguration.ITEM_DIAMONDS, 10000); }));

        buttons.Add("Открыть комнаты", OpenAllRooms);
        buttons.Add("Закрыть комнаты", CloseAllRooms);
        buttons.Add("+1 предмет в бункер", CollectOneEachItems);
        buttons.Add("+5 предметов в бункер", CollectAllItems);
        buttons.Add("-ВСЕ из бункера", UntakeAllItems);
        buttons.Add("- награды из бункера", UntakeAllRewards);

        buttons.Add("Логировать заказы", CheckOrders);
        buttons.Add("Перегенерировать заказы", RegenerateOrders);
        buttons.Add("Проверить заказы", OnlyCheckOrders);
        buttons.Add("Стоп старт. заказы", StopStart);
        buttons.Add("Логировать ЛТ", GenerateUFO);
        buttons.Add("Уск. ЛТ до Т-10", SkipUfoToMinus10);
        buttons.Add("Уск. ожидание ЛТ до Т-10", SkipUfoWaitMinus10);
        buttons.Add("Уск. ожидание эвента до Т-10", SkipEventWaitToMinus10);
        buttons.Add("Перегенерировать лодки", RegenerateBoats);
        buttons.Add("Нотификация +10 сек", SendNotification);
        buttons.Add("Краш", CauseCrash);
        buttons.Add("Отключить проверку рекламы", DisableAdsChecking);
        // If either 25% promotion has a positive start time, the button cancels both; otherwise it
        // schedules both.
        if (GameManager.instance.gameState.action25CoinsStartTime > 0 || GameManager.instance.gameState.action25CrystalsStartTime > 0)
        {
            buttons.Add("Отменить акции 25%", new Action(() => { Schedule25Actions(false); }));
        }
        else
        {
            buttons.Add("Запланировать акции 25%", new Action(() => { Schedule25Actions(true); }));
        }

        buttons.Add("Сбросить состояние сундуков", ResetChestStates);
        buttons.Add("Получить сундук", GetNewChest);
        buttons.Add("Пропустить тутор", SkipTutorial);
        buttons.Add("СБРОС", ResetGame);
        buttons.Add("Показать дневной бонус", new Action(() => { GameManager.instance.GUI.showWindow("DailyBonusWindow"); }));
        // The action does nothing; the button only shows the current test group in its label.
        buttons.Add("TGroup: " + GameConfiguration.testGroup, new Action(() => { }));
        buttons.Add("Показать акции", ShowActions);

        Helpers.RemoveAllInactiveChildren(_buttonsContainer);
        foreach (var keyValue in buttons)
        {
            var tempButton = Instantiate(_buttonExample, _buttonsContainer.transform);
            tempButton.SetActive(true);

            tempButton.transform.Find("Text").GetComponent<Text>().text = keyValue.Key;
            // Copied into a local so that each listener calls its own entry's action.
            var currentCallback = keyValue.Value;
            tempButton.GetComponent<Button>().onClick.AddListener(() => currentCallback());
        }

        // Init pauses the tutorial and hides its arrow and popup so they don't cover the panel;
        // closeWindow undoes only the pause flag.
        GameManager.instance.TutorialEngine.TutorialIsPaused = true;
        TutorialBase.RemoveArrow();
        GameManager.instance.GUI.HideTutorialPopup();
    }

    public override void closeWindow(bool immediately = false)
    {
        GameManager.instance.TutorialEngine.TutorialIsPaused = false;
        base.closeWindow(immediately);
    }

    static void ShowActions()
    {
        // Start and finish times are Unix seconds, formatted as UTC clock time with the date
        // dropped; for example, start_time 3600 is shown as 01:00:00.
        DateTime dtUnix = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        string actionsHeader = "ID\t\tStart\t\tFinish\t\tisPaying";
        string actionsInfo = String.Empty;

        // Each action adds one tab-separated row, and the last column is true when action.get is
        // non-zero.
        GameManager.instance.gameState.actionsHolder.list.ForEach(delegate (UserAction action)
        {
            actionsInfo += String.Format("{0}\t\t{1:HH:mm:ss}\t\t{2:HH:mm:ss}\t\t{3}\n", action.action_id, dtUnix.AddSeconds(action.start_time), dtUnix.AddSeconds(action.finish_time), action.get != 0);
        });

        GameManager.instance.GUI.showWindow
        (
            "ScrollWindow",
            new List<string> { actionsHeader, actionsInfo, "Ok" },
            () => { }
        );
    }

    /// <summary>
    /// Empties the stored chests and sets the ad counter to 0 and LastChestDay to -1, so the day
    /// check treats no chest day as seen yet.
    /// </summary>
    void ResetChestStates()
    {
        GameManager.instance.gameState.heroChests.clear();
        GameManager.instance.gameState.chestsForAdCount = 0;
        GameManager.instance.gameState.LastChestDay = -1;
    }

    /// <summary>
    /// Adds a generated chest to the state, then spawns its flying visual under the scene's "Grid"
    /// object.
    /// </summary>
    static void GetNewChest()
    {
        GameManager.instance.gameState.heroChests.add(FlyingChest.Generate());

        var flyingChestTemplate = Resources.Load<FlyingChest>("FlyingChest");
        var parentTransform = GameObject.Find("Grid").transform;
        var flChestTargetsParent = GameObject.Find("FlyingChestWaypoints").transform;
        // This is the Waypoints list of the loaded resource template itself, so changes to it
        // persist across calls within the session.
        var flChestTargets = flyingChestTemplate.Waypoints;

        // Cleared before refilling, so repeated calls don't add the same waypoints again; the list
        // is filled before the copy is made.
        flChestTargets.Clear();
        for (int i = 0; i < flChestTargetsParent.childCount; i++) {
            flChestTargets.Add(flChestTargetsParent.GetChild(i).gameObject);
        }

        // GameObject.Find returns null if "Grid" or "FlyingChestWaypoints" is missing or inactive,
        // and the .transform calls above then throw.
        GameManager.instance.GUI.FlyingChest = Instantiate(flyingChestTemplate.gameObject, parentTransform);
    }

    static void DisableAdsChecking()
    {
        GameManager.instance.IsLocalAdsDisabled = true;
        Debug.Log("__CHEATS_AD__ Window: disable ads");
    }

    /// <summary>
    /// willRun true sets both start times to now; false sets them to -1. In both cases the finish
    /// times are set to -1.
    /// </summary>
    void Schedule25Actions(bool willRun)
    {
        var state = GameManager.instance.gameState;
        state.action25CrystalsStartTime = state.action25CoinsStartTime = willRun ? Helpers.GetCurrentTime() : -1;
        state.action25CrystalsFinishTime = state.action25CoinsFinishTime = -1;
    }

    public static void CauseCrash()
    {
        // Throws an unhandled exception on purpose so that crash handling can be exercised.
        throw new Exception("Custom crush");
    }

    public static void SendNotification()
    {
        // Schedules the notification 10 units of Helpers.GetCurrentTime ahead, the "+10 sec" of
        // the button label.
        NotificationHelper.CreateNotification("Test title", "Test text", Helpers.GetCurrentTime() + 10);
    }

    /// <summary>
    /// Makes the current UFO end 10 units from now, and its cooldown one fly time later; for
    /// example, now 1000 and fly time 60 give finish 1010 and cooldown 1070.
    /// </summary>
    public static void SkipUfoToMinus10()
    {
        var currentEvent = GameManager.instance.gameState.GetCurrentEvent();
        var currentUfo = GameManager.instance.gameState.GetCurrentUfo(currentEvent);
        currentUfo.finish_time = Helpers.GetCurrentTime() + 10;
        currentUfo.cooldown_end_time = currentUfo.finish_time + (int)UFOGenerator.UfoFlyTime;

        // Once the event has its full UFO count, the event end is pulled in to this UFO's finish.
        if (currentEvent.ufos.Count >= UFOGenerator.UfoCount)
        {
            currentEvent.end_time = currentUfo.finish_time;
        }
    }

    /// <summary>
    /// Ends the current UFO's cooldown in 10 units and moves the last UFO in the event to start
    /// then, recomputing finish = start + stay time and cooldown = finish + fly time.
    /// </summary>
    public static void SkipUfoWaitMinus10()
    {
        var currentEvent = GameManager.instance.gameState.GetCurrentEvent();
        var currentUfo = GameManager.instance.gameState.GetCurrentUfo(currentEvent);

        currentUfo.cooldown_end_time = Helpers.GetCurrentTime() + 10;

        // Last() throws InvalidOperationException if the event has no UFOs.
        currentEvent.ufos.Last().start_time = Helpers.GetCurrentTime() + 10;
        currentEvent.ufos.Last().finish_time = currentEvent.ufos.Last().start_time + (int)UFOGenerator.UfoStayTime;
        currentEvent.ufos.Last().cooldown_end_time = currentEvent.ufos.Last().finish_time + (int)UFOGenerator.UfoFlyTime;

        if (currentEvent.ufos.Count >= UFOGenerator.UfoCount)
        {
            currentEvent.end_time = currentEvent.ufos.Last().finish_time;
        }
    }

    public static void SkipEventWaitToMinus10()
    {
        // Back-dates the last event start so that start + event_cooldown_time = now + 10; for
        // example, now 5000 and cooldown 3600 give start 1410, and the wait ends at 5010.
        GameManager.instance.gameState.userEvents.list.Last().start_time = Helpers.GetCurrentTime() - Convert.ToInt32(GameConfiguration.GetCustomVariable("event_cooldown_time")) + 10;
    }

    public static void SkipTutorial()
    {
        GameManager.instance.TutorialEngine.FinishAllTutorials();
    }

    /// <summary>
    /// Adds exactly the missing experience to reach the threshold of the level one above; for
    /// example, at level 4 with 430 exp and a level-5 threshold of 500, it adds 70.
    /// </summary>
    public static void Plus1Level()
    {
        var userLevel = GameManager.instance.gameState.getUserLevel(-1);
        // The dictionary indexer throws KeyNotFoundException when the target level is beyond the
        // configured levels; the same applies to the +5 and +10 variants.
        var userExpDiff = GameConfiguration.levels.dict[userLevel + 1].exp - GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_EXP);
        AddUserItem(ItemConfiguration.ITEM_EXP, userExpDiff);
    }

    public static void Plus5Level()
    {
        var userLevel = GameManager.instance.gameState.getUserLevel(-1);
        var userExpDiff = GameConfiguration.levels.dict[userLevel + 5].exp - GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_EXP);
        AddUserItem(ItemConfiguration.ITEM_EXP, userExpDiff);
    }

    public static void Plus10Level()
    {
        var userLevel = GameManager.instance.gameState.getUserLevel(-1);
        var userExpDiff = GameConfiguration.levels.dict[userLevel + 10].exp - GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_EXP);
        AddUserItem(ItemConfiguration.ITEM_EXP, userExpDiff);
    }

    /// <summary>
    /// Wraps one item in the reward list used for orders, so the state and the flying-icon
    /// animation (played in normalMode) take the same input.
    /// </summary>
    public static void AddUserItem(int itemId, int itemCount)
    {
        var rewards = new List<UserOrderResult>
        {
            new UserOrderResult
            {
                item_id = itemId,
                item_count = itemCount
            }
        };
        GameManager.instance.gameState.AddItems(rewards);
        FlyingIcon.AnimateIcons(rewards, GameManager.instance.GUI.normalMode.transform);
    }

    public static void OpenAllRooms()
    {
        foreach (UserRoom userRoom in GameManager.instance.gameState.roomsHolder.list)
            userRoom.status = UserRoom.STATUS_OPENED;
    }

    public static void CloseAllRooms()
    {
        foreach (UserRoom userRoom in GameManager.instance.gameState.roomsHolder.list)
            userRoom.status = UserRoom.STATUS_CLOSED;
    }

    /// <summary>
    /// Each item of each room's item list is added to the warehouse once; an item listed under
    /// several rooms is added once per listing.
    /// </summary>
    public static void CollectOneEachItems()
    {
        foreach (RoomConfiguration roomConfig in GameConfiguration.roomConfiguration.list)
        {
            List<ItemConfiguration> additionalItems = GameConfiguration.GetRoomItems(roomConfig.id);
            foreach (var item in additionalItems)
                GameManager.instance.gameState.addWarehouse(item.id, 1);
        }
    }

    /// <summary>
    /// Same loop as CollectOneEachItems, but 5 of each.
    /// </summary>
    public static void CollectAllItems()
    {
        foreach (RoomConfiguration roomConfig in GameConfiguration.roomConfiguration.list)
        {
            List<ItemConfiguration> additionalItems = GameConfiguration.GetRoomItems(roomConfig.id);
            foreach (var item in additionalItems)
                GameManager.instance.gameState.addWarehouse(item.id, 5);
        }
    }

    /// <summary>
    /// Decreases each room item by its current count, which takes its warehouse amount to zero.
    /// </summary>
    public static void UntakeAllItems()
    {
        foreach (RoomConfiguration roomConfig in GameConfiguration.roomConfiguration.list)
        {
            List<ItemConfiguration> additionalItems = GameConfiguration.GetRoomItems(roomConfig.id);
            foreach (var item in additionalItems)
                GameManager.instance.gameState.decreaseWarehouse(item.id, GameManager.instance.gameState.getItemCount(item.id));
        }
    }

    public static void UntakeAllRewards()
    {
        var completedOrders = GameManager.instance.gameState.collectionRewards.list;
        foreach (var completedOrder in completedOrders)
        {
            GameManager.instance.gameState.collectionRewards.delete(completedOrder);
        }
    }

    public static void CheckOrders()
    {
        // Logs the order count next to orders_max for the player's current level, then each order
        // numbered from 1.
        Debug.Log("Current orders: " + GameManager.instance.gameState.ordersHolder.list.Count + " Max: " + GameConfiguration.levels.dict[GameManager.instance.gameState.getUserLevel(-1)].orders_max);

        for (int i = 0; i < GameManager.instance.gameState.ordersHolder.list.Count; i++)
        {
            Debug.Log(GameManager.instance.gameState.ordersHolder.list[i].ToString(i + 1));
        }
    }

    public static void RegenerateOrders()
    {
        // Replaces the orders holder with an empty one, lets OrdersGenerator.CheckCount run
        // against it, and logs what results.
        GameManager.instance.gameState.ordersHolder = new StateHolder<UserOrder>(new List<UserOrder>());
        OrdersGenerator.CheckCount();
        CheckOrders();
    }

    public static void OnlyCheckOrders()
    {
        // Runs the same generator check on the existing orders without clearing them first.
        OrdersGenerator.CheckCount();
        CheckOrders();
    }

    public static void StopStart()
    {
        GameManager.instance.gameState.lastStartOrderId = 99999;
    }

    public static void GenerateUFO()
    {
        // Only logs the generated UFO; the value is not stored in the game state.
        Debug.Log(UFOGenerator.GenerateUFO().ToString(-1));
    }

    public static void AnimateTyphoon()
    {
        // Sets the typhoon timer to now before starting the indicator's entrance animation.
        GameManager.instance.gameState.typhoonTimer = Helpers.GetCurrentTime();

        GameManager.instance.GUI.normalMode.superHeroIndicator.AnimateEntrance(2, 0);
    }

    public static void GetTyphoon()
    {
        // Sets the typhoon timer to 1 before generating and inserting an order.
        GameManager.instance.gameState.typhoonTimer = 1;

        OrdersGenerator.GenerateAndInsertOrder();
    }

    public static void RegenerateBoats()
    {
        // Same pattern as RegenerateOrders: empty holder, generator check, then each boat is
        // logged.
        GameManager.instance.gameState.boatsHolder = new StateHolder<UserBoat>(new List<UserBoat>());
        BoatsGenerator.CheckBoats();
        foreach (var boat in GameManager.instance.gameState.boatsHolder.list)
        {
            Debug.Log(boat.ToString(-1));
        }
    }

    public void ChangeServer(int serverId)
    {
        // The chosen server id is stored in PlayerPrefs and the local save file is deleted;
        // nothing restarts or reloads here.
        PlayerPrefs.SetInt("SuperFarm/Servers/ServerId", serverId);
        DeleteLocalSave();
    }

    public static void DeleteSave()
    {
        // Starts the server delete request without waiting for it; the local deletion and
        // shouldReset flag inside DoDeleteSaveJob take effect at once.
        DoDeleteSaveJob().Send();
    }

  public static void DeleteLocalSave()
  {
    // Does nothing when no save file exists at the persistent-data path.
    var saveFileName = Application.persistentDataPath + "/gameState.save";
    if (File.Exists(saveFileName))
    {
      Debug.Log("Save has been deleted");
      File.Delete(saveFileName);
    }
  }

  public void ResetGame()
  {
        // Repeated taps while a reset is running are ignored, so only one delete request and
        // coroutine are started.
        if (_isResetting)
        {
            return;
        }

        _isResetting = true;
        StartCoroutine(DoDeleteCoroutine());
    }

    private IEnumerator DoDeleteCoroutine()
    {
        // Waits for the server request to finish, then quits; no response status is read.
        using (var www = DoDeleteSaveJob())
        {
            yield return www.Send();
        }
        // Application.Quit has no effect in the Unity editor, so the editor keeps running after a
        // reset there.
        Application.Quit();
    }

    /// <summary>
    /// Deletes the local save and flags the manager for reset before building the request; the
    /// request is returned unsent.
    /// </summary>
    static UnityWebRequest DoDeleteSaveJob()
    {
        DeleteLocalSave();
        if (GameManager.instance != null)
        {
            GameManager.instance.shouldReset = true;
        }
        var urlParameters = new List<KeyValuePair<string, string>>
        {
            new KeyValuePair<string, string>("device", DeviceIdentifier.DeviceId),
            new KeyValuePair<string, string>("version", GameConfiguration.version.ToString()),
            new KeyValuePair<string, string>("action", "delete_save")
        };
        var url = ServerActions.GetServerMainUrl();
        foreach (var p in urlParameters)
        {
            // The URL equals the base only before the first parameter, so that one gets "?" and
            // the rest "&", giving base?device=…&version=…&action=delete_save.
            url += (url == ServerActions.GetServerMainUrl() ? "?" : "&");
            url += String.Format("{0}={1}", p.Key, p.Value);
        }
        return UnityWebRequest.Get(url);
    }
}
