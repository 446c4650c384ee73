/*
 * Runs the window for the current event's UFO order, where the player loads item boxes onto three
 * shelves (lines) and sends the UFO for tiered rewards. Init picks one of two modes from the
 * current UFO's finish_time. In waiting mode it counts down the cooldown, previews the next UFO's
 * items and offers speed-ups. In order mode it shows boxes, rewards, a send button and an optional
 * time extension. Clicking a box calls PositionLoadPanel, which stores the box for LoadBox to buy.
 * Update drives CheckUFOs every frame to tick timers and auto-send or close at deadlines.
 * SendEventJob sets _holdAll so nothing can interrupt the ray animation and reward payout in
 * closeAfterRays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Window subclass whose state lives in the game state's current event and UFO objects; most
/// handlers mutate those objects in place and then redraw or close.
/// </summary>
public class EventWindow : Window
{
    /// <summary>
    /// Holds one cloned slot per UFO position, built from the hidden _ufoExample template in Init;
    /// SendEventJob later reaches into it by child index.
    /// </summary>
    private GameObject _ufosContainer;
    private GameObject _ufoExample;

    /// <summary>
    /// Root of the order-mode panel; _orderWaiting is the waiting-mode panel. Init keeps exactly
    /// one of the two active.
    /// </summary>
    private GameObject _orderDetails;
    private GameObject _orderWaiting;

    /// <summary>
    /// Order-mode countdown to the current UFO's finish_time, split into hour, minute and second
    /// fields.
    /// </summary>
    private Text _timerHours;
    private Text _timerMinutes;
    private Text _timerSeconds;

    /// <summary>
    /// Extra-time button offered in order mode; the Done variant only shows an alert when tapped.
    /// </summary>
    private Button _incWaitTimeButton;
    private Button _incWaitTimeDoneButton;

    /// <summary>
    /// Waiting-mode countdown to the current UFO's cooldown_end_time.
    /// </summary>
    private Text _timerWaitingHours;
    private Text _timerWaitingMinutes;
    private Text _timerWaitingSeconds;
    /// <summary>
    /// Container for icons of the next UFO's line-0 items, cloned from the hidden
    /// _nextUfoItemExample.
    /// </summary>
    private GameObject _nextUfoItemsContainer;
    private GameObject _nextUfoItemExample;

    /// <summary>
    /// Waiting-mode speed-up buttons (paid and ad); _sendButton is the order-mode send button.
    /// </summary>
    private GameObject _speedUpButton;
    private GameObject _speedUpAdButton;
    private GameObject _sendButton;

    /// <summary>
    /// Popup shown above a clicked box. _loadPanelParent is the clicked Item object and
    /// _loadPanelBox is its cost entry; PositionLoadPanel sets both before LoadBox reads them.
    /// </summary>
    private GameObject _loadPanel;
    private GameObject _loadPanelParent;
    private UserUfoCost _loadPanelBox;
    
    /// <summary>
    /// Busy flag set by SendEventJob while the send animation and payout run. It blocks closing,
    /// empty taps, box loading, the info window and a second send. Init and the end of the send
    /// path clear it.
    /// </summary>
    private bool _holdAll;

    /// <summary>
    /// Shelf indicators indexed by cost.index 0..2; SwitchIndicator shows their full state when
    /// that line is completely loaded.
    /// </summary>
    private List<GameObject> _shelvesIndicators = new List<GameObject>();
    /// <summary>
    /// The three reward tiers; tier i lights up once at least i+1 lines are loaded.
    /// </summary>
    private List<GameObject> _rewards = new List<GameObject>();

    private UserEvent _currentEvent;
    private UserUfo _currentUfo;

    /// <summary>
    /// Last secondsLeft value CheckUFOs acted on, so timers and deadline handling only run when the
    /// integer second changes.
    /// </summary>
    private int _prevCheckUFOTimeLeft;

    /// <summary>
    /// Shelves still waiting to play their send ray; SendEventJob fills it and closeAfterRays
    /// drains it from the front.
    /// </summary>
    private List<GameObject> _raysToAnimate = new List<GameObject>();

    private string _placement;
    
    /// <summary>
    /// Ad placement name chosen by Init: "ufoAcceleration" in waiting mode, "downloadUfo" in order
    /// mode. It stays null until Init runs, and AdsHelpers calls use it for both availability and
    /// playback.
    /// </summary>
    public override string Placement
    {
        get { return _placement; }
    }

    /// <summary>
    /// Caches child objects by hierarchy path, so renaming anything in the prefab breaks these
    /// lookups. Templates and the load panel start hidden so only clones and explicit actions show
    /// them.
    /// </summary>
    void Awake()
    {
        _ufosContainer = transform.Find("UfoPlace").gameObject;
        _ufoExample = transform.Find("UfoPlace/Ufo1").gameObject;
        _ufoExample.SetActive(false);

        _shelvesIndicators.Add(transform.Find("Indicators/1").gameObject);
        _shelvesIndicators.Add(transform.Find("Indicators/2").gameObject);
        _shelvesIndicators.Add(transform.Find("Indicators/3").gameObject);

        _orderDetails = transform.Find("OrderDetails").gameObject;
        _orderWaiting = transform.Find("OrderWaiting").gameObject;

        _timerHours = transform.Find("OrderDetails/Timer/Digits/Hours").GetComponent<Text>();
        _timerMinutes = transform.Find("OrderDetails/Timer/Digits/Minutes").GetComponent<Text>();
        _timerSeconds = transform.Find("OrderDetails/Timer/Digits/Seconds").GetComponent<Text>();

        _incWaitTimeButton = transform.Find("OrderDetails/VideoAdButton").GetComponent<Button>();
        _incWaitTimeDoneButton = transform.Find("OrderDetails/VideoAdButtonDone").GetComponent<Button>();

        _timerWaitingHours = transform.Find("OrderWaiting/Timer/Hours").GetComponent<Text>();
        _timerWaitingMinutes = transform.Find("OrderWaiting/Timer/Minutes").GetComponent<Text>();
        _timerWaitingSeconds = transform.Find("OrderWaiting/Timer/Seconds").GetComponent<Text>();
        _nextUfoItemsContainer = transform.Find("OrderWaiting/NextItems").gameObject;
        _nextUfoItemExample = transform.Find("OrderWaiting/NextItems/Item1").gameObject;
        _nextUfoItemExample.SetActive(false);

        _speedUpButton = transform.Find("OrderWaiting/SpeedUP/GreenButton").gameObject;
        _speedUpAdButton = transform.Find("OrderWaiting/SpeedUP/GreenButtonAd").gameObject;
        _sendButton = transform.Find("GreenButton").gameObject;
        
        _rewards.Add(transform.Find("OrderDetails/Reward/Reward1").gameObject);
        _rewards.Add(transform.Find("OrderDetails/Reward/Reward2").gameObject);
        _rewards.Add(transform.Find("OrderDetails/Reward/Reward3").gameObject);

        _loadPanel = transform.Find("LoadPanel").gameObject;
        _loadPanel.SetActive(false);
    }

    /// <summary>
    /// Rebuilds the whole window from game state; the prolong handler calls it again after changing
    /// times, so every listener is cleared before it is added. After the shared UFO-slot row is
    /// built, the current UFO's finish_time selects waiting or order mode. _holdAll, ufoSended and
    /// the load panel are reset at the end.
    /// </summary>
    override public void Init(object payload, System.Action callback)
    {
        base.Init(payload, callback);

        // Each reward tier gets a localized tap hint anchored to its own RectTransform.
        _rewards[0].GetComponent<ItemWithHint>().Init(hintText: LanguageManager.Instance.GetTextValue("event_reward1_hint"), rectTransform: _rewards[0].GetComponent<RectTransform>());
        _rewards[1].GetComponent<ItemWithHint>().Init(hintText: LanguageManager.Instance.GetTextValue("event_reward2_hint"), rectTransform: _rewards[1].GetComponent<RectTransform>());
        _rewards[2].GetComponent<ItemWithHint>().Init(hintText: LanguageManager.Instance.GetTextValue("event_reward3_hint"), rectTransform: _rewards[2].GetComponent<RectTransform>());

        // Clears inactive children through the helper before cloning, so repeated Init calls do
        // not pile up slots.
        Helpers.RemoveAllInactiveChildren(_ufosContainer);
        _currentEvent = GameManager.instance.gameState.GetCurrentEvent();
        // Slots are filled in start_time order, so slot i describes the i-th UFO of the event
        // regardless of list order.
        var eventUfos = _currentEvent.ufos.OrderBy(ufo => ufo.start_time).ToList();
        _currentUfo = GameManager.instance.gameState.GetCurrentUfo(_currentEvent);

        int boxesCount = GetUfoBoxesCount(_currentUfo);

        for (int i = 0; i < UFOGenerator.UfoCount; i++)
        {
            GameObject ufoObj = Instantiate(_ufoExample, _ufosContainer.transform);
            ufoObj.SetActive(true);

            // The current UFO and any positions not yet generated show the "next" marker. For
            // example, with 3 UFOs in the event, slots 0 and 1 show results and slots 2 and later
            // show UfoNext.
            if (i+1 >= _currentEvent.ufos.Count)
            {
                ufoObj.GetComponent<ItemWithHint>().Init(hintText: LanguageManager.Instance.GetTextValue("event_ufo_next_hint"), rectTransform: ufoObj.GetComponent<RectTransform>());
                ufoObj.transform.Find("UfoNext").gameObject.SetActive(true);
                ufoObj.transform.Find("UfoOk").gameObject.SetActive(false);
                ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(false);
                ufoObj.transform.Find("UfoFail").gameObject.SetActive(false);
            }
            else
            {
                // Hint text is formatted with the count of fully loaded boxes and the total box
                // count of that UFO.
                ufoObj.GetComponent<ItemWithHint>().Init(hintText: string.Format(LanguageManager.Instance.GetTextValue("event_ufo_hint"), eventUfos[i].cost.Count(cost => cost.item_count == cost.item_count_loaded), eventUfos[i].cost.Count), rectTransform: ufoObj.GetComponent<RectTransform>());
                // All boxes loaded shows UfoOkFull, no box loaded shows UfoFail, and a mix shows
                // UfoOk. A UFO with an empty cost list satisfies All and shows UfoOkFull.
                if (eventUfos[i].cost.All(cost => cost.item_count == cost.item_count_loaded))
                {
                    ufoObj.transform.Find("UfoNext").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoOk").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(true);
                    ufoObj.transform.Find("UfoFail").gameObject.SetActive(false);
                }
                else if (eventUfos[i].cost.All(cost => cost.item_count != cost.item_count_loaded))
                {
                    ufoObj.transform.Find("UfoNext").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoOk").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoFail").gameObject.SetActive(true);
                }
                else
                {
                    ufoObj.transform.Find("UfoNext").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoOk").gameObject.SetActive(true);
                    ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(false);
                    ufoObj.transform.Find("UfoFail").gameObject.SetActive(false);
                }
            }
        }

        int curTime = Helpers.GetCurrentTime();

        // Waiting mode starts only once the current time is strictly past finish_time; at equality
        // the order is still open.
        if (curTime > _currentUfo.finish_time)
        {
            _orderDetails.SetActive(false);
            _orderWaiting.SetActive(true);
            _sendButton.SetActive(false);
            _placement = "ufoAcceleration";

            // Can be zero or negative if the cooldown already ended; CheckUFOs then refreshes the
            // event and closes the window.
            int secondsLeft = _currentUfo.cooldown_end_time - curTime;
            Color darkColor;
            ColorUtility.TryParseHtmlString("#00719978", out darkColor);
            Color lightColor;
            ColorUtility.TryParseHtmlString("#007199FF", out lightColor);
            _timerWaitingHours.text = Helpers.SecondsToHH(secondsLeft);
            // A unit takes darkColor only when it and every larger unit render as "00", so leading
            // zero fields are dimmed.
            _timerWaitingHours.color = Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
            _timerWaitingMinutes.text = Helpers.SecondsToMM(secondsLeft);
            _timerWaitingMinutes.color = Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
            _timerWaitingSeconds.text = Helpers.SecondsToSS(secondsLeft);
            _timerWaitingSeconds.color = Helpers.SecondsToSS(secondsLeft) == "00" && Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
            // Line-0 entries of the last UFO in the list (the next order), used both for the item
            // preview and to pick the two-box or other shelf layout.
            List<UserUfoCost> firstBoxes = eventUfos.Last().cost.Where(cost => cost.index == 0).ToList();
            if (firstBoxes.Count == 2)
            {
                transform.Find("ItemPlaceMask/ItemPlace2").gameObject.SetActive(true);
                transform.Find("ItemPlaceMask/ItemPlace").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("ItemPlaceMask/ItemPlace2").gameObject.SetActive(false);
                transform.Find("ItemPlaceMask/ItemPlace").gameObject.SetActive(true);
            }

            // Waiting mode shows no boxes: every indicator is set to empty and the first
            // firstBoxes.Count places of each shelf are hidden.
            for (int i = 0; i < 3; i++)
            {
                SwitchIndicator(_shelvesIndicators[i], false);
                GameObject shelf = GetShelfObject(firstBoxes.Count, i+1);


                for (int j = 0; j < firstBoxes.Count; j++)
                {
                    shelf.transform.Find("Place"+(j+1)).gameObject.SetActive(false);
                }
            }

            // One preview icon per next-UFO line-0 item, cloned after clearing old ones.
            Helpers.RemoveAllInactiveChildren(_nextUfoItemsContainer);
            for (int i = 0; i < firstBoxes.Count; i++)
            {
                GameObject scrollViewItem = Instantiate(_nextUfoItemExample, _nextUfoItemsContainer.transform);
                scrollViewItem.SetActive(true);
                scrollViewItem.GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(firstBoxes[i].item_id).IconName);
            }

            // Paid speed-up price is computed from the remaining cooldown seconds at the moment
            // Init runs.
            _speedUpButton.transform.Find("Count").GetComponent<Text>().text =
                Helpers.GetSpeedUpCost(secondsLeft).ToString();

            // The ad speed-up button appears only when a video is available for the waiting
            // placement.
            if (AdsHelpers.HasVideoToPlay(Placement)) 
            {
                _speedUpAdButton.SetActive(true);
                // Forces the parent layout to rebuild now that the button is active, so sibling
                // buttons are placed correctly in this frame.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_speedUpAdButton.transform.parent as RectTransform);
                // Label shows whole minutes rounded down; time_ad_reward of 900 seconds gives
                // "-15m", and 90 gives "-1m".
                int addedMinutes = Mathf.FloorToInt(Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward")) / 60.0f);
                _speedUpAdButton.transform.Find("Timer/Text").GetComponent<Text>().text = "-" + addedMinutes + "m";
                // Captures the UFO at setup so the ad callback shortens this UFO's cooldown even
                // if _currentUfo is reassigned later.
                var ufoToSpeedUp = _currentUfo;
                _speedUpAdButton.GetComponent<Button>().onClick.RemoveAllListeners();
                
                _speedUpAdButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    AdsHelpers.PlayVideo(Placement, () => {
                        
                        // After the video, the cooldown shrinks by the configured reward seconds.
                        ufoToSpeedUp.cooldown_end_time -= Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward"));

                        AdsHelpers.AfterReward();
                        int currentTime = Helpers.GetCurrentTime();
                        // If the cooldown is now over, it is clamped to now and the last UFO is
                        // rescheduled to start immediately, stay UfoStayTime and fly UfoFlyTime.
                        // When the event already has UfoCount UFOs, its end_time follows that
                        // finish. The window then switches _currentUfo and closes.
                        if (ufoToSpeedUp.cooldown_end_time <= currentTime)
                        {
                            ufoToSpeedUp.cooldown_end_time = currentTime;

                            _currentEvent.ufos.Last().start_time = Helpers.GetCurrentTime();
                            _currentEvent.ufos.Last().finish_time =
                                _currentEvent.ufos.Last().start_time + (int) UFOGenerator.UfoStayTime;
                            _currentEvent.ufos.Last().cooldown_end_time =
                                _currentEvent.ufos.Last().finish_time + (int) UFOGenerator.UfoFlyTime;
                            if (_currentEvent.ufos.Count >= UFOGenerator.UfoCount)
                            {
                                _currentEvent.end_time = _currentEvent.ufos.Last().finish_time;
                            }

                            _currentUfo = _currentEvent.ufos.Last();
                            GameManager.instance.GUI.UpdateIndicators();
                            closeWindow(true);
                        }
                        else
                        {
                            // Otherwise the last UFO now starts at the earlier cooldown end,
                            // keeping the same stay and fly durations. Update refreshes the timers
                            // at once because secondsLeft no longer matches _prevCheckUFOTimeLeft.
                            _currentEvent.ufos.Last().start_time = ufoToSpeedUp.cooldown_end_time;
                            _currentEvent.ufos.Last().finish_time =
                                _currentEvent.ufos.Last().start_time + (int) UFOGenerator.UfoStayTime;
                            _currentEvent.ufos.Last().cooldown_end_time =
                                _currentEvent.ufos.Last().finish_time + (int) UFOGenerator.UfoFlyTime;
                            if (_currentEvent.ufos.Count >= UFOGenerator.UfoCount)
                            {
                                _currentEvent.end_time = _currentEvent.ufos.Last().finish_time;
                            }
                            Update();
                        }
                    });
                });
            }
            else
            {
                _speedUpAdButton.SetActive(false);
            }
        }
        else
        {
            _orderDetails.SetActive(true);
            _orderWaiting.SetActive(false);
            _sendButton.SetActive(true);
            _placement = "downloadUfo";

            // Draws the order countdown once; CheckUFOs keeps it ticking afterwards.
            UpdateWaitTime();

            // Extension is offered only when AdsHelpers allows it for this UFO, and the button is
            // visible only while can_finish_increased is still true.
            if (AdsHelpers.CanProlongUfo(_currentUfo, Placement))
            {
                var incTimeUfo = _currentUfo;
                _incWaitTimeButton.gameObject.SetActive(_currentUfo.can_finish_increased);
                // The video icon is hidden for paying users because they skip the video and get
                // the extension directly.
                _incWaitTimeButton.gameObject.transform.Find("Image").gameObject.SetActive(!AdsHelpers.IsPayingUser());
                _incWaitTimeButton.GetComponent<Button>().onClick.RemoveAllListeners();
                _incWaitTimeButton.onClick.AddListener(() =>
                {
                    Action handle = () =>
                    {
                        // One extension per UFO: the button hides and can_finish_increased is
                        // cleared. prolonged marks the UFO as extended.
                        GameManager.instance.gameState.IncrementUFOsProlonged();
                        _incWaitTimeButton.gameObject.SetActive(false);

                        int addedSeconds = Convert.ToInt32(GameConfiguration.GetCustomVariable("event_ad_reward"));
                        incTimeUfo.prolonged = true;
                        incTimeUfo.can_finish_increased = false;
                        // Finish and cooldown move by event_ad_reward seconds; with 600 seconds, a
                        // finish at 5000 becomes 5600.
                        incTimeUfo.finish_time += addedSeconds;
                        incTimeUfo.cooldown_end_time += addedSeconds;

                        // Every UFO starting later than the extended one shifts by the same
                        // amount, so the schedule keeps its spacing; a later start of 6000 becomes
                        // 6600.
                        foreach (var ufo in _currentEvent.ufos)
                        {
                            if (ufo.start_time > incTimeUfo.start_time)
                            {
                                ufo.start_time += addedSeconds;
                                ufo.finish_time += addedSeconds;
                                ufo.cooldown_end_time += addedSeconds;
                            }
                        }
                        
                        if (_currentEvent.ufos.Count >= UFOGenerator.UfoCount)
                        {
                            _currentEvent.end_time = _currentEvent.ufos.Last().finish_time;
                        }

                        // Re-running Init redraws timers, slots and buttons from the updated
                        // times.
                        Init(payload, callback);
                    };

                    // Paying users get the extension immediately; others must finish the video
                    // first, with handle as its completion callback.
                    if (AdsHelpers.IsPayingUser())
                    {
                        handle();
                    }
                    else
                    {
                        AdsHelpers.PlayVideo(Placement, handle);
                    }
                });
            }
            else
            {
                _incWaitTimeButton.gameObject.SetActive(false);
            }

            // The Done button only shows a floating alert at its own position.
            _incWaitTimeDoneButton.GetComponent<Button>().onClick.RemoveAllListeners();
            _incWaitTimeDoneButton.onClick.AddListener(() =>
            {
                GameManager.instance.GUI.ShowAnimTextMessage(_incWaitTimeDoneButton.gameObject.transform.position, LanguageManager.Instance.GetTextValue("event_time_added_text_alert"));
            });

            // Same layout rule as GetShelfObject: exactly 2 boxes per line uses ItemPlace2, and
            // any other count uses ItemPlace.
            if (boxesCount == 2)
            {
                transform.Find("ItemPlaceMask/ItemPlace2").gameObject.SetActive(true);
                transform.Find("ItemPlaceMask/ItemPlace").gameObject.SetActive(false);
            }
            else
            {
                transform.Find("ItemPlaceMask/ItemPlace2").gameObject.SetActive(false);
                transform.Find("ItemPlaceMask/ItemPlace").gameObject.SetActive(true);
            }

            RedrawBoxes();

            // All three reward tiers are re-enabled because AnimateTakeReward hides them during a
            // payout.
            _rewards[0].SetActive(true);
            _rewards[1].SetActive(true);
            _rewards[2].SetActive(true);
            UpdateRewards();

            transform.Find("GreenButton").gameObject.SetActive(true);
        }

        // Clears any busy state left by a previous send and hides a stale load panel.
        _holdAll = false;
        GameManager.instance.ufoSended = false;
        _loadPanel.SetActive(false);
    }

    /// <summary>
    /// Sets the order-mode timer from finish_time minus now, using the same leading-zero dimming
    /// rule as the waiting timer.
    /// </summary>
    private void UpdateWaitTime()
    {
        int curTime = Helpers.GetCurrentTime();
        int secondsLeft = _currentUfo.finish_time - curTime;
        Color darkColor;
        ColorUtility.TryParseHtmlString("#00719978", out darkColor);
        Color lightColor;
        ColorUtility.TryParseHtmlString("#007199FF", out lightColor);
        _timerHours.text = Helpers.SecondsToHH(secondsLeft);
        _timerHours.color = Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
        _timerMinutes.text = Helpers.SecondsToMM(secondsLeft);
        _timerMinutes.color = Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00"
            ? darkColor
            : lightColor;
        _timerSeconds.text = Helpers.SecondsToSS(secondsLeft);
        _timerSeconds.color = Helpers.SecondsToSS(secondsLeft) == "00" && Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00"
            ? darkColor
            : lightColor;
    }

    /// <summary>
    /// Empty-area taps are ignored while a send is in progress.
    /// </summary>
    override public void emptySpaceTap()
    {
        if (_holdAll)
        {
            return;
        }
        base.emptySpaceTap();
    }

    /// <summary>
    /// Closing is refused while _holdAll is set, so closeAfterRays must clear the flag before it
    /// closes. The tutorial engine is processed before the base close.
    /// </summary>
    override public void closeWindow(bool immediately = false)
    {
        if (_holdAll)
        {
            return;
        }
        GameManager.instance.TutorialEngine.Process();
        base.closeWindow(immediately);
    }

    /// <summary>
    /// After the Tutorial_26 quest is done, the load panel hides once the selected UI object sits
    /// outside both a "Place" and a "LoadPanel" parent. CheckUFOs runs every frame regardless.
    /// </summary>
    void Update()
    {
        if (_loadPanel.activeSelf && GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_26"))
        {
            if (EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject != null && !Helpers.HasParentWithNameWhichContains(EventSystem.current.currentSelectedGameObject, "Place", true) && !Helpers.HasParentWithNameWhichContains(EventSystem.current.currentSelectedGameObject, "LoadPanel", true)))
            {
                _loadPanel.SetActive(false);
            }
        }
        CheckUFOs();
    }

    /// <summary>
    /// Redraws all three shelves for the current UFO and rebinds box click handlers. LoadBox and
    /// Init both call this after state changes.
    /// </summary>
    public void RedrawBoxes()
    {
        int boxesCount = GetUfoBoxesCount(_currentUfo);
        for (int i = 0; i < 3; i++)
        {
            // A line's indicator is full only when every box in that line is loaded.
            SwitchIndicator(_shelvesIndicators[i], IsLineLoaded(_currentUfo, i));

            GameObject shelf = GetShelfObject(boxesCount, i + 1);

            // Resets each shelf to its idle animation so a ray played during a previous send does
            // not persist.
            shelf.GetComponent<Animator>().Play("EventRayUfoIdle");

            // Lines are picked by cost.index. Each line must hold at least boxesCount entries,
            // because the loop indexes boxes[j] directly.
            List<UserUfoCost> boxes = _currentUfo.cost.Where(cost => cost.index == i).ToList();

            for (int j = 0; j < boxesCount; j++)
            {
                shelf.transform.Find("Place" + (j + 1)).gameObject.SetActive(true);
                shelf.transform.Find("Place" + (j + 1) + "/Item").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(boxes[j].item_id).IconName);
                // Unloaded boxes show their icon at half alpha, no check mark and a required-count
                // label; loaded boxes show full alpha and Ok1.
                shelf.transform.Find("Place" + (j + 1) + "/Item").GetComponent<Image>().color = new Color(1f, 1f, 1f, boxes[j].item_count != boxes[j].item_count_loaded ? 0.5f : 1f);
                shelf.transform.Find("Place" + (j + 1) + "/Ok1").gameObject.SetActive(boxes[j].item_count == boxes[j].item_count_loaded);
                shelf.transform.Find("Place" + (j + 1) + "/Item/Count").gameObject.SetActive(boxes[j].item_count != boxes[j].item_count_loaded);

                shelf.transform.Find("Place" + (j + 1) + "/Item/Count").GetComponent<Text>().text =
                    boxes[j].item_count.ToString();
                // The count label is white while the player owns fewer than item_count of the item
                // (checked on the current farm), and switches to the green tint once they own
                // enough.
                shelf.transform.Find("Place" + (j + 1) + "/Item/Count").GetComponent<Text>().color =
                    boxes[j].item_count > GameManager.instance.gameState.getItemCount(boxes[j].item_id, GameManager.instance.atFriendsFarm)
                        ? Color.white
                        : new Color(162f / 255, 234f / 255, 162f / 255);

                // A per-iteration copy is needed because the lambda would otherwise capture the
                // shared loop variable j and see its final value.
                int k = j;
                // Only unloaded boxes get a click handler; loaded boxes end up with none after the
                // listeners are cleared.
                shelf.transform.Find("Place" + (j + 1) + "/Item").GetComponent<Button>().onClick.RemoveAllListeners();
                if (boxes[j].item_count != boxes[j].item_count_loaded)
                {
                    shelf.transform.Find("Place" + (j + 1) + "/Item").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // _loadPanelBox must be set before PositionLoadPanel, which reads it for
                        // the panel text.
                        _loadPanelBox = boxes[k];
                        PositionLoadPanel(shelf.transform.Find("Place" + (k + 1) + "/Item").gameObject);
                    });

                }
            }
        }
    }

    /// <summary>
    /// Colors the three reward tiers by how many lines are loaded in total, not by which lines.
    /// With 2 lines loaded, tiers 0 and 1 are bright and tier 2 is dimmed.
    /// </summary>
    public void UpdateRewards()
    {
        for (int i = 0; i < 3; i++)
        {       
            SwitchIndicator(_rewards[i].transform.Find("Indicate").gameObject, IsLineByCountLoaded(_currentUfo, i));

            if (i < 2)
            {
                // Tiers 0 and 1 read their money and energy amounts from result entries with that
                // tier's index; ToList()[0] needs at least one such entry for each.
                _rewards[i].transform.Find("Count1").GetComponent<Text>().text = _currentUfo.result.Where(result => result.item_id == ItemConfiguration.ITEM_MONEY && result.index == i).ToList()[0].item_count.ToString();
                _rewards[i].transform.Find("Count2").GetComponent<Text>().text = _currentUfo.result.Where(result => result.item_id == ItemConfiguration.ITEM_ENERGY && result.index == i).ToList()[0].item_count.ToString();

                // An optional third reward is any result for this tier that is neither energy nor
                // money; only the first one found is shown.
                var hasThirdReward = _currentUfo.result.Any(result => result.item_id != ItemConfiguration.ITEM_ENERGY && result.item_id != ItemConfiguration.ITEM_MONEY && result.index == i);
                if (hasThirdReward)
                {
                    _rewards[i].transform.Find("Count3").gameObject.SetActive(true);
                    _rewards[i].transform.Find("Icon3").gameObject.SetActive(true);
                    var thirdReward = _currentUfo.result.Where(result => result.item_id != ItemConfiguration.ITEM_ENERGY && result.item_id != ItemConfiguration.ITEM_MONEY && result.index == i).ToList()[0];
                    _rewards[i].transform.Find("Count3").GetComponent<Text>().text = thirdReward.item_count.ToString();
                    _rewards[i].transform.Find("Icon3").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(thirdReward.item_id).IconName);
                }
                else
                {
                    _rewards[i].transform.Find("Count3").gameObject.SetActive(false);
                    _rewards[i].transform.Find("Icon3").gameObject.SetActive(false);
                }

                // Reached tiers draw icons and counts at full strength; unreached tiers use
                // half-alpha icons and the faded text color.
                if (IsLineByCountLoaded(_currentUfo, i))
                {
                    _rewards[i].transform.Find("Icon1").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                    _rewards[i].transform.Find("Icon2").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                    _rewards[i].transform.Find("Icon3").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

                    Color color;
                    ColorUtility.TryParseHtmlString("#007199FF", out color);
                    _rewards[i].transform.Find("Count1").GetComponent<Text>().color = color;
                    _rewards[i].transform.Find("Count2").GetComponent<Text>().color = color;
                    _rewards[i].transform.Find("Count3").GetComponent<Text>().color = color;
                }
                else
                {
                    _rewards[i].transform.Find("Icon1").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
                    _rewards[i].transform.Find("Icon2").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
                    _rewards[i].transform.Find("Icon3").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);

                    Color color;
                    ColorUtility.TryParseHtmlString("#49352B78", out color);
                    _rewards[i].transform.Find("Count1").GetComponent<Text>().color = color;
                    _rewards[i].transform.Find("Count2").GetComponent<Text>().color = color;
                    _rewards[i].transform.Find("Count3").GetComponent<Text>().color = color;
                }
            }
            else if (i == 2)
            {
                // Tier 2 is a chest animation with a "?" label in place of amounts, dimmed the
                // same way when not reached.
                if (IsLineByCountLoaded(_currentUfo, 2))
                {
                    _rewards[i].transform.Find("SkeletonGraphic (Daily_presents_chest)").GetComponent<SkeletonGraphic>().color = new Color(1f, 1f, 1f, 1f);

                    Color color;
                    ColorUtility.TryParseHtmlString("#49352BFF", out color);
                    _rewards[i].transform.Find("?").GetComponent<Text>().color = color;
                }
                else
                {
                    _rewards[i].transform.Find("SkeletonGraphic (Daily_presents_chest)").GetComponent<SkeletonGraphic>().color = new Color(1f, 1f, 1f, 0.5f);

                    Color color;
                    ColorUtility.TryParseHtmlString("#49352B78", out color);
                    _rewards[i].transform.Find("?").GetComponent<Text>().color = color;
                }
            }
        }
    }

    /// <summary>
    /// Per-frame deadline handling for the active event. While an event runs, it keeps the HUD
    /// event button visible with a countdown and updates the open window's timers. At zero it
    /// either advances the generator and closes, or auto-sends the current UFO. When no event is
    /// active, it hides the button and closes the window.
    /// </summary>
    public void CheckUFOs()
    {
        // deadline reached while play...
        if (GameManager.instance.gameState.HasActiveEvent)
        {
            // Lazily fills the event and UFO because this can run before Init has set them.
            if (_currentEvent == null)
            {
                _currentEvent = GameManager.instance.gameState.GetCurrentEvent();
            }
            if (_currentUfo == null)
            {
                _currentUfo = GameManager.instance.gameState.GetCurrentUfo(_currentEvent);
            }

            if (!GameManager.instance.GUI.normalMode.eventButton.gameObject.activeSelf)
            {
                GameManager.instance.GUI.normalMode.eventButton.gameObject.SetActive(true);
            }

            int curTime = Helpers.GetCurrentTime();
            // Waiting phase: the countdown targets cooldown_end_time, and work happens only when
            // the whole-second value changes.
            if (curTime > _currentUfo.finish_time)
            {
                
                int secondsLeft = _currentUfo.cooldown_end_time - curTime;
                if (secondsLeft != _prevCheckUFOTimeLeft)
                {
                    _prevCheckUFOTimeLeft = secondsLeft;
                    // At or past zero, the generator advances, event and UFO are refetched, and an
                    // open, idle window closes itself and stops there.
                    if (secondsLeft <= 0)
                    {
                        UFOGenerator.CheckEvents();
                        _currentEvent = GameManager.instance.gameState.GetCurrentEvent();
                        _currentUfo = GameManager.instance.gameState.GetCurrentUfo(_currentEvent);

                        if (gameObject.activeSelf && !IsClosing && !_holdAll)
                        {
                            closeWindow();
                            return;
                        }
                    }

                    // The HUD event button always shows the countdown, even when the window is
                    // hidden or busy.
                    GameManager.instance.GUI.normalMode.eventButton.transform.Find("Timer").GetComponent<Text>().text = Helpers.SecondsToHHMMSS(secondsLeft);

                    if (gameObject.activeSelf && !IsClosing && !_holdAll)
                    {
                        Color darkColor;
                        ColorUtility.TryParseHtmlString("#00719978", out darkColor);
                        Color lightColor;
                        ColorUtility.TryParseHtmlString("#007199FF", out lightColor);
                        _timerWaitingHours.text = Helpers.SecondsToHH(secondsLeft);
                        _timerWaitingHours.color = Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
                        _timerWaitingMinutes.text = Helpers.SecondsToMM(secondsLeft);
                        _timerWaitingMinutes.color = Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
                        _timerWaitingSeconds.text = Helpers.SecondsToSS(secondsLeft);
                        _timerWaitingSeconds.color = Helpers.SecondsToSS(secondsLeft) == "00" && Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
                    }
                }
            }
            else
            {
                // Order phase: the countdown targets finish_time.
                int secondsLeft = _currentUfo.finish_time - curTime;
                if (secondsLeft <= 0)
                {
                    // If the deadline hits while the window is open and idle, the UFO is sent with
                    // no confirmation prompt.
                    if (gameObject.activeSelf && !IsClosing && !_holdAll)
                    {
                        SendUfo(true);
                        return;
                    }
                    
                    // With the window object inactive, the generator advances and state is
                    // refetched instead of sending.
                    if (!gameObject.activeSelf)
                    {
                        UFOGenerator.CheckEvents();
                        _currentEvent = GameManager.instance.gameState.GetCurrentEvent();
                        _currentUfo = GameManager.instance.gameState.GetCurrentUfo(_currentEvent);
                    }
                }

                if (secondsLeft != _prevCheckUFOTimeLeft)
                {
                    _prevCheckUFOTimeLeft = secondsLeft;
                    GameManager.instance.GUI.normalMode.eventButton.transform.Find("Timer").GetComponent<Text>().text = Helpers.SecondsToHHMMSS(secondsLeft);

                    if (gameObject.activeSelf && !IsClosing && !_holdAll)
                    {
                        Color darkColor;
                        ColorUtility.TryParseHtmlString("#00719978", out darkColor);
                        Color lightColor;
                        ColorUtility.TryParseHtmlString("#007199FF", out lightColor);
                        _timerHours.text = Helpers.SecondsToHH(secondsLeft);
                        _timerHours.color = Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
                        _timerMinutes.text = Helpers.SecondsToMM(secondsLeft);
                        _timerMinutes.color = Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
                        _timerSeconds.text = Helpers.SecondsToSS(secondsLeft);
                        _timerSeconds.color = Helpers.SecondsToSS(secondsLeft) == "00" && Helpers.SecondsToMM(secondsLeft) == "00" && Helpers.SecondsToHH(secondsLeft) == "00" ? darkColor : lightColor;
                    }
                }
            }
        }
        else
        {
            // The button-active check makes CheckEvents run once when the event ends instead of
            // every frame.
            if (GameManager.instance.GUI.normalMode.eventButton.gameObject.activeSelf)
            {
                GameManager.instance.GUI.normalMode.eventButton.gameObject.SetActive(false);
                UFOGenerator.CheckEvents();
            }

            // Closes immediately, even during a send, because no event is active any more.
            if (gameObject.activeSelf && !IsClosing)
            {
                closeWindow(true);
            }
        }  
    }

    /// <summary>
    /// Places the load panel above a clicked box and fills it with the item name, owned/required
    /// count and the money and exp payout for loading it.
    /// </summary>
    private void PositionLoadPanel(GameObject box)
    {
        if (_holdAll)
        {
            return;
        }
        _loadPanelParent = box;
        
        // GetLocalCorners returns bottom-left, top-left, top-right and bottom-right; the midpoint
        // of corners 1 and 2 gives the top-center of the box.
        Vector3[] localCorners = new Vector3[4];
        box.transform.GetComponent<RectTransform>().GetLocalCorners(localCorners);

        Vector3 localPoint = new Vector3((localCorners[1].x + localCorners[2].x) / 2, localCorners[1].y, localCorners[0].z);
        
        // The box-local point is offset by the box's localPosition into its parent's space, then
        // converted into this window's space for the panel.
        _loadPanel.transform.localPosition = Helpers.ConvertLocalGUIPointInObjectToOtherObject(box.transform.parent, localPoint + box.transform.localPosition, gameObject);

        // Owned count here always uses the player's own farm, unlike the shelf count colors, which
        // use atFriendsFarm.
        _loadPanel.transform.Find("Header/BlueTop/Text").GetComponent<Text>().text = GameConfiguration.GetTranslation(GameConfiguration.GetItem(_loadPanelBox.item_id).name) + " " + GameManager.instance.gameState.getItemCount(_loadPanelBox.item_id, false) + "/" + _loadPanelBox.item_count;
        // Payout scales with box size; ufo_money 5 with item_count 4 shows 20.
        _loadPanel.transform.Find("Reward/Reward1/TextCount").GetComponent<Text>().text = (GameConfiguration.GetItem(_loadPanelBox.item_id).ufo_money * _loadPanelBox.item_count).ToString();
        _loadPanel.transform.Find("Reward/Reward2/TextCount").GetComponent<Text>().text = (GameConfiguration.GetItem(_loadPanelBox.item_id).ufo_exp * _loadPanelBox.item_count).ToString();

        _loadPanel.SetActive(true);
        GameManager.instance.TutorialEngine.Process();
    }

    /// <summary>
    /// Buys the box chosen in the load panel; every state change happens only inside TryToBuy's
    /// success callback, so a failed purchase leaves everything untouched.
    /// </summary>
    public void LoadBox()
    {
        if (_holdAll)
        {
            return;
        }
        
        GameManager.instance.gameState.TryToBuy(new List<UserUfoCost> { _loadPanelBox }, "EventWindow", "0", () =>
        {
            // The box loses its click handler and is marked fully loaded, so it can't be loaded
            // twice.
            _loadPanelParent.GetComponent<Button>().onClick.RemoveAllListeners();
            _loadPanelBox.item_count_loaded = _loadPanelBox.item_count;
            
            // Loading pays exp and money equal to the load panel's figures, and adds them on
            // atFriendsFarm.
            var addedItems = new List<UserItem>
            {
                new UserItem(ItemConfiguration.ITEM_EXP, GameConfiguration.GetItem(_loadPanelBox.item_id).ufo_exp * _loadPanelBox.item_count),
                new UserItem(ItemConfiguration.ITEM_MONEY, GameConfiguration.GetItem(_loadPanelBox.item_id).ufo_money * _loadPanelBox.item_count)
            };
            
            GameManager.instance.gameState.AddItems(addedItems, "EventWindow", 0, GameManager.instance.atFriendsFarm);
            FlyingIcon.AnimateIcons(addedItems, _loadPanelParent.transform);

            // Merges the payout into the event's total_earned: the amount is added to every entry
            // with a matching item_id, and a new entry is appended only when none matches.
            foreach (var user_item in addedItems)
            {
                bool itemFounded = false;
                for (int i = 0; i < _currentEvent.total_earned.Count; i++)
                {
                    if (_currentEvent.total_earned[i].item_id == user_item.item_id)
                    {
                        _currentEvent.total_earned[i].item_count += user_item.item_count;
                        itemFounded = true;
                    }
                }
                if (!itemFounded)
                {
                    _currentEvent.total_earned.Add(new ItemWithCount()
                    {
                        item_id = user_item.item_id,
                        item_count = user_item.item_count
                    });
                }
            }
                
            _loadPanelParent.transform.parent.Find("Ok1").gameObject.SetActive(true);
            _loadPanelParent.transform.Find("Count").gameObject.SetActive(false);
            _loadPanelParent.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

            // The line indicator updates first for the loaded line; RedrawBoxes and UpdateRewards
            // then redraw all shelves and tiers from state.
            SwitchIndicator(_shelvesIndicators[_loadPanelBox.index], IsLineLoaded(_currentUfo, _loadPanelBox.index));

            RedrawBoxes();
            UpdateRewards();

            _loadPanel.SetActive(false);
        }, true, GameManager.instance.atFriendsFarm, false, "rewardedVideo");
    }

    /// <summary>
    /// Shows IndicatorFull when state is true and Indicator otherwise, so exactly one of the two
    /// children is visible.
    /// </summary>
    private static void SwitchIndicator(GameObject indicator, bool state)
    {
        if (state)
        {
            indicator.transform.Find("Indicator").gameObject.SetActive(false);
            indicator.transform.Find("IndicatorFull").gameObject.SetActive(true);
        }
        else
        {
            indicator.transform.Find("Indicator").gameObject.SetActive(true);
            indicator.transform.Find("IndicatorFull").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Index is 1-based (Shelf1..Shelf3); exactly 2 boxes per line uses the ItemPlace2 layout, and
    /// any other count uses ItemPlace.
    /// </summary>
    private GameObject GetShelfObject(int boxesCount, int index)
    {
        if (boxesCount != 2)
        {
            return transform.Find("ItemPlaceMask/ItemPlace/Shelf" + index).gameObject;
        }
        else
        {
            return transform.Find("ItemPlaceMask/ItemPlace2/Shelf" + index).gameObject;
        }
    }

    private int GetUfoBoxesCount(UserUfo ufo)
    {
        return ufo.cost.Count(cost => cost.index == 0);
    }

    /// <summary>
    /// True when every cost in the line is fully loaded; a line with no cost entries counts as
    /// loaded because All is true on an empty sequence.
    /// </summary>
    private bool IsLineLoaded(UserUfo ufo, int index)
    {
        return ufo.cost.Where(cost => cost.index == index).All(cost => cost.item_count_loaded == cost.item_count && cost.index == index);
    }

    private bool IsLineByCountLoaded(UserUfo ufo, int index)
    {
        int loadedLines = 0;
        for (int i = 0; i < 3; i++)
        {
            if (IsLineLoaded(ufo, i))
            {
                loadedLines++;
            }
        }

        return loadedLines >= index + 1;
    }

    /// <summary>
    /// Same count as IsLineByCountLoaded but true only for the one tier equal to the count: with 2
    /// loaded lines, only index 1 returns true.
    /// </summary>
    private bool IsLineByIndexLoaded(UserUfo ufo, int index)
    {
        int loadedLines = 0;
        for (int i = 0; i < 3; i++)
        {
            if (IsLineLoaded(ufo, i))
            {
                loadedLines++;
            }
        }

        return loadedLines == index + 1;
    }

    /// <summary>
    /// Opens the event info window unless a send is in progress.
    /// </summary>
    public void InfoClick()
    {
        if (_holdAll)
        {
            return;
        }
        GameManager.instance.GUI.showWindow("EventInfoWindow");
    }

    /// <summary>
    /// Sends right away when any line has at least one loaded box or when no prompt is wanted.
    /// Otherwise it asks for confirmation first, and the confirmation window calls SendEventJob as
    /// its callback.
    /// </summary>
    public void SendUfo(bool withoutPrompt = false)
    {
        bool hasLoadedBox = false;

        for (int i = 0; i < 3; i++)
        {
            if (_currentUfo.cost.Where(cost => cost.index == i).Any(cost => cost.item_count_loaded == cost.item_count && cost.index == i))
            {
                hasLoadedBox = true;
            }
        }

        if (!hasLoadedBox && !withoutPrompt)
        {
            GameManager.instance.GUI.showWindow("ExitWindow", new List<string>() { LanguageManager.Instance.GetTextValue("event_alert_text"), LanguageManager.Instance.GetTextValue("event_alert_button_ok"), LanguageManager.Instance.GetTextValue("event_alert_button_cancel") }, SendEventJob);
        }
        else
        {
            SendEventJob();
        }

    }

    /// <summary>
    /// Finishes the current UFO now and starts the send animation. The early return and _holdAll
    /// stop a second send from starting while one is running.
    /// </summary>
    private void SendEventJob()
    {
        if (_holdAll)
        {
            return;
        }
        _holdAll = true;

        _incWaitTimeButton.gameObject.SetActive(false);

        // The UFO count is read before CheckEvents runs and is later used as the child index of
        // this UFO's slot in _ufosContainer.
        int loadedUfosNumber = _currentEvent.ufos.Count;
        int boxesCount = GetUfoBoxesCount(_currentUfo);
        // Finish moves to now and cooldown to now plus UfoFlyTime; when the event already holds
        // UfoCount UFOs, its end_time also moves to now.
        _currentUfo.finish_time = Helpers.GetCurrentTime();
        _currentUfo.cooldown_end_time = _currentUfo.finish_time + (int) UFOGenerator.UfoFlyTime;
        
        if (_currentEvent.ufos.Count >= UFOGenerator.UfoCount)
        {
            _currentEvent.end_time = _currentUfo.finish_time;
        }
        
        UFOGenerator.CheckEvents();
        
        GameManager.instance.GUI.UpdateIndicators();

        GameObject ufoObj = _ufosContainer.transform.GetChild(loadedUfosNumber).gameObject;

        // The slot shows the final result with the same full/none/partial rule as Init; only a
        // fully loaded UFO counts toward the SEND_OK_1_UFO achievement.
        if (_currentUfo.cost.All(cost => cost.item_count == cost.item_count_loaded))
        {
            ufoObj.transform.Find("UfoNext").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoOk").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(true);
            ufoObj.transform.Find("UfoFail").gameObject.SetActive(false);
            GameManager.instance.gameState.achievementCounter.IncrementAchievement(Achievement.SEND_OK_1_UFO, 1);
        }
        else if (_currentUfo.cost.All(cost => cost.item_count != cost.item_count_loaded))
        {
            ufoObj.transform.Find("UfoNext").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoOk").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoFail").gameObject.SetActive(true);
        }
        else
        {
            ufoObj.transform.Find("UfoNext").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoOk").gameObject.SetActive(true);
            ufoObj.transform.Find("UfoOkFull").gameObject.SetActive(false);
            ufoObj.transform.Find("UfoFail").gameObject.SetActive(false);
        }
        
        transform.Find("GreenButton").gameObject.SetActive(false);

        _raysToAnimate = new List<GameObject>();
        // Unloaded places are hidden, and each shelf with at least one loaded box is queued for a
        // ray animation in line order.
        for (int i = 0; i < 3; i++)
        {
            GameObject shelf = GetShelfObject(boxesCount, i + 1);

            List<UserUfoCost> boxes = _currentUfo.cost.Where(cost => cost.index == i).ToList();

            for (int j = 0; j < boxesCount; j++)
            {
                shelf.transform.Find("Place" + (j + 1)).gameObject.SetActive(boxes[j].item_count == boxes[j].item_count_loaded);
            }

            if (boxes.Any(box => box.item_count_loaded == box.item_count))
            {
                _raysToAnimate.Add(shelf);
            }
        }

        // The order timer is frozen at zero in the dimmed color because the order has just ended.
        Color darkColor;
        ColorUtility.TryParseHtmlString("#00719978", out darkColor);
        _timerHours.text = Helpers.SecondsToHH(0);
        _timerHours.color = darkColor;
        _timerMinutes.text = Helpers.SecondsToMM(0);
        _timerMinutes.color = darkColor;
        _timerSeconds.text = Helpers.SecondsToSS(0);
        _timerSeconds.color = darkColor;

        // The first ray plays immediately and the coroutine plays the rest. With no loaded box,
        // the send is counted, the UFO is marked reward_taken and the window closes at once.
        if (_raysToAnimate.Count > 0)
        {
            _raysToAnimate[0].GetComponent<Animator>().Play("EventRayUfo");
            _raysToAnimate.RemoveAt(0);
            StartCoroutine("closeAfterRays");
        }
        else
        {
            GameManager.instance.gameState.UFOsSkipped = 0;
            GameManager.instance.gameState.UFOsSent++;
            _currentUfo.reward_taken = true;
            _holdAll = false;
            closeWindow(true);
        }
    }

    /// <summary>
    /// Plays the queued rays 2 seconds apart, then pays out each reached reward tier, waits for the
    /// icon animations, releases _holdAll and closes the window.
    /// </summary>
    IEnumerator closeAfterRays()
    {
        yield return new WaitForSeconds(2f);

        while (_raysToAnimate.Count > 0)
        {
            _raysToAnimate[0].GetComponent<Animator>().Play("EventRayUfo");
            _raysToAnimate.RemoveAt(0);
            yield return new WaitForSeconds(2f);
        }

        // Ends as the highest reached tier, which is the loaded line count minus one. With 2 lines
        // loaded it is 1, so tiers 0 and 1 are paid; it stays -1 when no whole line is loaded.
        int maxLineLoaded = -1;
        for (int i = 0; i < 3; i++)
        {
            if (IsLineByCountLoaded(_currentUfo, i))
            {
                maxLineLoaded = i;
            }
        }

        // The send is counted, the skip counter resets and reward_taken is set before any items
        // are granted.
        GameManager.instance.gameState.UFOsSkipped = 0;
        GameManager.instance.gameState.UFOsSent++;
        _currentUfo.reward_taken = true;
        if (maxLineLoaded != -1)
        {
            Debug.Log("Max line loaded "+maxLineLoaded);
            for (int i = 0; i <= maxLineLoaded; i++)
            {
                var reward = _currentUfo.result.Where(res => res.index == i).ToList();
                // When all three lines are loaded, a random bonus is added to the last (mystery)
                // tier's payout only.
                if (i == 2)
                {
                    reward.AddRange(UFOGenerator.GenerateRandomReward());
                }
                
                GameManager.instance.gameState.AddItems(reward, "EventWindow", 0, false);

                // Each tier's fly-out starts 0.5 seconds after the previous one.
                StartCoroutine(AnimateTakeReward(reward, _rewards[i], delay: i * 0.5f));
                
                foreach (var item in reward)
                {
                    bool itemFounded = false;
                    for (int j = 0; j < _currentEvent.total_earned.Count; j++)
                    {
                        if (_currentEvent.total_earned[j].item_id == item.item_id)
                        {
                            _currentEvent.total_earned[j].item_count += item.item_count;
                            itemFounded = true;
                        }
                    }
                    if (!itemFounded)
                    {
                        _currentEvent.total_earned.Add(new ItemWithCount()
                        {
                            item_id = item.item_id,
                            item_count = item.item_count
                        });
                    }
                }
            }
            // Waits until the last tier's animation has had time to play; with maxLineLoaded 2
            // that is 1.5 + 1.0 = 2.5 seconds.
            yield return new WaitForSeconds(1.5f + 0.5f * maxLineLoaded);
            _holdAll = false;

            // ufoSended is raised only while the event still has fewer than UfoCount UFOs.
            if (_currentEvent.ufos.Count < UFOGenerator.UfoCount)
            {
                GameManager.instance.ufoSended = true;
            }
            
            closeWindow(true);
        }
        else
        {
            _holdAll = false;
            closeWindow(true);
        }
    }

    /// <summary>
    /// After the delay, hides the tier's panel and flies its reward icons out from the panel's
    /// position.
    /// </summary>
    IEnumerator AnimateTakeReward(List<UserUfoReward> reward, GameObject rewardGameObject, float delay)
    {
        yield return new WaitForSeconds(delay);
        rewardGameObject.SetActive(false);
        FlyingIcon.AnimateIcons(reward, rewardGameObject.transform);
    }

    /// <summary>
    /// Paid speed-up for the waiting phase. The price comes from the cooldown seconds left when
    /// tapped; on a successful purchase the cooldown ends now and the last UFO is rescheduled to
    /// start now, the same way as the ad path's "cooldown over" case.
    /// </summary>
    public void SpeedUpUfo()
    {
        int curTime = Helpers.GetCurrentTime();
        int secondsLeft = _currentUfo.cooldown_end_time - curTime;

        GameManager.instance.gameState.TryToBuy(new List<ItemWithCount>(){new ItemWithCount() { item_id = 3, item_count = Helpers.GetSpeedUpCost(secondsLeft) }}, "SpeedUp", "EventWindow", () =>
        {
            _currentUfo.cooldown_end_time = Helpers.GetCurrentTime();

            _currentEvent.ufos.Last().start_time = Helpers.GetCurrentTime();
            _currentEvent.ufos.Last().finish_time = _currentEvent.ufos.Last().start_time +
                                                    (int) UFOGenerator.UfoStayTime;
            _currentEvent.ufos.Last().cooldown_end_time = _currentEvent.ufos.Last().finish_time +
                                                          (int) UFOGenerator.UfoFlyTime;
            if (_currentEvent.ufos.Count >= UFOGenerator.UfoCount)
            {
                _currentEvent.end_time = _currentEvent.ufos.Last().finish_time;
            }

            // _currentUfo switches to the newly scheduled UFO before closing, so CheckUFOs follows
            // the new order.
            _currentUfo = _currentEvent.ufos.Last();
            GameManager.instance.GUI.UpdateIndicators();
            closeWindow(true);
        }, true, false, false, "rewardedVideo");
    }
}
