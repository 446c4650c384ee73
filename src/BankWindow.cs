/*
 * Drives the bank window's four tabs: gold, crystals, VIP and special offers, each drawn from game
 * configuration and store products. Init and SwitchTab set the current tab, RedrawSlots shows that
 * tab's container and calls its draw method, and UpdateBank redraws everything or falls back to a
 * wait message while purchasing is not initialized. Update runs every frame to refresh the
 * special-offer countdown, the 25 action bonus timer on the gold and crystals tabs, and the badges
 * on the other tabs. It calls UpdateBank when that bonus starts or stops. Every draw method
 * rebinds its buttons' click listeners, which start purchases through the store controller.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using SmartLocalization;
using UnityEngine.Purchasing;

public class BankWindow : Window
{
    /// <summary>
    /// Tab ids double as indexes into _activeTabs and _inactiveTabs, so they must match the order
    /// in which Awake adds the tab objects.
    /// </summary>
    public const int TAB_GOLD = 0;
    public const int TAB_CRYSTALS = 1;
    public const int TAB_VIP = 2;
    public const int TAB_SPECIAL = 3;

    private GameObject _tabGoldInactive;
    private GameObject _tabGoldActive;
    private GameObject _tabCrystalsInactive;
    private GameObject _tabCrystalsActive;
    private GameObject _tabVipActive;
    private GameObject _tabVipInactive;
    private GameObject _tabSpecialActive;
    private GameObject _tabSpecialInactive;

    private List<GameObject> _activeTabs;
    private List<GameObject> _inactiveTabs;

    /// <summary>
    /// Six standard slots, three per row, in the order DrawStandard fills them.
    /// </summary>
    private List<GameObject> _slots = new List<GameObject>();
    private GameObject _firstRow;
    private GameObject _secondRow;

    private GameObject _contentVIP;
    private GameObject _contentSpecial;

    private BankVipSlot _VIPSilverSlot;
    private BankVipSlot _VIPGoldSlot;

    private GameObject _slotAd;

    /// <summary>
    /// Special-offer cards in the order DrawSpecial pairs them with offers.
    /// </summary>
    private List<BankSpecialCard> _specialOffers = new List<BankSpecialCard>();

    private BankSpecialCard _special1;
    private BankSpecialCard _special2;
    private BankSpecialCard _special3;

    private GameObject _waitText;

    private GameObject _timer;
    private Text _countdownTimer;

    /// <summary>
    /// Defaults to TAB_GOLD until SwitchTab runs; Update and every redraw branch on it.
    /// </summary>
    private int _currentTab;
    private Action _callback;

    /// <summary>
    /// Last countdown value written to the timer text, so the label is rewritten only when the
    /// second changes; _previousBonusTime does the same for the bonus timer.
    /// </summary>
    private int _previousOfferTime;

    /// <summary>
    /// Set once the bank x2 end coroutine has started, so later Init calls on this window don't
    /// start another.
    /// </summary>
    private bool _actionEndCoroutineCreated;
    private int _previousBonusTime;
    private GameObject _bonusTimer;
    private Text _bonusTimerText;
    private GameObject _tabCrystals25ActionBadge;
    private GameObject _tabCoins25ActionBadge;

    public override string Placement { get { return "bankPlusOneKristal"; } }
    
    void Awake()
    {
        _activeTabs = new List<GameObject>();
        _inactiveTabs = new List<GameObject>();

        _tabGoldInactive = transform.Find("TabGoldPassive").gameObject;
        _inactiveTabs.Add(_tabGoldInactive);
        _tabGoldActive = transform.Find("TabGoldActive").gameObject;
        _activeTabs.Add(_tabGoldActive);

        _tabCrystalsInactive = transform.Find("TabCrystalsPassive").gameObject;
        _inactiveTabs.Add(_tabCrystalsInactive);
        _tabCrystalsActive = transform.Find("TabCrystalsActive").gameObject;
        _activeTabs.Add(_tabCrystalsActive);

        _tabVipInactive = transform.Find("TabVipPassive").gameObject;
        _inactiveTabs.Add(_tabVipInactive);
        _tabVipActive = transform.Find("TabVipActive").gameObject;
        _activeTabs.Add(_tabVipActive);

        _tabSpecialInactive = transform.Find("TabSpecialPassive").gameObject;
        _inactiveTabs.Add(_tabSpecialInactive);
        _tabSpecialActive = transform.Find("TabSpecialActive").gameObject;
        _activeTabs.Add(_tabSpecialActive);

        _firstRow = transform.Find("Content1").gameObject;
        _secondRow = transform.Find("Content2").gameObject;

        _contentVIP = transform.Find("ContentVIP").gameObject;
        _contentSpecial = transform.Find("ContentPacks").gameObject;

        _slots.Add(transform.Find("Content1/Slot1").gameObject);
        _slots.Add(transform.Find("Content1/Slot2").gameObject);
        _slots.Add(transform.Find("Content1/Slot3").gameObject);

        _slots.Add(transform.Find("Content2/Slot4").gameObject);
        _slots.Add(transform.Find("Content2/Slot5").gameObject);
        _slots.Add(transform.Find("Content2/Slot6").gameObject);

        _slotAd = transform.Find("Content1/SlotAd").gameObject;

        _VIPSilverSlot = transform.Find("ContentVIP/Slot1").GetComponent<BankVipSlot>();
        _VIPGoldSlot = transform.Find("ContentVIP/Slot2").GetComponent<BankVipSlot>();

        _special1 = transform.Find("ContentPacks/Slot1").GetComponent<BankSpecialCard>();
        _specialOffers.Add(_special1);
        _special2 = transform.Find("ContentPacks/Slot2").GetComponent<BankSpecialCard>();
        _specialOffers.Add(_special2);
        _special3 = transform.Find("ContentPacks/Slot3").GetComponent<BankSpecialCard>();
        _specialOffers.Add(_special3);

        _timer = transform.Find("ContentPacks/Timer").gameObject;
        _countdownTimer = transform.Find("ContentPacks/Timer/TextTimer").GetComponent<Text>();

        _waitText = transform.Find("TextWait").gameObject;

        _bonusTimer = transform.Find("BonusTimer").gameObject;
        _bonusTimerText = transform.Find("BonusTimer/Time").GetComponent<Text>();
        _tabCrystals25ActionBadge = transform.Find("TabCrystalsPassive/plus25").gameObject;
        _tabCoins25ActionBadge = transform.Find("TabGoldPassive/plus25").gameObject;
    }

    void Update()
    {
        if (_currentTab == TAB_SPECIAL)
        {
            // Seconds left until GameManager's next special-offers time. Comparing against the
            // last value rebuilds the text at most once per second rather than every frame.
            int currentSeconds = GameManager.instance.NextSpecialOffersTime - Helpers.GetCurrentTime();

            if (currentSeconds != _previousOfferTime)
            {
                _previousOfferTime = currentSeconds;

                _countdownTimer.text = Helpers.SecondsToHHMMSS(GameManager.instance.NextSpecialOffersTime - Helpers.GetCurrentTime());
            }
        }

        if (_currentTab == TAB_CRYSTALS || _currentTab == TAB_GOLD)
        {
            // The crystals tab checks action type 3 and the gold tab type 2, the same pairing
            // Update25ActionBadge uses for the tab badges.
            int actionType = _currentTab == TAB_CRYSTALS ? 3 : 2;
            bool isBonusRunning = false;

            if (GameManager.instance.IsRunning25Action(actionType))
            {
                int remainTime = GameManager.instance.GetRemainTime25Action(actionType);
                isBonusRunning = true;

                if (_previousBonusTime != remainTime)
                {
                    _previousBonusTime = remainTime;
                    _bonusTimerText.text = Helpers.SecondsToHHMMSS(remainTime);
                }
            }

            // When the bonus starts or ends, the timer visibility flips and UpdateBank redraws the
            // slots for the new state. Between flips, only the timer text changes.
            if (_bonusTimer.activeSelf != isBonusRunning)
            {
                _bonusTimer.SetActive(isBonusRunning);
                UpdateBank();
            }
        }
        else if (_bonusTimer.activeSelf)
        {
            // On the VIP and special tabs the bonus timer stays hidden.
            _bonusTimer.SetActive(false);
        }

        Update25ActionBadge();
    }

    /// <summary>
    /// Shows the plus25 badge on a passive tab while its action runs and that tab is not current.
    /// For example, a crystals bonus running while gold is open shows the badge on the crystals
    /// tab. SetActive is called only when the state changes.
    /// </summary>
    private void Update25ActionBadge()
    {
        bool showCrystalsBadge = GameManager.instance.IsRunning25Action(3) && _currentTab != TAB_CRYSTALS;
        bool showCoinsBadge = GameManager.instance.IsRunning25Action(2) && _currentTab != TAB_GOLD;

        if (_tabCrystals25ActionBadge.activeSelf != showCrystalsBadge)
        {
            _tabCrystals25ActionBadge.SetActive(showCrystalsBadge);
        }

        if (_tabCoins25ActionBadge.activeSelf != showCoinsBadge)
        {
            _tabCoins25ActionBadge.SetActive(showCoinsBadge);
        }
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        _callback = callback;

        // Until purchasing is initialized, no tab or content is shown, only the wait text, and the
        // payload tab is not applied. A later UpdateBank restores the view with whatever
        // _currentTab holds.
        if (!GameManager.instance.purchaseInitialized)
        {
            DeactivateTabs();
            HideSlots();
            _waitText.SetActive(true);
            return;
        }

        _waitText.SetActive(false);

        // An int payload selects the tab; any other payload keeps the current tab and does not
        // redraw it.
        if (payload is int)
        {
            SwitchTab((int)payload);
        }

        if (GameManager.instance.HasBankX2Action() && !_actionEndCoroutineCreated)
        {
            _actionEndCoroutineCreated = true;

            // bank_x2_finish is parsed as a time on the same scale as Helpers.GetCurrentTime. A
            // finish of 1000 and a current time of 940 leave 60 seconds, after which
            // OnBankActionEnd redraws the bank; a finish already past starts nothing.
            int finishTime = Convert.ToInt32(GameConfiguration.GetCustomVariable("bank_x2_finish"));
            int currentTime = Helpers.GetCurrentTime();
            int remainSeconds = finishTime - currentTime;

            if (remainSeconds > 0)
            {
                StartCoroutine(OnBankActionEnd(remainSeconds));
            }
        }
    }

    /// <summary>
    /// Waits out the remaining action time, then redraws. As a coroutine on this component, it
    /// stops if its GameObject is deactivated or destroyed first.
    /// </summary>
    private IEnumerator OnBankActionEnd(int remainSeconds)
    {
        yield return new WaitForSeconds(remainSeconds);
        UpdateBank();
    }

    /// <summary>
    /// Records the tab, shows the active variant of the chosen tab and the passive variant of the
    /// others, then redraws the content. A tabId outside 0-3 leaves all tabs passive, and
    /// RedrawSlots then matches no case.
    /// </summary>
    public void SwitchTab(int tabId)
    {
        _currentTab = tabId;

        for (int i = 0; i < TAB_SPECIAL + 1; i++)
        {
            GameObject activeTab = _activeTabs[i];
            GameObject inactiveTab = _inactiveTabs[i];

            activeTab.SetActive(i == tabId);
            inactiveTab.SetActive(i != tabId);
        }

        RedrawSlots();
    }

    /// <summary>
    /// Hides both variants of every tab; used while purchasing is not ready.
    /// </summary>
    private void DeactivateTabs()
    {
        for (int i = 0; i < TAB_SPECIAL + 1; i++)
        {
            GameObject activeTab = _activeTabs[i];
            GameObject inactiveTab = _inactiveTabs[i];

            activeTab.SetActive(false);
            inactiveTab.SetActive(false);
        }
    }

    private void HideSlots()
    {
        _firstRow.SetActive(false);
        _secondRow.SetActive(false);
        _contentVIP.SetActive(false);
        _contentSpecial.SetActive(false);
        _timer.SetActive(false);
    }

    /// <summary>
    /// Same toggling as SwitchTab, but for the stored _currentTab and without redrawing content.
    /// </summary>
    private void RedrawTabs()
    {
        for (int i = 0; i < TAB_SPECIAL + 1; i++)
        {
            GameObject activeTab = _activeTabs[i];
            GameObject inactiveTab = _inactiveTabs[i];

            activeTab.SetActive(i == _currentTab);
            inactiveTab.SetActive(i != _currentTab);
        }
    }

    /// <summary>
    /// Rechecks purchase initialization. When ready, tabs and content are redrawn and the wait text
    /// is hidden; otherwise everything is hidden behind the wait text.
    /// </summary>
    public void UpdateBank()
    {
        RedrawSlots();

        if (GameManager.instance.purchaseInitialized)
        {
            RedrawTabs();
            RedrawSlots();
            _waitText.SetActive(false);
        }
        else
        {
            DeactivateTabs();
            HideSlots();
            _waitText.SetActive(true);
        }
    }

    /// <summary>
    /// Shows only the container for the current tab and delegates the drawing. Gold and crystals
    /// share the two slot rows and differ only in DrawStandard's filtering. The special tab leaves
    /// the timer to DrawSpecial, which shows it only when offers exist.
    /// </summary>
    public void RedrawSlots()
    {
        switch (_currentTab)
        {
            case TAB_GOLD:
            case TAB_CRYSTALS:
                _firstRow.SetActive(true);
                _secondRow.SetActive(true);
                _contentVIP.SetActive(false);
                _contentSpecial.SetActive(false);
                _timer.SetActive(false);
                DrawStandard();
                break;

            case TAB_VIP:
                _firstRow.SetActive(false);
                _secondRow.SetActive(false);
                _contentVIP.SetActive(true);
                _contentSpecial.SetActive(false);
                _timer.SetActive(false);
                DrawVIP();
                break;

            case TAB_SPECIAL:
                _firstRow.SetActive(false);
                _secondRow.SetActive(false);
                _contentVIP.SetActive(false);
                _contentSpecial.SetActive(true);
                DrawSpecial();
                break;
        }
    }

    private void DrawVIP()
    {
        SubscriptionConfiguration silver = GameConfiguration.GetSubscriptionByType((short)SubscriptionUtils.ESubscriptionType.Silver);
        SubscriptionConfiguration gold = GameConfiguration.GetSubscriptionByType((short)SubscriptionUtils.ESubscriptionType.Gold);

        Product productSilver = GameManager.instance.GetPurchaseProduct(silver.stringId);
        Product productGold = GameManager.instance.GetPurchaseProduct(gold.stringId);

        UserSubscription userSubscription = GameManager.instance.gameState.GetActiveSubscription();

        // With no active subscription, activeId is 0, so neither slot is marked active unless a
        // configuration id is 0.
        int activeId = (userSubscription == null) ? 0 : userSubscription.subscriptionId;

        bool isActiveSilver = silver.id == activeId;
        bool isActiveGold = gold.id == activeId;

        _VIPSilverSlot.FillSlot(silver, productSilver, isActiveSilver);
        _VIPGoldSlot.FillSlot(gold, productGold, isActiveGold);

        // Each VIP slot object carries the Button that receives the handlers below.
        Button VIPSilverButton = _VIPSilverSlot.GetComponent<Button>();
        Button VIPGoldButton = _VIPGoldSlot.GetComponent<Button>();

        // Listeners are cleared before rebinding so repeated redraws don't stack duplicate
        // handlers.
        VIPSilverButton.onClick.RemoveAllListeners();
        VIPGoldButton.onClick.RemoveAllListeners();

        // While any subscription is active, a non-active slot only shows an alert message at its
        // position, and the active slot gets no handler. Purchase is offered only when none is
        // active.
        if (GameManager.instance.gameState.HasActiveSubscriptions())
        {
            if (!isActiveSilver)
            {
                VIPSilverButton.onClick.AddListener(() =>
                {
                    GameManager.instance.GUI.ShowAnimTextMessage(VIPSilverButton.gameObject.transform.position, SmartLocalization.LanguageManager.Instance.GetTextValue("subscribe_alert"));
                });
            }

            if (!isActiveGold)
            {
                VIPGoldButton.onClick.AddListener(() =>
                {
                    GameManager.instance.GUI.ShowAnimTextMessage(VIPGoldButton.gameObject.transform.position, SmartLocalization.LanguageManager.Instance.GetTextValue("subscribe_alert"));
                });
            }
        }
        else
        {
            VIPSilverButton.onClick.AddListener(() =>
            {
                // Clicks do nothing while the store controller is null.
                if (GameManager.instance.StoreController != null)
                {
                    GameManager.instance.StoreController.InitiatePurchase(silver.stringId);
                }
            });
            VIPGoldButton.onClick.AddListener(() =>
            {
                if (GameManager.instance.StoreController != null)
                {
                    GameManager.instance.StoreController.InitiatePurchase(gold.stringId);
                }
            });
        }
    }

    private void DrawSpecial()
    {
        // With no offers the method returns early, leaving the timer hidden.
        if (GameManager.instance.gameState.specialOffers == null || GameManager.instance.gameState.specialOffers.Count == 0)
        {
            Debug.Log(string.Empty);
            return;
        }

        _timer.SetActive(true);

        // Offers map by index onto the three cards, so the first three entries of specialOffers
        // are the ones shown.
        for (int i = 0; i < 3; i++)
        {
            ItemPackConfiguration itemPack = GameManager.instance.gameState.specialOffers[i];

            BankSpecialCard slot = _specialOffers[i];
            // The store product is looked up by the pack id as a string, the same string later
            // passed to InitiatePurchase.
            Product product = GameManager.instance.GetPurchaseProduct(itemPack.id.ToString());

            slot.FillOfferInfo(itemPack, product);

            Button button = slot.GetComponent<Button>();
            button.onClick.RemoveAllListeners();

            // A bought offer keeps its filled card showing the done marker, but gets no click
            // handler after the listeners were cleared.
            if (itemPack.IsBought)
            {
                continue;
            }

            // itemPack is declared inside the loop, so each handler keeps its own pack.
            button.onClick.AddListener(() =>
                {
                    List<ItemPackResultConfiguration> packResults = GameConfiguration.GetItemPackResultConfigurations(itemPack.id);
                    if (GameManager.instance.StoreController != null)
                    {
                        GameManager.instance.StoreController.InitiatePurchase(itemPack.id.ToString());
                    }                        
                });
        }
    }

    private void DrawStandard()
    {
        // Pack results are chosen by the user's level, so the same tab can show different results
        // as the level changes.
        int userLevel = GameManager.instance.alwaysMyGameState.getUserLevel(SocialPlatforms.OfKeepObject.Network.unknown, false);

        // The gold tab takes packs with id up to 6, and the crystals tab takes ids 7 to 12.
        List<ItemPackConfiguration> itemPacks = GameConfiguration.itemPackConfiguration.list
            .Where(itemPack => _currentTab == TAB_GOLD && itemPack.id <= 6 ||
                   _currentTab == TAB_CRYSTALS && itemPack.id >= 7 && itemPack.id <= 12)
            .ToList();

        List<int> itemPacksIds = itemPacks.Select(itemPack => itemPack.id).ToList();

        List<ItemPackCostConfiguration> itemPackCosts = GameConfiguration.itemPackCostConfiguration.list
            .Where(itemPackCost => itemPacksIds.Contains(itemPackCost.item_pack_id))
            .ToList();

        // The level range is inclusive at both ends: a result with min 5 and max 10 applies at
        // levels 5 through 10.
        List<ItemPackResultConfiguration> itemPackResults = GameConfiguration.itemPackResultConfiguration.list
            .Where(itemPackResult => itemPacksIds.Contains(itemPackResult.item_pack_id) &&
                userLevel >= itemPackResult.min_user_level &&
                userLevel <= itemPackResult.max_user_level).ToList();

        bool isInit = false;
        _slotAd.SetActive(false);

        // pos is the shared index into itemPacks, itemPackCosts and itemPackResults. These lists
        // are therefore paired by position in configuration order, not by pack id, and pos
        // advances only when a slot is filled.
        int pos = 0;

        for (int i = 0; i < _slots.Count; i++)
        {
            if (isInit && i == 2)
            {
                _slots[i].SetActive(false);
            }
            else
            {
                Product product = GameManager.instance.GetPurchaseProduct(itemPacks[pos].id.ToString());

                _slots[i].SetActive(true);
                _slots[i].GetComponent<BankSlot>().SetSlot(_currentTab, product, itemPackCosts[pos], itemPackResults[pos]);

                // Copy of pos captured by the click handler. Capturing pos itself would give every
                // button the value pos holds after the loop.
                int itemPosition = pos;

                _slots[i].GetComponent<Button>().onClick.RemoveAllListeners();
                _slots[i].GetComponent<Button>().onClick.AddListener(() =>
                    {
                        if (GameManager.instance.StoreController != null)
                        {
                            Debug.Log("__PURCHASE BankWindow.DrawStandard Initiate: " + itemPacks[itemPosition].id);
                            GameManager.instance.StoreController.InitiatePurchase(itemPacks[itemPosition].id.ToString());
                        }
                    });
                pos++;
            }
        }
    }
}
