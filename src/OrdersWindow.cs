/*
 * Drives the orders map window: it puts one pin per visible order on seven map regions, shows the
 * selected order's cost, reward and hero message, and sends or cancels that order. Awake caches
 * child objects by their hierarchy paths and hides the template objects that DrawPin and
 * RedrawOrderInfo clone. Init draws regions and pins and then selects an order. Later changes of
 * selection go through SelectOrder, which redraws the info panel and the region highlight. Update
 * runs the send and cancel countdowns each frame and prunes pins through the CheckCanceledOrders
 * callback. Orders are looked up by id in GameManager.instance.gameState.ordersHolder.dict, so
 * most methods expect _currentlySelectedOrder to be a key there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization;

/// <summary>
/// A Window whose pins and order panel share one selection, held in _currentlySelectedOrder.
/// </summary>
public class OrdersWindow: Window {
    public const int ORDER_TRIP_TIME = 13000; // milliseconds to send order. we block order button for this time
    /// <summary>
    /// Filled in the inspector. It is indexed by UserOrder.region, and each RegionInfo.pins list is
    /// indexed by UserOrder.pin, so both values must fit these lists or DrawPin and RedrawOrderInfo
    /// throw.
    /// </summary>
    public List<RegionInfo> regions;
    /// <summary>
    /// Maps an order id to its live pin clone. Dictionary.Add throws on a repeated key, so a pin
    /// must be destroyed and removed before its order is drawn again, as CancelCurrentOrder does.
    /// </summary>
    private Dictionary<int, GameObject> _pins = new Dictionary<int, GameObject>();
    /// <summary>
    /// Template objects are found and hidden in Awake, then cloned and activated per pin or per
    /// cost line. The templates themselves stay inactive.
    /// </summary>
    private GameObject _exampleNormalPin;
    private GameObject _exampleReadyPin;
    private GameObject _exampleCanceledPin;
    private GameObject _exampleSuperNormalPin;
    private GameObject _exampleSuperReadyPin;
    private GameObject _exampleOrderItemYes;
    private GameObject _exampleOrderItemNo;
    private GameObject _exampleSuperOrderHeroYes;
    private GameObject _exampleSuperOrderHeroNo;
    private GameObject _exampleSuperOrderItemYes;
    private GameObject _exampleSuperOrderItemNo;
    private GameObject _orderExp;
    private GameObject _orderMoney;
    private GameObject _orderSuperItem;
    private GameObject _orderCancelButton;
    private GameObject _orderItemsContainer;
    private GameObject _orderSuperItemsContainer;
    private GameObject _orderCancelContainer;
    private GameObject _costCaption;
    private GameObject _rewardCaption;
    private GameObject _sendButtonInactive;
    private GameObject _sendButtonInactiveProgress;
    private GameObject _sendButtonInactiveProgressFiller;
    private GameObject _sendButtonInactiveProgressLabel;
    private GameObject _sendButtonActive;
    private GameObject _sendButtonActiveProgress;
    private GameObject _sendButtonActiveProgressFiller;
    private GameObject _sendButtonActiveProgressLabel;
    private GameObject _heroProgress;
    private GameObject _heroAvatar;
	private GameObject _specialHeroAvatar;
	private GameObject _superHeroAvatar;
    private GameObject _messageCircles;
	private GameObject _specialMessageCircles;
	private GameObject _superMessageCircles;
    private GameObject _lockedHero;
	private GameObject _specialLockedHero;
	private GameObject _superLockedHero;
    private GameObject _heroPlace;
	private GameObject _specialHeroPlace;
    private GameObject _superHeroPlace;
    private GameObject _textBubble;
	private GameObject _specialTextBubble;
	private GameObject _superTextBubble;
    private GameObject _heroText;
	private GameObject _specialHeroText;
	private GameObject _superHeroText;
    private GameObject _messageCaption;
	private GameObject _specialMessageCaption;
	private GameObject _superMessageCaption;
    private GameObject _regionName;
	private GameObject _specialRegionName;
	private GameObject _superRegionName;
    private GameObject _cityName;
	private GameObject _specialCityName;
	private GameObject _superCityName;
	private GameObject _cancelOrderText;
	private GameObject _specialCancelOrderText;
	private GameObject _superCancelOrderText;
	private GameObject _cancelSpeedUpButton;
	private GameObject _cancelSpeedUpAdButton;
    /// <summary>
    /// Millisecond timestamp until which the send button shows its countdown. The starting value of
    /// -1 lets the first order go at once. It is set to now plus ORDER_TRIP_TIME after a send, or
    /// from outside through SetNextOrderAvailabilityTime.
    /// </summary>
    private long _nextOrderAvailabilityTime = -1;
    private TabSwitcher _tabSwitcher;
    /// <summary>
    /// -1 means nothing is selected yet. The value survives between openings of the window, so Init
    /// reselects the last order if it still exists.
    /// </summary>
    private int _currentlySelectedOrder = -1;
    /// <summary>
    /// Region index of the selected order. The starting -1 makes the first SelectOrder skip
    /// restoring an old region button.
    /// </summary>
    private int _currentlySelectedRegion = -1;
    /// <summary>
    /// Number of unlocked regions at the last full redraw, compared in RedrawMapRegions to decide
    /// whether to redraw.
    /// </summary>
    private int _regionsInited = 0;

	/// <summary>
	/// Ad placement key passed to AdsHelpers when checking for, and playing, the video that
	/// shortens a cancel wait.
	/// </summary>
	public override string Placement
	{
		get
		{
			return "restoreOrderAcceleration";
		}
	}

    /// <summary>
    /// Runs before Init. Every object is found by a fixed hierarchy path, so renaming a child in
    /// the prefab makes Find return null and the .gameObject access throw here.
    /// </summary>
    private void Awake() {
        _exampleNormalPin = transform.Find("Map/MapMask/MapRegion1/PinPosition2/PinNormal").gameObject;
        // Hidden so the template itself never shows on the map; only its clones are activated.
        _exampleNormalPin.SetActive(false);
        _exampleReadyPin = transform.Find("Map/MapMask/MapRegion1/PinPosition1/PinNormalReady").gameObject;
        _exampleReadyPin.SetActive(false);
        _exampleCanceledPin = transform.Find("Map/MapMask/MapRegion1/PinPosition3/PinCancelled").gameObject;
        _exampleCanceledPin.SetActive(false);
        _exampleSuperNormalPin = transform.Find("Map/MapMask/MapRegion2/PinPosition1/PinNewHero").gameObject;
        _exampleSuperNormalPin.SetActive(false);
        _exampleSuperReadyPin = transform.Find("Map/MapMask/MapRegion2/PinPosition2/PinNewHeroReady").gameObject;
        _exampleSuperReadyPin.SetActive(false);

        _exampleOrderItemYes = transform.Find("OrderInfo/OrderPanel/OrderItemYes").gameObject;
        _exampleOrderItemYes.SetActive(false);
        _exampleOrderItemNo = transform.Find("OrderInfo/OrderPanel/OrderItemNo").gameObject;
        _exampleOrderItemNo.SetActive(false);

        _exampleSuperOrderHeroYes = transform.Find("OrderInfo/SuperOrderPanel/SuperOrderHeroYes").gameObject;
        _exampleSuperOrderHeroYes.SetActive(false);
        _exampleSuperOrderHeroNo = transform.Find("OrderInfo/SuperOrderPanel/SuperOrderHeroNo").gameObject;
        _exampleSuperOrderHeroNo.SetActive(false);
        _exampleSuperOrderItemYes = transform.Find("OrderInfo/SuperOrderPanel/SuperOrderItemYes").gameObject;
        _exampleSuperOrderItemYes.SetActive(false);
        _exampleSuperOrderItemNo = transform.Find("OrderInfo/SuperOrderPanel/SuperOrderItemNo").gameObject;
        _exampleSuperOrderItemNo.SetActive(false);


        _orderExp = transform.Find("OrderInfo/Reward/Exp").gameObject;
        _orderMoney = transform.Find("OrderInfo/Reward/Gold").gameObject;
        _orderSuperItem = transform.Find("OrderInfo/Reward/SuperItem").gameObject;
		// The special reward hint is set up once here rather than per order, because it has no
		// item and uses one fixed localized string.
		_orderSuperItem.transform.Find("GoldCounter").GetComponent<ItemWithHint>().Init(null, LanguageManager.Instance.GetTextValue("orders_center_reward_special_hint"), _orderSuperItem.transform.Find("GoldCounter").GetComponent<RectTransform>());
        _orderCancelButton = transform.Find("OrderInfo/CancelButton").gameObject;
        _orderItemsContainer = transform.Find("OrderInfo/OrderPanel").gameObject;
        _orderSuperItemsContainer = transform.Find("OrderInfo/SuperOrderPanel").gameObject;
        _orderCancelContainer = transform.Find("OrderInfo/CanceledOrder").gameObject;
        _costCaption = transform.Find("OrderInfo/RewardCaption").gameObject;
        _rewardCaption = transform.Find("OrderInfo/Reward/RewardCaption").gameObject;
        _sendButtonInactive = transform.Find("ButtonInactive").gameObject;
        _sendButtonInactiveProgress = transform.Find("ButtonInactive/ExpProgress").gameObject;
        _sendButtonInactiveProgressFiller = transform.Find("ButtonInactive/ExpProgress/Filler").gameObject;
        _sendButtonInactiveProgressLabel = transform.Find("ButtonInactive/ExpProgress/Label").gameObject;
        _sendButtonActive = transform.Find("ButtonActive").gameObject;
        _sendButtonActiveProgress = transform.Find("ButtonActive/ExpProgress").gameObject;
        _sendButtonActiveProgressFiller = transform.Find("ButtonActive/ExpProgress/Filler").gameObject;
        _sendButtonActiveProgressLabel = transform.Find("ButtonActive/ExpProgress/Label").gameObject;
        _heroProgress = transform.Find("OrderInfo/HeroPresentProgress").gameObject;
        _heroAvatar = transform.Find("Map/MapMask/HeroAvatar").gameObject;
		_specialHeroAvatar = transform.Find("Map/MapMask/SpecialorderHeroAvatar").gameObject;
		_superHeroAvatar = transform.Find("Map/MapMask/SuperorderHeroAvatar").gameObject;
		_messageCircles = transform.Find("Map/MapMask/MessageCircles").gameObject;
		_specialMessageCircles = transform.Find("Map/MapMask/SpecialorderMessageCircles").gameObject;
		_superMessageCircles = transform.Find("Map/MapMask/SuperorderMessageCircles").gameObject;
        _heroPlace = transform.Find("Map/MapMask/HeroAvatar/HeroMask/HeroLeft").gameObject;
		_specialHeroPlace = transform.Find("Map/MapMask/SpecialorderHeroAvatar/HeroMask/HeroLeft").gameObject;
		_superHeroPlace = transform.Find("Map/MapMask/SuperorderHeroAvatar/HeroMask/HeroLeft").gameObject;
        _lockedHero = transform.Find("Map/MapMask/HeroAvatar/HeroMask/LockedHero").gameObject;
		_specialLockedHero = transform.Find("Map/MapMask/SpecialorderHeroAvatar/HeroMask/LockedHero").gameObject;
		_superLockedHero = transform.Find("Map/MapMask/SuperorderHeroAvatar/HeroMask/LockedHero").gameObject;
        _textBubble = transform.Find("Map/MapMask/HeroTextBubble").gameObject;
		_specialTextBubble = transform.Find("Map/MapMask/SpecialorderHeroTextBubble").gameObject;
		_superTextBubble = transform.Find("Map/MapMask/SuperorderHeroTextBubble").gameObject;
        _heroText = transform.Find("Map/MapMask/HeroTextBubble/MessageText").gameObject;
		_specialHeroText = transform.Find("Map/MapMask/SpecialorderHeroTextBubble/MessageText").gameObject;
		_superHeroText = transform.Find("Map/MapMask/SuperorderHeroTextBubble/MessageText").gameObject;
        _messageCaption = transform.Find("Map/MapMask/HeroTextBubble/MessageCaption").gameObject;
		_specialMessageCaption = transform.Find("Map/MapMask/SpecialorderHeroTextBubble/MessageCaption").gameObject;
		_superMessageCaption = transform.Find("Map/MapMask/SuperorderHeroTextBubble/MessageCaption").gameObject;
        _regionName = transform.Find("Map/MapMask/HeroTextBubble/MessageCaption/MapRegionName").gameObject;
		_specialRegionName = transform.Find("Map/MapMask/SpecialorderHeroTextBubble/MessageCaption/MapRegionName").gameObject;
		_superRegionName = transform.Find("Map/MapMask/SuperorderHeroTextBubble/MessageCaption/MapRegionName").gameObject;
        _cityName = transform.Find("Map/MapMask/HeroTextBubble/MessageCaption/CityName").gameObject;
		_specialCityName = transform.Find("Map/MapMask/SpecialorderHeroTextBubble/MessageCaption/CityName").gameObject;
		_superCityName = transform.Find("Map/MapMask/SuperorderHeroTextBubble/MessageCaption/CityName").gameObject;
		_cancelOrderText = transform.Find("Map/MapMask/HeroTextBubble/CancelOrderMessage").gameObject; 
		_specialCancelOrderText = transform.Find("Map/MapMask/SpecialorderHeroTextBubble/CancelOrderMessage").gameObject; 
		_superCancelOrderText = transform.Find("Map/MapMask/SuperorderHeroTextBubble/CancelOrderMessage").gameObject; 
		_cancelSpeedUpButton = transform.Find("OrderInfo/CanceledOrder/GreenButton").gameObject;

		_cancelSpeedUpAdButton = transform.Find("OrderInfo/CanceledOrder/GreenButtonAd").gameObject;

        // This TabSwitcher receives the order id from SelectOrder, and each pin carries the same
        // id in its customTabId.
        _tabSwitcher = transform.Find("Map").GetComponent<TabSwitcher>();
    }

	/// <summary>
	/// Each frame this handles the tutorial popup, the two countdowns and the cancelled-order
	/// check. It is also called directly from the ad reward callback so the cancel bar refreshes at
	/// once.
	/// </summary>
	private void Update() {
		// While the popup is open and quest Tutorial_27 is done, the popup is hidden unless the
		// selected UI object lies under a cloned new-hero pin, so a click on that pin keeps the
		// popup up.
		if (GameManager.instance.GUI.TutorialPopup.activeSelf)
        {
            if (GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_27")) {
                if (EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject != null && !EventSystem.current.currentSelectedGameObject.HasParentWithNameWhichContains("PinNewHero(Clone)")))
                {
                    GameManager.instance.GUI.HideTutorialPopup();
                }
            }
        }

        // Runs only while the send countdown is showing. Once the time passes, the progress object
        // is hidden, and that is also what lets SendCurrentOrder go ahead again.
        if (_sendButtonActiveProgress.activeSelf) {
            long currentTime = Helpers.GetCurrentTimeInMilliseconds();
            if (currentTime < _nextOrderAvailabilityTime) {
                long remainingTime = _nextOrderAvailabilityTime - currentTime;
                // The filler drains from 1 to 0 over the trip. Example: 6500 ms left gives 6500 /
                // 13000 = 0.5.
                _sendButtonActiveProgressFiller.GetComponent<Image>().fillAmount = (float)remainingTime / ORDER_TRIP_TIME;
                // The seconds left are rounded up. Example: 12500 ms left gives 13, and 13000 ms
                // left gives 13.
                _sendButtonActiveProgressLabel.GetComponent<Text>().text = Mathf.CeilToInt(remainingTime / 1000f).ToString();
            } else {
                _sendButtonActiveProgress.SetActive(false);
            }
        }
        if (_sendButtonInactive.activeSelf && _sendButtonInactiveProgress.activeSelf) {
            long currentTime = Helpers.GetCurrentTimeInMilliseconds();
            // Cancel times are stored in seconds and scaled by 1000 to compare with the
            // millisecond clock. Example: start 1000 s, finish 1600 s, now 1,300,000 ms gives
            // 300,000 ms left, a fill of 300,000 / 600,000 = 0.5, and a label from 300 seconds.
            // When the wait ends nothing is hidden here, so the bar keeps its last values.
            if (currentTime < GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].cancel_finish_time * 1000) {
                long remainingTime = GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].cancel_finish_time * 1000 - currentTime;
                _sendButtonInactiveProgressFiller.GetComponent<Image>().fillAmount = (float)remainingTime / (GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].cancel_finish_time * 1000 - GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].cancel_start_time * 1000);
                // The seconds left are rounded up, as in the send countdown.
                _sendButtonInactiveProgressLabel.GetComponent<Text>().text = Helpers.SecondsToHHMMSS(Mathf.CeilToInt(remainingTime / 1000f));
            }
        }

        // The callback runs when cancelled orders change. Pins for vanished orders are dropped and
        // new ones drawn, and if the selected order no longer exists the first order in the list
        // that is not on the truck is selected.
        GameManager.instance.gameState.CheckCanceledOrders(() => {
            // Each call removes at most one stale pin and draws at most one new pin; see
            // RedrawUnavailablePins.
            RedrawUnavailablePins();
            // Usually false when RedrawUnavailablePins has just selected a newly drawn pin. It
            // matters when the selected order left the holder and no new pin was drawn.
            if (!GameManager.instance.gameState.ordersHolder.dict.ContainsKey(_currentlySelectedOrder)) {
                // The first order not on the truck; throws if there is none.
                SelectOrder(GameManager.instance.gameState.ordersHolder.list.First(order => order.finish != -1).id);
            }
        });
	}

    /// <summary>
    /// A non-negative int payload is the id of the order to open on; any other payload keeps the
    /// previous selection. Regions and pins are drawn before SelectOrder, so the pin carrying that
    /// id exists by then. First with finish != -1 throws InvalidOperationException when no order
    /// qualifies.
    /// </summary>
    public override void Init(object payload, Action callback) {
        base.Init(payload, callback);
        // The is int test matches only a boxed int, so a long or string payload is ignored.
        if (payload != null && payload is int && (int)payload >= 0) {
            _currentlySelectedOrder = (int)payload;
        }

        SoundPlayer.instance.PlayOrderHouse();

        RedrawMapRegions();
        RedrawPins();

        // The fallback is used when the stored id is -1 or that order has left the holder.
        SelectOrder(GameManager.instance.gameState.ordersHolder.dict.ContainsKey(_currentlySelectedOrder) ? _currentlySelectedOrder : GameManager.instance.gameState.ordersHolder.list.First(order => order.finish != -1).id);
    }

    /// <summary>
    /// The unlocked list is zero-based and is matched to MapRegion1..MapRegion7 through i + 1. The
    /// method returns early when the unlocked count equals the count from the last redraw.
    /// </summary>
    public void RedrawMapRegions() {
        List<int> unlockedRegions = OrdersGenerator.GetUnlockedRegions(true);
        // _regionsInited counts unlocked regions already redrawn, so the region animators are
        // reset only when the unlocked count changes. The count starts again at each redraw.
        if (_regionsInited == unlockedRegions.Count) {
            return;
        }
        _regionsInited = 0;
        // The seven regions are fixed in the prefab; this loop does not read regions.Count.
        for (int i = 0; i < 7; i++) {
            Button mapRegion = transform.Find("Map/MapMask/MapRegion" + (i + 1)).GetComponent<Button>();
            // Clearing all four triggers drops any queued trigger, so the SetTrigger below alone
            // decides the state.
            mapRegion.animator.ResetTrigger("Normal");
            mapRegion.animator.ResetTrigger("Highlighted");
            mapRegion.animator.ResetTrigger("Pressed");
            mapRegion.animator.ResetTrigger("Disabled");

            // All four transition triggers get the same name, so hover, press and disable leave
            // the region looking either unlocked or locked. CrossFade with 0.01 s moves to that
            // state almost at once.
            if (unlockedRegions.Contains(i)) {
                mapRegion.animationTriggers.normalTrigger = "Normal";
                mapRegion.animationTriggers.highlightedTrigger = "Normal";
                mapRegion.animationTriggers.pressedTrigger = "Normal";
                mapRegion.animationTriggers.disabledTrigger = "Normal";

                mapRegion.animator.SetTrigger("Normal");
                mapRegion.animator.CrossFade("Normal", 0.01f);
                // This ends equal to unlockedRegions.Count only when all unlocked ids fall in
                // 0..6.
                _regionsInited++;
            } else {
                mapRegion.animationTriggers.normalTrigger = "Disabled";
                mapRegion.animationTriggers.highlightedTrigger = "Disabled";
                mapRegion.animationTriggers.pressedTrigger = "Disabled";
                mapRegion.animationTriggers.disabledTrigger = "Disabled";

                mapRegion.animator.SetTrigger("Disabled");
                mapRegion.animator.CrossFade("Disabled", 0.01f);
            }
        }
    }

    /// <summary>
    /// Brings _pins in line with the holder one change at a time. It removes at most one pin whose
    /// order is gone and draws at most one pin for an order that has none.
    /// </summary>
    public void RedrawUnavailablePins() {
        foreach (int orderId in _pins.Keys) {
            if (!GameManager.instance.gameState.ordersHolder.dict.ContainsKey(orderId)) {
                Destroy(_pins[orderId]);
                _pins.Remove(orderId);
                // The break is required: removing from _pins inside a foreach over its keys would
                // make the next step of the enumeration throw InvalidOperationException.
                break;
            }
        }

        // Checked after the removal, so this is true when the selected order's pin was just
        // removed or was never drawn.
        bool needToSelectOrder = !_pins.ContainsKey(_currentlySelectedOrder);
        int newSelectedOrderId = -1;
        // Orders with finish -1 get no pin. The break limits each call to one new pin, and that
        // order becomes the selection candidate.
        foreach (int orderId in GameManager.instance.gameState.ordersHolder.dict.Keys) {
            if (!_pins.ContainsKey(orderId) && GameManager.instance.gameState.ordersHolder.dict[orderId].finish != -1) {
                DrawPin(orderId, GameManager.instance.gameState.ordersHolder.dict[orderId]);
                newSelectedOrderId = orderId;
                break;
            }
        }

        if (needToSelectOrder && newSelectedOrderId != -1) {
            // If no new pin was drawn, nothing is selected here; the caller selects the first
            // order not on the truck when the selected one is gone.
            SelectOrder(newSelectedOrderId);
        }
    }

    /// <summary>
    /// Full rebuild: the map is cleared, then one pin is drawn for each order whose finish is not
    /// -1, in dictionary order.
    /// </summary>
    public void RedrawPins() {
        // Must come first, because it empties _pins so that DrawPin's Add does not throw for ids
        // already drawn.
        ClearPinPositions();
        foreach (int orderId in GameManager.instance.gameState.ordersHolder.dict.Keys) {
            if (GameManager.instance.gameState.ordersHolder.dict[orderId].finish != -1) {
                DrawPin(orderId, GameManager.instance.gameState.ordersHolder.dict[orderId]);
            }
        }
    }

    /// <summary>
    /// The pin template is chosen by state, in this priority: cancelled first, then super order
    /// (pattern 2), then any other order by whether its cost is affordable. The clone is parented
    /// under the order's pin slot and registered in _pins.
    /// </summary>
    public void DrawPin(int orderId, UserOrder order) {
        GameObject newPin;
        // Any positive cancel_finish_time marks a cancelled order, even after that time has
        // passed; SpeedUpCurrentCanceledOrder leaves it positive too.
        if (order.cancel_finish_time > 0) {
            newPin = Instantiate(_exampleCanceledPin);
        } else if (order.pattern == 2) {
            SpecialOrderConfiguration specialOrder = GameConfiguration.specialOrderConfiguration.dict[order.start_order_id];
            int heroRep = GameManager.instance.gameState.getItemCount(HeroConfiguration.HeroIdToHeroReputation(specialOrder.restriction_hero_id));
            // Reputation counts in hundreds per level, plus one. Example: 250 reputation gives
            // floor(2.5) + 1 = 3, so a restriction_hero_level of 3 is met. RedrawOrderInfo repeats
            // this formula, and the two must agree for the ready pin to match the send button.
            int heroRepLevel = Mathf.FloorToInt((float)heroRep / 100) + 1;
            if (GameManager.instance.gameState.HasItems(order.cost) && heroRepLevel >= specialOrder.restriction_hero_level) {
                newPin = Instantiate(_exampleSuperReadyPin);
            } else {
                newPin = Instantiate(_exampleSuperNormalPin);
            }
        }  else if (GameManager.instance.gameState.HasItems(order.cost)) {
            newPin = Instantiate(_exampleReadyPin);
        } else {
            newPin = Instantiate(_exampleNormalPin);
        }
        // The pin's tab id is the order id, the same value SelectOrder hands to SelectTab.
        newPin.GetComponent<TabSwitcher>().customTabId = orderId;
        newPin.SetActive(true);
        // The false argument keeps the clone's local position and scale relative to the slot
        // instead of preserving its world placement.
        newPin.transform.SetParent(regions[order.region].pins[order.pin].pinObject.transform, false);
        // Only a cancel_finish_time of exactly 0 gets the hero icon. That icon uses the hero id
        // found in the order's result.
        if (order.cancel_finish_time == 0) {
            newPin.transform.Find("Hero").GetComponent<Image>().sprite = GameManager.instance.GetImage("tab_her_" + Helpers.GetHeroId(order.result) + "_i");
            // The Super marker stays visible only for special (1) and super (2) orders.
            if (order.pattern != 1 && order.pattern != 2) {
                newPin.transform.Find("Super").gameObject.SetActive(false);
            }
        }

        
        // The lambda captures orderId, so each pin selects its own order. Clicking the pin that is
        // already selected does nothing.
        newPin.GetComponent<Button>().onClick.AddListener(() => {
            if (_currentlySelectedOrder != orderId) {
                SelectOrder(orderId);
            }
        });
        _pins.Add(orderId, newPin);
    }
    
    /// <summary>
    /// This is the single path for changing the selection: highlight the pin tab, redraw the info
    /// panel, then move the region highlight. The fields are written last, so during
    /// RedrawOrderInfo _currentlySelectedOrder still holds the previous id. Throws
    /// KeyNotFoundException if orderId is not in the holder.
    /// </summary>
    public void SelectOrder(int orderId) {
        _tabSwitcher.SelectTab(orderId);
        RedrawOrderInfo(orderId);
        UserOrder newOrder = GameManager.instance.gameState.ordersHolder.dict[orderId];

        // Region buttons are touched only when the region changes. The old button returns to
        // Normal. The new one is held in Pressed by pointing all four transition triggers at it,
        // so hovering cannot undo the highlight.
        if (_currentlySelectedRegion != newOrder.region) {
            if (_currentlySelectedRegion != -1) {
                Button oldRegionButton = regions[_currentlySelectedRegion].regionObject.GetComponent<Button>();
                oldRegionButton.animator.ResetTrigger("Normal");
                oldRegionButton.animator.ResetTrigger("Highlighted");
                oldRegionButton.animator.ResetTrigger("Pressed");
                oldRegionButton.animator.ResetTrigger("Disabled");
                oldRegionButton.animationTriggers.normalTrigger = "Normal";
                oldRegionButton.animationTriggers.highlightedTrigger = "Normal";
                oldRegionButton.animationTriggers.pressedTrigger = "Normal";
                oldRegionButton.animationTriggers.disabledTrigger = "Normal";
                
                oldRegionButton.animator.SetTrigger("Normal");
                oldRegionButton.animator.CrossFade("Normal", 0.1f);
            }

            Button regionButton = regions[newOrder.region].regionObject.GetComponent<Button>();
            regionButton.animator.ResetTrigger("Normal");
            regionButton.animator.ResetTrigger("Highlighted");
            regionButton.animator.ResetTrigger("Pressed");
            regionButton.animator.ResetTrigger("Disabled");
            regionButton.animationTriggers.normalTrigger = "Pressed";
            regionButton.animationTriggers.highlightedTrigger = "Pressed";
            regionButton.animationTriggers.pressedTrigger = "Pressed";
            regionButton.animationTriggers.disabledTrigger = "Pressed";
            regionButton.animator.SetTrigger("Pressed");
            regionButton.animator.CrossFade("Pressed", 0.1f);
        }
        _currentlySelectedOrder = orderId;
        _currentlySelectedRegion = newOrder.region;

        // Runs last, after both selection fields hold the new order.
        GameManager.instance.TutorialEngine.Process();
    }

    /// <summary>
    /// regionId counts from 1: orders are matched on region regionId - 1, while the hint lookup and
    /// the MapRegion object use regionId as given. With several orders, an affordable order other
    /// than the current one is preferred. With one order, that order is selected. With none, a hint
    /// appears if the region is not in the unlocked list.
    /// </summary>
    public void SelectRegion(int regionId) {
        List<UserOrder> regionOrders = GameManager.instance.gameState.ordersHolder.list.Where(userOrder => userOrder.region == regionId - 1 && userOrder.finish != -1).ToList();
        if (regionOrders.Count > 1) {
            List<UserOrder> readyOrders = regionOrders.Where(userOrder => {return GameManager.instance.gameState.HasItems(userOrder.cost);}).ToList();
            int randomOrderId = -1;
            // With two or more affordable orders, ids are drawn until one differs from the current
            // selection.
            if (readyOrders.Count > 1) {
                while (randomOrderId == -1 || randomOrderId == _currentlySelectedOrder) {
                    randomOrderId = readyOrders[UnityEngine.Random.Range(0, readyOrders.Count)].id;
                }
            } else if (readyOrders.Count > 0 && _currentlySelectedOrder != readyOrders[0].id) {
                randomOrderId = readyOrders[0].id;
            }
            // Fallback when no affordable choice was made. Example: three orders in the region,
            // one of them affordable and already selected, leaves randomOrderId at -1, and then a
            // random one of the other two is drawn.
            if (randomOrderId == -1) { 
                randomOrderId = regionOrders[UnityEngine.Random.Range(0, regionOrders.Count)].id;
                while (randomOrderId == _currentlySelectedOrder) {
                    randomOrderId = regionOrders[UnityEngine.Random.Range(0, regionOrders.Count)].id;
                }
            }
            if (_currentlySelectedOrder != randomOrderId) {
                SelectOrder(randomOrderId);
            }
        } else if (regionOrders.Count > 0) {
            // A lone order in the region is selected unless it already is.
            if (_currentlySelectedOrder != regionOrders[0].id) {
                SelectOrder(regionOrders[0].id);
            }
        } else {
            List<int> unlockedRegions = OrdersGenerator.GetUnlockedRegions(false);
            if (!unlockedRegions.Contains (regionId)) {
            	GameManager.instance.GUI.ShowAnimTextMessage(transform.Find("Map/MapMask/MapRegion" + (regionId)) .position, GameConfiguration.GetTranslation(GameConfiguration.regionsConfiguration.dict[regionId].hint));
            }
        }
    }

    /// <summary>
    /// Rebuilds the panel for one order in one of three layouts: cancelled, ordinary or special
    /// (pattern 0 or 1), or super (pattern 2). Each branch toggles the shared objects itself,
    /// because the previous order's layout is still showing.
    /// </summary>
    public void RedrawOrderInfo(int orderId) {
        // Helpers.GetCurrentTime is in seconds, matching cancel_finish_time.
        // _nextOrderAvailabilityTime is in milliseconds, as in the Update loop.
        int currentTimestamp = Helpers.GetCurrentTime();
        Helpers.RemoveAllInactiveChildren(_orderItemsContainer);
        Helpers.RemoveAllInactiveChildren(_orderSuperItemsContainer);
        UserOrder order = GameManager.instance.gameState.ordersHolder.dict[orderId];
        
        // Cancelled layout: the reward and hero are hidden, and the cancel panel and the inactive
        // send button with its countdown bar are shown. Update then keeps that countdown running.
        if (order.cancel_finish_time > 0) {
            _regionName.SetActive(false);
            _cityName.SetActive(false);
            _orderExp.SetActive(false);
            _orderMoney.SetActive(false);
            _orderSuperItem.SetActive(false);
            _heroProgress.SetActive(false);
            _orderItemsContainer.SetActive(false);
            _orderSuperItemsContainer.SetActive(false);
            _orderCancelContainer.SetActive(true);
            _costCaption.SetActive(false);
            _rewardCaption.SetActive(false);
            _sendButtonInactive.SetActive(true);
            _sendButtonInactiveProgress.SetActive(true);
            _sendButtonActive.SetActive(false);
            _textBubble.SetActive(true);
			_specialTextBubble.SetActive(false); 
			_superTextBubble.SetActive(false);
            _heroAvatar.SetActive(false);
			_specialHeroAvatar.SetActive(false);
			_superHeroAvatar.SetActive(false);
            _messageCircles.SetActive(false);
			_specialMessageCircles.SetActive(false);
			_superMessageCircles.SetActive(false);
            _heroText.SetActive(false);
			_specialHeroText.SetActive(false);
			_superHeroText.SetActive(false);
            _messageCaption.SetActive(false);
			_specialMessageCaption.SetActive(false);
			_superMessageCaption.SetActive(false);
			_cancelOrderText.SetActive(true);
			_specialCancelOrderText.SetActive(true);
			_superCancelOrderText.SetActive(true);
            _orderCancelButton.SetActive(true);
            _orderCancelButton.GetComponent<Button>().interactable = false;
			// The speed-up price comes from the seconds left. The layout rebuilds make the button
			// fit the new digit count in this same frame.
			_cancelSpeedUpButton.transform.Find("Count").GetComponent<Text>().text =  Helpers.GetSpeedUpCost(order.cancel_finish_time - currentTimestamp).ToString();
			LayoutRebuilder.ForceRebuildLayoutImmediate(_cancelSpeedUpButton.transform.Find("Count").transform as RectTransform);
			LayoutRebuilder.ForceRebuildLayoutImmediate(_cancelSpeedUpButton.transform as RectTransform);

			// The ad button appears only when a video is ready for Placement.
			if (AdsHelpers.HasVideoToPlay(this.Placement)) {
				_cancelSpeedUpAdButton.SetActive(true);
				// time_ad_reward is read as seconds and floored to minutes. Example: 900 shows
				// "-15m".
				int minutes = Mathf.FloorToInt(Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward")) / 60f);
				_cancelSpeedUpAdButton.transform.Find("Timer/Text").GetComponent<Text>().text = "-" + minutes + "m";
				
				// Listeners are cleared first because this branch runs on every redraw of a
				// cancelled order. Without it each redraw would add another handler, and one click
				// would subtract the reward several times.
				_cancelSpeedUpAdButton.GetComponent<Button>().onClick.RemoveAllListeners();
				_cancelSpeedUpAdButton.GetComponent<Button>().onClick.AddListener(() => {
					AdsHelpers.PlayVideo(this.Placement, () => {
						// The closure holds this UserOrder object, so the reward goes to the order
						// that was shown when the button was set up, whichever order is selected
						// later. Subtracting seconds from cancel_finish_time shortens the wait.
						order.cancel_finish_time = order.cancel_finish_time - Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward"));
						AdsHelpers.AfterReward();

						// Calling Update directly recomputes the bar and label now instead of on
						// the next frame.
						Update();
					});
				});
			} else {
				_cancelSpeedUpAdButton.SetActive(false);
			}

			// Sets the label and bar in seconds for the first frame; Update then recomputes them
			// in milliseconds.
			_sendButtonInactive.transform.Find("ExpProgress/Label").GetComponent<Text>().text = Helpers.SecondsToHHMMSS(order.cancel_finish_time - currentTimestamp);
            // Example: 300 s left of a 600 s wait fills half the bar.
            _sendButtonInactive.transform.Find("ExpProgress/Filler").GetComponent<Image>().fillAmount =  ((float)(order.cancel_finish_time - currentTimestamp) / (order.cancel_finish_time - order.cancel_start_time));
        } else {
            // Ordinary and special orders: the pattern picks one of three bubble sets, and only
            // the matching region name, city name, avatar, circles and caption are shown.
            _textBubble.SetActive(order.pattern == 0);
			_specialTextBubble.SetActive(order.pattern == 1); 
			_superTextBubble.SetActive(order.pattern == 2);
			_regionName.SetActive(order.pattern == 0);
			_specialRegionName.SetActive(order.pattern == 1);
			_superRegionName.SetActive(order.pattern == 2); 
			_cityName.SetActive(order.pattern == 0);
			_specialCityName.SetActive(order.pattern == 1);
			_superCityName.SetActive(order.pattern == 2);
			// All three copies get the text, so whichever is visible is filled. The names are
			// localization keys from RegionInfo and PinInfo.
			_regionName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(regions[order.region].regionName);
			_specialRegionName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(regions[order.region].regionName);
			_superRegionName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(regions[order.region].regionName);
			_cityName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(regions[order.region].pins[order.pin].cityName);
			_specialCityName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(regions[order.region].pins[order.pin].cityName);
			_superCityName.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(regions[order.region].pins[order.pin].cityName);
			_heroAvatar.SetActive(order.pattern == 0);
			_specialHeroAvatar.SetActive(order.pattern == 1);
			_superHeroAvatar.SetActive(order.pattern == 2);
			_messageCircles.SetActive(order.pattern == 0);
			_specialMessageCircles.SetActive(order.pattern == 1); 
			_superMessageCircles.SetActive(order.pattern == 2);
			_messageCaption.SetActive(order.pattern == 0);
			_specialMessageCaption.SetActive(order.pattern == 1);
			_superMessageCaption.SetActive(order.pattern == 2);
			_cancelOrderText.SetActive(false);
			_specialCancelOrderText.SetActive(false);
			_superCancelOrderText.SetActive(false);
            _orderExp.SetActive(true);
            _orderMoney.SetActive(true);
            _orderSuperItem.SetActive(order.pattern == 1);
            // Only exp and money entries are shown; other entries in ResultWithBonuses are ignored
            // here.
            foreach (UserOrderResult item in order.ResultWithBonuses) {
                if (item.item_id == ItemConfiguration.ITEM_EXP) {
                    _orderExp.transform.Find("Text").GetComponent<Text>().text = item.item_count.ToString();
                } else if (item.item_id == ItemConfiguration.ITEM_MONEY) {
                    _orderMoney.transform.Find("Text").GetComponent<Text>().text = item.item_count.ToString();
                }
            }
            if (order.pattern == 0 || order.pattern == 1) {
                // Throws when the order's result has no hero-reputation entry, because ToList()[0]
                // is taken without a check.
                UserOrderResult heroReputation = order.result.Where(item => ItemConfiguration.IsHeroReputation(item.item_id)).ToList()[0];
                int heroId = HeroConfiguration.HeroReputationToHeroId(heroReputation.item_id);
                int heroRep = GameManager.instance.gameState.getItemCount(heroReputation.item_id);
                // Example: 250 reputation gives level 2, bar progress 50 and a shown level of 3,
                // matching the +1 used for super orders.
                int heroLevel = Mathf.FloorToInt((float)heroRep / 100);
                int heroProgress = heroRep - heroLevel * 100;
                _heroProgress.SetActive(true);
                _heroProgress.GetComponent<ProgressBar.ProgressBarBehaviour>().SetCurrentValue(heroProgress);
                _heroProgress.transform.Find("Image/Text").GetComponent<Text>().text = (heroLevel + 1).ToString();
                _rewardCaption.SetActive(true);
                _orderItemsContainer.SetActive(true);
                _orderSuperItemsContainer.SetActive(false);
                _orderCancelContainer.SetActive(false);
                _costCaption.SetActive(true);
                _sendButtonInactive.SetActive(false);
                _sendButtonActive.SetActive(true);
                _orderCancelButton.SetActive(true);
                // Only ordinary orders with start_order_id 0 can be cancelled; special orders show
                // the button disabled.
                if (order.pattern == 0 && order.start_order_id == 0) {
                    _orderCancelButton.GetComponent<Button>().interactable = true;
                } else {
                    _orderCancelButton.GetComponent<Button>().interactable = false;
                }
                // One clone is made per cost entry. The Yes template is used when the player's
                // count reaches the needed count: 5 held of 5 needed is Yes, 4 of 5 is No.
                for (int i = 0; i < order.cost.Count; i++) {
                    GameObject newItem;
                    if (GameManager.instance.gameState.getItemCount(order.cost[i].item_id) >= order.cost[i].item_count) {
                        newItem = Instantiate(_exampleOrderItemYes, _orderItemsContainer.transform);
                    } else {
                        newItem = Instantiate(_exampleOrderItemNo, _orderItemsContainer.transform);
                    }

                    newItem.SetActive(true);
                    newItem.GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(order.cost[i].item_id).IconName);
                    newItem.transform.Find("ItemCounter/Need").GetComponent<Text>().text = order.cost[i].item_count.ToString();
					newItem.transform.Find("ItemCounter/Have").GetComponent<Text>().text = GameManager.instance.gameState.getItemCount(order.cost[i].item_id).ToString();
                    newItem.GetComponent<ItemWithHint>().Init(GameConfiguration.GetItem(order.cost[i].item_id), newItem.GetComponent<RectTransform>());
                    LayoutRebuilder.ForceRebuildLayoutImmediate(newItem.transform.Find("ItemCounter/Need").transform as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(newItem.transform.Find("ItemCounter/Have").transform as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(newItem.transform.Find("ItemCounter").transform as RectTransform);
                }
				_lockedHero.SetActive(false);
				_specialLockedHero.SetActive(false);
				_superLockedHero.SetActive(false);
				_heroPlace.SetActive(order.pattern == 0);
				_specialHeroPlace.SetActive(order.pattern == 1);
				_superHeroPlace.SetActive(false);
                Helpers.RemoveAllInactiveChildren(_heroPlace);
				Helpers.RemoveAllInactiveChildren(_specialHeroPlace);
				Helpers.RemoveAllInactiveChildren(_superHeroPlace);
				// The hero prefab is loaded by id from Resources. For pattern 1 it goes into the
				// special slot, otherwise into the normal one.
				GameObject newHero = Instantiate(Resources.Load("Heroes/Hero" + heroId) as GameObject);
				newHero.transform.SetParent(order.pattern != 0 ? _specialHeroPlace.transform : _heroPlace.transform, false);
                newHero.SetActive(true);
				string text = null;
				// Where the text comes from: pattern 1 uses its special order text. Otherwise,
				// before quest Tutorial_08 the text is a fixed tutorial hint, and after it a
				// random text for this hero or for hero_id 0.
				if (order.pattern == 1) {
					text = GameConfiguration.GetTranslation(GameConfiguration.specialOrderConfiguration.dict[order.start_order_id].text);
				} else if (!GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_08")) {
					 text = LanguageManager.Instance.GetTextValue("tutorial9_hint2");
				} else {
					// Random.Range with ints excludes the upper bound, so every index can be
					// picked. An empty list would make the [0] access throw.
					List<HeroOrderTextConfiguration> heroOrderTexts = GameConfiguration.heroOrderTextConfiguration.list.Where (orderText => orderText.hero_id == heroId || orderText.hero_id == 0).ToList ();
					text = GameConfiguration.GetTranslation (heroOrderTexts[UnityEngine.Random.Range(0, heroOrderTexts.Count)].text);
				}
				if (text != null) {
					_heroText.SetActive(order.pattern == 0);
					_specialHeroText.SetActive(order.pattern == 1);
					_superHeroText.SetActive(false);
					// Both the normal and the special text are written, and the visibility set
					// above decides which one shows. The text reads as the hero's name, a colon,
					// then the message.
					_heroText.GetComponent<Text>().text = GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[heroId].name) + ": " + text;
					_specialHeroText.GetComponent<Text>().text = GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[heroId].name) + ": " + text;
					LayoutRebuilder.ForceRebuildLayoutImmediate(_heroText.transform as RectTransform);
					LayoutRebuilder.ForceRebuildLayoutImmediate(_specialHeroText.transform as RectTransform);
				} else {
					_heroText.SetActive(false);
					_specialHeroText.SetActive(false);
					_superHeroText.SetActive(false);
				}
                // The active send button always shows here. Its countdown overlay appears while
                // the trip time from the last send has not yet passed.
                if (Helpers.GetCurrentTimeInMilliseconds() >= _nextOrderAvailabilityTime) {
                    _sendButtonInactive.SetActive(false);
                    _sendButtonActive.SetActive(true);
                    _sendButtonActiveProgress.SetActive(false);
                } else {
                    _sendButtonInactive.SetActive(false);
                    _sendButtonActive.SetActive(true);
                    _sendButtonActiveProgress.SetActive(true);
                }
            } else { // Super Order
                // Super order: the cost goes into the super container. The order can be sent only
                // if the cost is held and the required hero level is reached. Otherwise the
                // inactive button shows without its countdown, so the cancel countdown in Update
                // skips it.
                _heroProgress.SetActive(false);
                _orderItemsContainer.SetActive(false);
                _orderSuperItemsContainer.SetActive(true);
                _orderCancelContainer.SetActive(false);
                _costCaption.SetActive(true);
                _rewardCaption.SetActive(true);

                SpecialOrderConfiguration specialOrder = GameConfiguration.specialOrderConfiguration.dict[order.start_order_id];
                int heroRep = GameManager.instance.gameState.getItemCount(HeroConfiguration.HeroIdToHeroReputation(specialOrder.restriction_hero_id));
                int heroRepLevel = Mathf.FloorToInt((float)heroRep / 100) + 1;
                // Same test that DrawPin uses to pick the ready super pin.
                if (GameManager.instance.gameState.HasItems(order.cost) && heroRepLevel >= specialOrder.restriction_hero_level) {
                    if (Helpers.GetCurrentTimeInMilliseconds() >= _nextOrderAvailabilityTime) {
                        _sendButtonInactive.SetActive(false);
                        _sendButtonActive.SetActive(true);
                        _sendButtonActiveProgress.SetActive(false);
                    } else {
                        _sendButtonInactive.SetActive(false);
                        _sendButtonActive.SetActive(true);
                        _sendButtonActiveProgress.SetActive(true);
                    }
                } else {
                    _sendButtonActive.SetActive(false);
                    _sendButtonInactive.SetActive(true);
                    _sendButtonInactiveProgress.SetActive(false);
                }

                // Super orders cannot be cancelled, so the button is hidden.
                _orderCancelButton.SetActive(false);
                _orderCancelButton.GetComponent<Button>().interactable = false;
                _heroPlace.SetActive(false);
				_specialHeroPlace.SetActive(false);
                _superHeroPlace.SetActive(false);
                _heroText.SetActive(false);
				_specialHeroText.SetActive(false);
                _superHeroText.SetActive(true);
                _superHeroText.GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("orders_center_super");
                LayoutRebuilder.ForceRebuildLayoutImmediate(_superHeroText.transform as RectTransform);

                // The locked hero image uses the hero from the result, while the requirement tile
                // below uses restriction_hero_id.
                UserOrderResult heroReputation = order.result.Where(item => ItemConfiguration.IsHeroReputation(item.item_id)).ToList()[0];
                int heroId = HeroConfiguration.HeroReputationToHeroId(heroReputation.item_id);

                _lockedHero.SetActive(false);
				_specialLockedHero.SetActive(false);
				_superLockedHero.SetActive(true);
                _superLockedHero.GetComponent<Image>().sprite = GameManager.instance.GetImage("hero" + heroId + "_new");

                GameObject newItem;
                // The first tile is the hero-level requirement. One tile per cost item follows,
                // chosen as in the ordinary branch.
                if (heroRepLevel >= specialOrder.restriction_hero_level) {
                    newItem = Instantiate(_exampleSuperOrderHeroYes, _orderSuperItemsContainer.transform);
                } else {
                    newItem = Instantiate(_exampleSuperOrderHeroNo, _orderSuperItemsContainer.transform);
                }
                newItem.SetActive(true);
                // The player's current level is passed as the first format argument of the hint.
                newItem.GetComponent<ItemWithHint>().Init(null, string.Format(GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[specialOrder.restriction_hero_id].hint), heroRepLevel), newItem.GetComponent<RectTransform>());
                newItem.transform.Find("Level/Text").GetComponent<Text>().text = specialOrder.restriction_hero_level.ToString();
                newItem.transform.Find("GameObject/Image").GetComponent<Image>().sprite = GameManager.instance.GetImage("tab_her_" + specialOrder.restriction_hero_id + "_i");

                for (int i = 0; i < order.cost.Count; i++) {
                    GameObject newSuperItem;
                    if (GameManager.instance.gameState.getItemCount(order.cost[i].item_id) >= order.cost[i].item_count) {
                        newSuperItem = Instantiate(_exampleSuperOrderItemYes, _orderSuperItemsContainer.transform);
                    } else {
                        newSuperItem = Instantiate(_exampleSuperOrderItemNo, _orderSuperItemsContainer.transform);
                    }

                    newSuperItem.SetActive(true);
                    newSuperItem.GetComponent<ItemWithHint>().Init(GameConfiguration.GetItem(order.cost[i].item_id), newSuperItem.GetComponent<RectTransform>());
                    newSuperItem.transform.Find("Image").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(order.cost[i].item_id).IconName);
                }
            }
        }
    }

    /// <summary>
    /// Blocked while the send countdown is showing. If the truck is waiting to be unloaded, the
    /// cost is bought first and the order is sent after unloading. Otherwise the order is sent at
    /// once.
    /// </summary>
    public void SendCurrentOrder() {
        if (_sendButtonActiveProgress.activeSelf) {
            return;
        }
        // When the truck is waiting to be unloaded, the cost is checked first. The order is then sent
        // only after the unload, using orderId captured now because the selection may change
        // meanwhile.
        if (GameManager.instance.Truck.IsWaitingForUnLoading()) {
            int orderId = _currentlySelectedOrder;
            GameManager.instance.gameState.TryToBuy(GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].cost, "Order", GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].pattern.ToString(), new Action(() => {
                GameManager.instance.Truck.SetOnTruckUnload(() => {
                    sendJob(orderId);
                });
                // The truck is triggered and the window closes before the send itself happens.
                GameManager.instance.Truck.OnClick(true);
                closeWindow(true);
            }), false);
        } else {
            sendJob(_currentlySelectedOrder);
        }
    }

    /// <summary>
    /// SendOrder gets the order and a completion callback. On completion it starts the send
    /// countdown, sends the truck away, plays a dialog for special and super orders, moves the
    /// selection to another order, counts the achievement and closes the window.
    /// </summary>
    private void sendJob(int orderId) {
        GameManager.instance.gameState.SendOrder(GameManager.instance.gameState.ordersHolder.dict[orderId],  new Action(() => {
            // Example: an order sent at 1,000,000 ms keeps the button counting down until
            // 1,013,000 ms.
            _nextOrderAvailabilityTime = Helpers.GetCurrentTimeInMilliseconds() + ORDER_TRIP_TIME;
            GameManager.instance.Truck.SendAway(GameManager.instance.gameState.ordersHolder.dict[orderId]);
            
            // The dialog is a JSON object stored in the translated special order text.
            if (GameManager.instance.gameState.ordersHolder.dict[orderId].pattern == 1 || GameManager.instance.gameState.ordersHolder.dict[orderId].pattern == 2) {
                JSONObject json = new JSONObject(GameConfiguration.GetTranslation(GameConfiguration.specialOrderConfiguration.dict[GameManager.instance.gameState.ordersHolder.dict[orderId].start_order_id].dialog));
                List<KeyValuePair<int, string>> dialogs = new List<KeyValuePair<int, string>>();
                // Dialog lines sit under keys "0", "1", and so on, read until the first missing
                // key. Example: keys "0" and "1" present and "2" missing gives two lines.
                for (int i = 0; ; i++) {
                    if (json[i.ToString()] == null) {
                        break;
                    }
                    // A side value of 0 becomes -1, and the same mapping is applied to the left
                    // and right portraits below.
                    dialogs.Add(new KeyValuePair<int, string>((int)json[i]["side"].n != 0 ? (int)json[i]["side"].n : -1, json[i]["message"].str));
                }
                int heroId = GameConfiguration.specialOrderConfiguration.dict[GameManager.instance.gameState.ordersHolder.dict[orderId].start_order_id].hero_id;
                
                // Super orders also open the HeroShare window for the configured hero once the
                // dialog ends.
                if (GameManager.instance.gameState.ordersHolder.dict[orderId].pattern == 2) {
                    GameManager.instance.GUI.ShowDialogPanel((int)json["left"].n != 0 ? (int)json["left"].n : -1, (int)json["right"].n != 0 ? (int)json["right"].n : -1, dialogs, () => {
                        GameManager.instance.GUI.showWindow("HeroShare", heroId, () => {
                        });
                    });
                } else {
                    GameManager.instance.GUI.ShowDialogPanel((int)json["left"].n != 0 ? (int)json["left"].n : -1, (int)json["right"].n != 0 ? (int)json["right"].n : -1, dialogs, () => {});   
                }
            }
            
            // The candidates are affordable orders that have a pin. If there are none, or only the
            // order just sent, the whole order list is used instead.
            List<UserOrder> readyOrders = GameManager.instance.gameState.ordersHolder.list.Where(userOrder => {return GameManager.instance.gameState.HasItems(userOrder.cost) && userOrder.finish != -1;}).ToList();
            if (readyOrders.Count == 0 || (readyOrders.Count == 1 && readyOrders[0] == GameManager.instance.gameState.ordersHolder.dict[orderId])) {
                readyOrders = GameManager.instance.gameState.ordersHolder.list;
            }
            // The foreach calls SelectOrder for each other order whose finish is not -1, so the
            // last such order in the list ends up selected.
            if (readyOrders.Count > 1 || (readyOrders.Count == 1 && readyOrders[0] != GameManager.instance.gameState.ordersHolder.dict[orderId])) {
                foreach (UserOrder order in readyOrders) {
                    if (order.id != orderId && order.finish != -1) {
                        SelectOrder(order.id);
                    }
                }
            }

            // Increments the achievement by one for each completed send.
            GameManager.instance.gameState.achievementCounter.IncrementAchievement(1);
            closeWindow(true);
        }), "orderCenter");
    }

    /// <summary>
    /// The cancel is applied in game state first. The pin is then destroyed and removed before
    /// DrawPin, so Add does not hit the old key, and it is redrawn from the order's new state.
    /// SelectOrder then redraws the panel.
    /// </summary>
    public void CancelCurrentOrder() {
        GameManager.instance.gameState.CancelOrder(GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder]);
        Destroy(_pins[_currentlySelectedOrder]);
        _pins.Remove(_currentlySelectedOrder);
        DrawPin(_currentlySelectedOrder, GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder]);
        SelectOrder(_currentlySelectedOrder);
    }

    /// <summary>
    /// The price comes from the seconds left on the cancel wait. The time is captured once, so the
    /// price and the new finish time use the same moment. On a successful buy, cancel_finish_time
    /// is set to that moment, which stops Update's countdown at once. The callback reads
    /// _currentlySelectedOrder when it runs, not when the buy began.
    /// </summary>
    public void SpeedUpCurrentCanceledOrder() {
        int currentTime = Helpers.GetCurrentTime();
        UserOrder currOrder = GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder];
        GameManager.instance.gameState.TryToBuy(new List<ItemWithCount>(){new ItemWithCount{item_id = 3, item_count = Helpers.GetSpeedUpCost(currOrder.cancel_finish_time - currentTime)}}, "SpeedUp", "Order", () => {
            GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder].cancel_finish_time = currentTime;
        }, true);
    }

    /// <summary>
    /// Empties _pins, then walks each pin slot of each region in the inspector list.
    /// </summary>
    private void ClearPinPositions() {
        _pins.Clear();
        for (int i = 0; i < regions.Count; i++) {
            for (int j = 0; j < regions[i].pins.Count; j++) {
                Helpers.RemoveAllInactiveChildren(regions[i].pins[j].pinObject);
            }
        }
    }

    // receiving next free order's time start
    public void SetNextOrderAvailabilityTime(long time) {
        // The value must be in milliseconds, because Update and RedrawOrderInfo compare it with
        // GetCurrentTimeInMilliseconds.
        _nextOrderAvailabilityTime = time;
    }

    /// <summary>
    /// Returns null when nothing is selected (-1) or when the selected order has left the holder.
    /// </summary>
    public UserOrder GetCurrentlySelectedOrder() {
        if (!GameManager.instance.gameState.ordersHolder.dict.ContainsKey(_currentlySelectedOrder)) {
            return null;
        }
        return GameManager.instance.gameState.ordersHolder.dict[_currentlySelectedOrder];
    }

    // structures
    [System.Serializable]
    public class PinInfo {
        /// <summary>
        /// A localization key passed to LanguageManager, not display text.
        /// </summary>
        public string cityName;
        /// <summary>
        /// Parent for the order pin clones placed at this city.
        /// </summary>
        public GameObject pinObject;
    }

    [System.Serializable]
    public class RegionInfo {
        /// <summary>
        /// A localization key passed to LanguageManager, not display text.
        /// </summary>
        public string regionName;
        public GameObject regionObject;
        /// <summary>
        /// Indexed by UserOrder.pin.
        /// </summary>
        public List<PinInfo> pins;
    }
}
