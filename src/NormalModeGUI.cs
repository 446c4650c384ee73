/*
 * Keeps the normal-mode HUD in step with the game state: four animated resource counters, the
 * buttons shown for each location, and the timed offer badges. Gains ease the shown number up from
 * where it stands toward a target over a fixed time in Update. Losses arrive as events and move
 * the label at once. Awake binds the badge children by fixed paths. Start subscribes to the
 * decrease events and seeds every counter from the game state. The Update*Badge and
 * UpdateForLocation methods hold no timers of their own and only change the HUD when called from
 * outside.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Helpers = GlobalHelpers.Helpers;
using GlobalDebug;

/// <summary>
/// The counters share one pattern, one set per resource. "current" is the target value, "saved" is
/// where the running animation started, and "displayed" is the number on the label. All start at -1
/// until Start reads the real counts.
/// </summary>
public class NormalModeGUI : MonoBehaviour {
    [Header("BottomButtons")]
    public Button friendsButton;
    public Button editorButton;
    public Button eventButton;
    public Button boatButton;
    public Button truckButton;
    public Button diaryButton;
    public Button shopButton;
    public Button dungeonButton;
    public Button homeButtonSmall;
    public Button homeButton;
    public Button shopDungeonButton;

    [Header("Hide Elements")]
    public GameObject friend;
    public GameObject actions;
    public GameObject leftSidebar;

    [Header("Top Right Elements")]
    public GameObject moneyCounter;
    public GameObject crystalsCounter;
    public GameObject ticketsCounter;
    public GameObject energyCounter;

    [Header("Resource Labels")]
    public Text moneyLabel;
    public Text crystalsLabel;
    public Text ticketsLabel;
    public Text energyLabel;

    [Header("Left Bar Indicators")]
    public SuperHeroIndicator superHeroIndicator;
    public ElevatorIndicator elevatorIndicator;

    /// <summary>
    /// Each badge keeps the last remaining-seconds value it rendered, so its timer text is
    /// rewritten only when that value changes.
    /// </summary>
    GameObject _actionBadge;
    Text _actionTime;
    Text _actionProfit;
    int _previousActionTimeRemain = 0;

    GameObject _bankX2Badge;
    Text _bankX2Time;
    int _previousX2TimeRemain = 0;

    GameObject _suitcaseBadge;
    Button _suitcaseButton;
    GameObject _suitcaseMark;
    Text _suitcaseTime;
    int _previousSuitcaseTimeRemain = 0;

    GameObject _bank25ActionBadge;
    Text _bank25ActionTime;
    GameObject _bank25ActionCrystalsIcon;
    GameObject _bank25ActionCoinsIcon;
    int _previous25ActionTimeRemain = 0;

    /// <summary>
    /// Update animates a counter only while displayed &lt; current, so only increases are ever
    /// animated.
    /// </summary>
    int _currentMoneyCount = -1;
    int _savedMoneyCount = -1;
    int _displayedMoneyCount = -1;
    int _currentCrystalsCount = -1;
    int _savedCrystalsCount = -1;
    int _displayedCrystalsCount = -1;
    int _currentTicketsCount = -1;
    int _savedTicketsCount = -1;
    int _displayedTicketsCount = -1;
    int _currentEnergyCount = -1;
    int _savedEnergyCount = -1;
    int _displayedEnergyCount = -1;
    /// <summary>
    /// Duration of the count-up animation in seconds. A gain is shown in full once its timer
    /// reaches this value.
    /// </summary>
    const float NUMBERS_ANIMATION_TIME = 0.8f;
    float _moneyTimer;
    /// <summary>
    /// Each *SizeRebuilded flag makes the forced layout rebuild in Update run once per label, on
    /// the first frame that label is active.
    /// </summary>
    bool _moneySizeRebuilded;
    float _crystalsTimer;
    bool _crystalSizeRebuilded;
    float _ticketsTimer;
    bool _ticketSizeRebuilded;
    float _energyTimer;
    bool _energySizeRebuilded;

    /// <summary>
    /// Finds badge parts by fixed child paths under this object. Each path must exist, because Find
    /// returns null and the following .gameObject or GetComponent access would then throw.
    /// </summary>
    void Awake() {
        _actionBadge = transform.Find("Actions/Cascade").gameObject;
        _actionTime = _actionBadge.transform.Find("Image/Text").GetComponent<Text>();
        _actionProfit = _actionBadge.transform.Find("TextProfitCount").GetComponent<Text>();

        _bankX2Badge = transform.Find("Actions/Action").gameObject;
        _bankX2Time = _bankX2Badge.transform.Find("TextTimer").GetComponent<Text>();
        // Runtime listeners are cleared before the handler is added, so the click opens the
        // crystal bank once.
        _bankX2Badge.GetComponent<Button>().onClick.RemoveAllListeners();
        _bankX2Badge.GetComponent<Button>().onClick.AddListener(() => {
            GameManager.instance.GUI.ShowBankWithCrystals();
        });

        _suitcaseBadge = transform.Find("Actions/ActionBag").gameObject;
        _suitcaseButton = _suitcaseBadge.transform.Find("Icon").GetComponent<Button>();
        _suitcaseButton.onClick.AddListener(() => {
            GameManager.instance.GUI.ShowSuitcaseWindow();
        });
        _suitcaseMark = _suitcaseBadge.transform.Find("Icon/Ok").gameObject;
        _suitcaseTime = _suitcaseBadge.transform.Find("Icon/TextTimer").GetComponent<Text>();

        _bank25ActionBadge = transform.Find("Actions/plus25").gameObject;
        _bank25ActionTime = _bank25ActionBadge.transform.Find("TextTimer").GetComponent<Text>();
        _bank25ActionCrystalsIcon = _bank25ActionBadge.transform.Find("Crystal").gameObject;
        _bank25ActionCoinsIcon = _bank25ActionBadge.transform.Find("Coins").gameObject;
        _bank25ActionBadge.GetComponent<Button>().onClick.RemoveAllListeners();
        // The bank tab is chosen when clicked, not in Awake, so it follows whichever +25 action is
        // running at that moment.
        _bank25ActionBadge.GetComponent<Button>().onClick.AddListener(() => {
            if (GameManager.instance.GetRunning25ActionItemId() == ItemConfiguration.ITEM_DIAMONDS)
                GameManager.instance.GUI.ShowBankWithCrystals();
            else
                GameManager.instance.GUI.ShowBankWithGold();
        });
    }

    /// <summary>
    /// Subscribes to the decrease events first and then seeds all four counters with initial =
    /// true. This sets current, saved and displayed to the same value, so nothing animates at
    /// start.
    /// </summary>
    void Start() {
        EventManager.StartListening("EventManager.ItemCountDecreased." + ItemConfiguration.ITEM_MONEY, OnMoneyDecreased);
        EventManager.StartListening("EventManager.ItemCountDecreased." + ItemConfiguration.ITEM_DIAMONDS, OnCrystalsDecreased);
        EventManager.StartListening("EventManager.ItemCountDecreased." + ItemConfiguration.ITEM_TICKET, OnTicketsDecreased);
        EventManager.StartListening("EventManager.ItemCountDecreased." + ItemConfiguration.ITEM_ENERGY, OnEnergyDecreased);

        UpdateGUICounter(true, ItemConfiguration.ITEM_MONEY);
        UpdateGUICounter(true, ItemConfiguration.ITEM_DIAMONDS);
        UpdateGUICounter(true, ItemConfiguration.ITEM_TICKET);
        UpdateGUICounter(true, ItemConfiguration.ITEM_ENERGY);

        _moneySizeRebuilded = false;
        _crystalSizeRebuilded = false;
        _ticketSizeRebuilded = false;
        _energySizeRebuilded = false;
    }

    /// <summary>
    /// Progress is timer / 0.8s. Mathf.Lerp clamps t to [0,1], so once 0.8s have passed, displayed
    /// equals current and the branch stops running. For example, saved 100 and current 150 give
    /// displayed 125 after 0.4s and 150 after 0.8s.
    /// </summary>
    void Update() {
        if (_displayedMoneyCount < _currentMoneyCount) {
            _moneyTimer += Time.deltaTime;
            var t = _moneyTimer / NUMBERS_ANIMATION_TIME;
            _displayedMoneyCount = Mathf.RoundToInt(Mathf.Lerp(_savedMoneyCount, _currentMoneyCount, t));
            moneyLabel.text = _displayedMoneyCount.ToString();
        }
        if (_displayedCrystalsCount < _currentCrystalsCount) {
            _crystalsTimer += Time.deltaTime;
            var t = _crystalsTimer / NUMBERS_ANIMATION_TIME;
            _displayedCrystalsCount = Mathf.RoundToInt(Mathf.Lerp(_savedCrystalsCount, _currentCrystalsCount, t));
            crystalsLabel.text = _displayedCrystalsCount.ToString();
        }
        if (_displayedTicketsCount < _currentTicketsCount) {
            _ticketsTimer += Time.deltaTime;
            var t = _ticketsTimer / NUMBERS_ANIMATION_TIME;
            _displayedTicketsCount = Mathf.RoundToInt(Mathf.Lerp(_savedTicketsCount, _currentTicketsCount, t));
            ticketsLabel.text = _displayedTicketsCount.ToString();
        }
        if (_displayedEnergyCount < _currentEnergyCount) {
            _energyTimer += Time.deltaTime;
            var t = _energyTimer / NUMBERS_ANIMATION_TIME;
            _displayedEnergyCount = Mathf.RoundToInt(Mathf.Lerp(_savedEnergyCount, _currentEnergyCount, t));
            energyLabel.text = _displayedEnergyCount.ToString();
        }

        // Hack. Because of some magic, some (very rare) texts are not rebuilding correctly,
        // so - we are rebuilding it from code
        if (!_moneySizeRebuilded && moneyLabel.gameObject.activeSelf) {
            _moneySizeRebuilded = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(moneyLabel.transform as RectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(moneyLabel.transform.parent as RectTransform);
        }
        if (!_crystalSizeRebuilded && crystalsLabel.gameObject.activeSelf) {
            _crystalSizeRebuilded = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(crystalsLabel.transform as RectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(crystalsLabel.transform.parent as RectTransform);
        }
        if (!_ticketSizeRebuilded && ticketsLabel.gameObject.activeSelf) {
            _ticketSizeRebuilded = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(ticketsLabel.transform as RectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(ticketsLabel.transform.parent as RectTransform);
        }
        if (!_energySizeRebuilded && energyLabel.gameObject.activeSelf) {
            _energySizeRebuilded = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(energyLabel.transform as RectTransform);
            LayoutRebuilder.ForceRebuildLayoutImmediate(energyLabel.transform.parent as RectTransform);
        }
    }

    /// <summary>
    /// With initial = true, reads the count from the game state (for the friend's farm when
    /// atFriendsFarm) and snaps all three values to it. Otherwise it adds itemCount to the target
    /// and restarts the animation from the currently shown number. An item id that is not one of
    /// the four does nothing.
    /// </summary>
    public void UpdateGUICounter(bool initial, int itemId, int itemCount = 0) {
        if (initial) {
            if (itemId == ItemConfiguration.ITEM_MONEY) {
                _currentMoneyCount = _savedMoneyCount = _displayedMoneyCount = GameManager.instance.gameState.getItemCount(itemId, GameManager.instance.atFriendsFarm);
                moneyLabel.text = _displayedMoneyCount.ToString();
                return;
            }
            if (itemId == ItemConfiguration.ITEM_DIAMONDS) {
                _currentCrystalsCount = _savedCrystalsCount = _displayedCrystalsCount = GameManager.instance.gameState.getItemCount(itemId, GameManager.instance.atFriendsFarm);
                crystalsLabel.text = _displayedCrystalsCount.ToString();
                return;
            }
            if (itemId == ItemConfiguration.ITEM_TICKET) {
                _currentTicketsCount = _savedTicketsCount = _displayedTicketsCount = GameManager.instance.gameState.getItemCount(itemId, GameManager.instance.atFriendsFarm);
                ticketsLabel.text = _displayedTicketsCount.ToString();
                return;
            }
            if (itemId == ItemConfiguration.ITEM_ENERGY) {
                _currentEnergyCount = _savedEnergyCount = _displayedEnergyCount = GameManager.instance.gameState.getItemCount(itemId, GameManager.instance.atFriendsFarm);
                energyLabel.text = _displayedEnergyCount.ToString();
                return;
            }
        }
        else {
            if (itemId == ItemConfiguration.ITEM_MONEY) {
                // Starting from the displayed value rather than the old target avoids a jump when
                // a gain arrives mid-animation. For example, showing 125 on the way to 150, a +30
                // gain animates 125 → 180 from timer 0.
                _savedMoneyCount = _displayedMoneyCount;
                _currentMoneyCount += itemCount;
                _moneyTimer = 0;
                return;
            }
            if (itemId == ItemConfiguration.ITEM_DIAMONDS) {
                _savedCrystalsCount = _displayedCrystalsCount;
                _currentCrystalsCount += itemCount;
                _crystalsTimer = 0;
                return;
            }
            if (itemId == ItemConfiguration.ITEM_TICKET) {
                _savedTicketsCount = _displayedTicketsCount;
                _currentTicketsCount += itemCount;
                _ticketsTimer = 0;
                return;
            }
            if (itemId == ItemConfiguration.ITEM_ENERGY) {
                _savedEnergyCount = _displayedEnergyCount;
                _currentEnergyCount += itemCount;
                _energyTimer = 0;
                return;
            }
        }
    }

    /// <summary>
    /// Compares each game-state count with the counter's target and passes only a positive
    /// difference as a gain. For example, state 200 against target 150 animates +50. Lower counts
    /// are left to the decrease handlers.
    /// </summary>
    public void UpdateGUICountersToActual () {
        int itemCountMoney = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_MONEY, GameManager.instance.atFriendsFarm);
        if (itemCountMoney > _currentMoneyCount) {
            UpdateGUICounter(false, ItemConfiguration.ITEM_MONEY, itemCountMoney - _currentMoneyCount);
        }
        int itemCountCrystals = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_DIAMONDS, GameManager.instance.atFriendsFarm);
        if (itemCountCrystals > _currentCrystalsCount) {
            UpdateGUICounter(false, ItemConfiguration.ITEM_DIAMONDS, itemCountCrystals - _currentCrystalsCount);
        }
        int itemCountTickets = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_TICKET, GameManager.instance.atFriendsFarm);
        if (itemCountTickets > _currentTicketsCount) {
            UpdateGUICounter(false, ItemConfiguration.ITEM_TICKET, itemCountTickets - _currentTicketsCount);
        }
        int itemCountEnergy = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_ENERGY, GameManager.instance.atFriendsFarm);
        if (itemCountEnergy > _currentEnergyCount) {
            UpdateGUICounter(false, ItemConfiguration.ITEM_ENERGY, itemCountEnergy - _currentEnergyCount);
        }
    }

    /// <summary>
    /// grow is the game-state count minus the target, usually negative here. Shifting current,
    /// displayed and saved by the same amount updates the label at once and keeps any running gain
    /// animation on the same span. For example, 150/125/100 with a state of 140 becomes 140/115/90.
    /// </summary>
    void OnMoneyDecreased () {
        var grow = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_MONEY, GameManager.instance.atFriendsFarm) - _currentMoneyCount;
        _currentMoneyCount += grow;
        _displayedMoneyCount += grow;
        _savedMoneyCount += grow;
        moneyLabel.text = _displayedMoneyCount.ToString();
    }
    void OnCrystalsDecreased () {
        var grow = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_DIAMONDS, GameManager.instance.atFriendsFarm) - _currentCrystalsCount;
        _currentCrystalsCount += grow;
        _displayedCrystalsCount += grow;
        _savedCrystalsCount += grow;
        crystalsLabel.text = _displayedCrystalsCount.ToString();
    }
    void OnTicketsDecreased () {
        var grow = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_TICKET, GameManager.instance.atFriendsFarm) - _currentTicketsCount;
        _currentTicketsCount += grow;
        _displayedTicketsCount += grow;
        _savedTicketsCount += grow;
        ticketsLabel.text = _displayedTicketsCount.ToString();
    }

    void OnEnergyDecreased () {
        var grow = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_ENERGY, GameManager.instance.atFriendsFarm) - _currentEnergyCount;
        _currentEnergyCount += grow;
        _displayedEnergyCount += grow;
        _savedEnergyCount += grow;
        energyLabel.text = _displayedEnergyCount.ToString();
    }

    /// <summary>
    /// Only the dungeon and map locations are handled. Any other value leaves every element as it
    /// was.
    /// </summary>
    public void UpdateForLocation(int location) {
        switch (location) {
            case MainGUI.LOCATION_DUNGEON: // floating
                friendsButton.gameObject.SetActive (true);
                editorButton.gameObject.SetActive (false);
                eventButton.gameObject.SetActive (false);
                boatButton.gameObject.SetActive (false);
                truckButton.gameObject.SetActive (false);
                diaryButton.gameObject.SetActive (false);
                shopButton.gameObject.SetActive (false);
                dungeonButton.gameObject.SetActive (false);
                homeButtonSmall.gameObject.SetActive (true);
                // The listener is replaced, not added, so repeated calls keep a single
                // GoToMainScene handler.
                homeButtonSmall.onClick.RemoveAllListeners ();
                homeButtonSmall.onClick.AddListener (GameManager.instance.GoToMainScene);
                // In the dungeon, the big home button appears only when visiting a friend. On
                // one's own farm the dungeon shop button shows instead, but it is not clickable.
                homeButton.gameObject.SetActive(GameManager.instance.atFriendsFarm);
                shopDungeonButton.gameObject.SetActive (!GameManager.instance.atFriendsFarm);
                shopDungeonButton.interactable = false;
                leftSidebar.SetActive (false);
                energyCounter.SetActive(true);
                ticketsCounter.SetActive (false);
                GameManager.instance.GUI.FriendsIndicator.gameObject.SetActive (false);
                break;
            case MainGUI.LOCATION_MAP: // main farm
                friendsButton.gameObject.SetActive (true);
                editorButton.gameObject.SetActive (true);
                eventButton.gameObject.SetActive (GameManager.instance.gameState.HasActiveEvent);
                boatButton.gameObject.SetActive (true);
                truckButton.gameObject.SetActive (true);
                diaryButton.gameObject.SetActive (true);
                shopButton.gameObject.SetActive (true);

                // The dungeon button is shown only from user level 6 upward.
                var levelEnough = GameManager.instance.gameState.getUserLevel() >= 6;

                dungeonButton.gameObject.SetActive(levelEnough);
                GameManager.instance.GUI.DungeonIndicator.gameObject.SetActive(GameManager.instance.atFriendsFarm);
                homeButtonSmall.gameObject.SetActive (false);
                homeButton.gameObject.SetActive (false);
                shopDungeonButton.gameObject.SetActive (false);
                leftSidebar.SetActive (true);
                // The dungeon shows energy and hides tickets, and the map does the reverse.
                energyCounter.SetActive(false);
                ticketsCounter.SetActive (true);
                break;
        }
    }

    /// <summary>
    /// The badge is visible exactly while there is an active user action. The time text and the
    /// profit string from the action's item pack are refreshed only when the remaining seconds
    /// differ from the last rendered value.
    /// </summary>
    public void UpdateActionBadge() {
        var currentAction = GameManager.instance.gameState.GetActiveUserAction();
        _actionBadge.SetActive(currentAction != null);
        if (currentAction != null) {
            var currentTime = Helpers.GetCurrentTime();
            var remains = currentAction.finish_time - currentTime;
            if (_previousActionTimeRemain != remains) {
                _previousActionTimeRemain = remains;
                ItemPackResultConfiguration resultItem = GameConfiguration.GetItemPackResultForAction (currentAction.action_id);
                _actionTime.text = Helpers.SecondsToHHMMSS (currentAction.finish_time - currentTime);
                _actionProfit.text = resultItem.DiscountString;
            }
        }
    }

    public void UpdateBankX2Badge() {
        if (GameManager.instance.HasBankX2Action()) {
            _bankX2Badge.SetActive(true);
            var currentTime = Helpers.GetCurrentTime();
            // The end time comes from the "bank_x2_finish" custom variable, converted to int. The
            // remaining time is that value minus the current time.
            var finish = System.Convert.ToInt32(GameConfiguration.GetCustomVariable("bank_x2_finish"));
            var remains = finish - currentTime;
            if (_previousX2TimeRemain != remains) {
                _previousX2TimeRemain = remains;
                _bankX2Time.text = Helpers.SecondsToHHMMSS (remains);
            }
        }
        else if (_bankX2Badge.activeSelf) {
            _bankX2Badge.SetActive(false);
        }
    }

    /// <summary>
    /// While the suitcase deal is active, shows its remaining time in the day-hour format. The
    /// check mark appears when the deal's CrystalsCount is above 60.
    /// </summary>
    public void UpdateSuitcaseBadge() {
        if (GameManager.instance.gameState.suitcaseSuperdeal.IsActive) {
            _suitcaseBadge.SetActive(true);
            var remainTime = GameManager.instance.gameState.suitcaseSuperdeal.TimeRemain;
            if (_previousSuitcaseTimeRemain != remainTime) {
                _suitcaseTime.text = Helpers.SecondsToDDHHMMSS(remainTime, true);                
            }
            _suitcaseMark.SetActive(GameManager.instance.gameState.suitcaseSuperdeal.CrystalsCount > 60);
        }
        else if (_suitcaseBadge.activeSelf) {
            _suitcaseBadge.SetActive(false);
        }
    }

    /// <summary>
    /// The crystal icon shows for a diamonds action and the coins icon for any other item. Each
    /// SetActive call runs only when the state actually differs.
    /// </summary>
    public void UpdateBank25ActionBadge() {
        if (GameManager.instance.IsRunning25Action()) {
            var itemId = GameManager.instance.GetRunning25ActionItemId();
            _bank25ActionBadge.SetActive(true);
            var isCrystals = itemId == ItemConfiguration.ITEM_DIAMONDS;
            if (_bank25ActionCrystalsIcon.activeSelf != isCrystals)
                _bank25ActionCrystalsIcon.SetActive(isCrystals);
            if (_bank25ActionCoinsIcon.activeSelf != !isCrystals)
                _bank25ActionCoinsIcon.SetActive(!isCrystals);
            var currentRemain = GameManager.instance.GetRemainTime25Action();
            if (_previous25ActionTimeRemain != currentRemain) {
                _previous25ActionTimeRemain = currentRemain;
                _bank25ActionTime.text = Helpers.SecondsToHHMMSS(currentRemain);
            }
        }
        else if (_bank25ActionBadge.activeSelf) {
            _bank25ActionBadge.SetActive(false);
        }
    }
}
