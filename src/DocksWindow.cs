 /*
  * Runs the dock screen, where up to three ships each cycle through loading orders, a timed
  * voyage, arrival with rewards and unloading. Init reads the boat list from the game state, sets
  * each ship's animation, timer, speed-up buttons and box contents, and hides ships whose slot has
  * no boat. Update then counts down voyages every frame and turns an away ship into an arriving
  * one when its finish time passes. Clicking an order box calls PositionLoadPanel, which stores
  * the chosen boat and box in fields that LoadBox and RequestHelp later read, so those two only
  * work after a box has been picked. Filling every box dispatches the ship through
  * CheckBoatForDispatch, and CollectBoxes pays out the rewards and swaps in the next boat.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DocksWindow : Window
{
    /// <summary>
    /// Per-ship states kept in _shipStates; a ship moves LOAD -&gt; DISPATCHING -&gt; AWAY -&gt;
    /// ARRIVING and back to LOAD when its boxes are collected.
    /// </summary>
    private const int SHIP_STATE_LOAD = 0;
    private const int SHIP_STATE_DISPATCHING = 1;
    private const int SHIP_STATE_AWAY = 2;
    private const int SHIP_STATE_ARRIVING = 3;
    /// <summary>
    /// The three ship lists and _shipStates are all indexed by UserBoat.index, so slot 0 holds the
    /// boat with index 0, and so on.
    /// </summary>
    List<GameObject> _ships;
    List<GameObject> _speedUpShipButtons;
    List<GameObject> _speedUpAdShipButtons;
    List<int> _shipStates;
    GameObject _loadPanel;
    UserBoat _loadPanelUserBoat;
    /// <summary>
    /// Stays -1 until PositionLoadPanel picks a box; LoadBox and RequestHelp index cost with it.
    /// </summary>
    int _loadPanelBoxIndex = -1;

    /// <summary>
    /// Ad placement name passed to AdsHelpers when checking for and playing the speed-up video.
    /// </summary>
    public override string Placement => "boatAcceleration";

    /// <summary>
    /// Looks up each child by a fixed hierarchy path; Transform.Find returns null for a missing
    /// path, so renaming any of these objects makes the .gameObject access throw here.
    /// </summary>
    void Awake() {
        _ships = new List<GameObject> { transform.Find("Mask/Ship1").gameObject,
                                        transform.Find("Mask/Ship2").gameObject,
                                        transform.Find("Mask/Ship3").gameObject };
        _shipStates = new List<int> { SHIP_STATE_LOAD, SHIP_STATE_LOAD, SHIP_STATE_LOAD };
        _speedUpShipButtons = new List<GameObject> { transform.Find("SpeedUp1/GreenButton").gameObject,
                                                     transform.Find("SpeedUp2/GreenButton").gameObject,
                                                     transform.Find("SpeedUp3/GreenButton").gameObject };
        _speedUpAdShipButtons = new List<GameObject> { transform.Find("SpeedUp1/GreenButtonAd").gameObject,
                                                       transform.Find("SpeedUp2/GreenButtonAd").gameObject,
                                                       transform.Find("SpeedUp3/GreenButtonAd").gameObject
        };
        // Both kinds of speed-up button start hidden; Init and Update show them only for ships
        // that are away.
        foreach(var go in _speedUpShipButtons) {
            go.SetActive(false);
        }
        foreach(var go in _speedUpAdShipButtons) {
            go.SetActive(false);
        }
        _loadPanel = transform.Find("LoadPanel").gameObject;
    }

    void Update() {
        // && binds tighter than ||, so the panel closes on its own once Tutorial_18 is done on the
        // player's own farm, or Tutorial_24 is done at a friend's farm; before that the tutorial
        // keeps it open.
        if(_loadPanel.activeSelf) {
            if(!GameManager.instance.atFriendsFarm && GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_18") ||
               GameManager.instance.atFriendsFarm && GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_24")) {
                // A null selection means the click hit nothing selectable, so it also closes the
                // panel; clicks inside a ship box or the panel itself keep it open.
                if(EventSystem.current.currentSelectedGameObject == null || (EventSystem.current.currentSelectedGameObject != null
                   && !Helpers.HasParentWithNameWhichContains(EventSystem.current.currentSelectedGameObject, "ShipBox", true)
                   && !Helpers.HasParentWithNameWhichContains(EventSystem.current.currentSelectedGameObject, "LoadPanel", true))) {
                    _loadPanel.SetActive(false);
                }
            }
        }
        // Compared with the boats' start_time and finish_time, and the difference is shown as the
        // remaining time.
        var time = Helpers.GetCurrentTime();
        foreach(UserBoat userBoat in GameManager.instance.gameState.boatsHolder.list) {
            // A start_time of zero means the boat has not been sent yet and is still taking
            // orders, so it needs no per-frame work.
            if(userBoat.start_time > 0) {
                // Only ships marked DISPATCHING or AWAY whose voyage has time left get their
                // countdown refreshed here.
                if(time < userBoat.finish_time && (_shipStates[userBoat.index] == SHIP_STATE_DISPATCHING || _shipStates[userBoat.index] == SHIP_STATE_AWAY)) {
                    var timer = _ships[userBoat.index].transform.Find("Timer").gameObject;
                    timer.transform.Find("Timer").GetComponent<Text>().text = Helpers.SecondsToHHMMSS(userBoat.finish_time - time);
                    // The state change and the speed-up buttons are handled only while the Timer
                    // child is already active; a DISPATCHING ship whose Timer is still inactive
                    // keeps its state and shows no buttons until then.
                    if(timer.activeSelf) {
                        _shipStates[userBoat.index] = SHIP_STATE_AWAY;
                        timer.SetActive(true);
                        _speedUpShipButtons[userBoat.index].transform.Find("Count").GetComponent<Text>().text = Helpers.GetSpeedUpCost(userBoat.finish_time - time).ToString();
                        _speedUpShipButtons[userBoat.index].SetActive(!GameManager.instance.atFriendsFarm);
                        LayoutRebuilder.ForceRebuildLayoutImmediate(_speedUpShipButtons[userBoat.index].transform.Find("Count") as RectTransform);
                        LayoutRebuilder.ForceRebuildLayoutImmediate(_speedUpShipButtons[userBoat.index].transform as RectTransform);
                        // The ad button appears only on the player's own farm and only while a
                        // video is available for this placement.
                        if(AdsHelpers.HasVideoToPlay(Placement, false, true) && !GameManager.instance.atFriendsFarm) {
                            _speedUpAdShipButtons[userBoat.index].SetActive(true);
                            // The reward is converted to whole minutes for the label and rounded
                            // down, so 900 gives "-15m" and 90 gives 1.5 floored to "-1m".
                            var speedUpTime = Mathf.FloorToInt(Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward")) / 60f);
                            _speedUpAdShipButtons[userBoat.index].transform.Find("Timer/Text").GetComponent<Text>().text = $"-{speedUpTime}m";
                            // This block runs every frame, so old listeners are cleared first;
                            // otherwise they would pile up and one click would play several
                            // videos.
                            _speedUpAdShipButtons[userBoat.index].GetComponent<Button>().onClick.RemoveAllListeners();
                            _speedUpAdShipButtons[userBoat.index].GetComponent<Button>().onClick.AddListener(() => AdsHelpers.PlayVideo(Placement, (() => {
                                // The reward is subtracted from this boat's finish_time, and
                                // calling Update straight away refreshes the countdown or, if the
                                // new finish time has already passed, runs the arrival branch
                                // below.
                                userBoat.finish_time -= Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward"));
                                AdsHelpers.AfterReward();
                                Update();
                            })));
                        }
                        else {
                            _speedUpAdShipButtons[userBoat.index].SetActive(false);
                        }
                        GameManager.instance.TutorialEngine.Process();
                    }
                }
                else {
                    // Only an AWAY ship moves to ARRIVING here, so a ship that is already arriving
                    // or still loading is left alone once its time is up.
                    if(_shipStates[userBoat.index] == SHIP_STATE_AWAY) {
                        // A reward is generated only if the boat has none, so it is not replaced
                        // when CheckBoatsForDelivery or SpeedUpShip already made one.
                        if(userBoat.result.Count == 0) {
                            BoatsGenerator.GenerateBoatReward(userBoat);
                        }
                        _shipStates[userBoat.index] = SHIP_STATE_ARRIVING;
                        _ships[userBoat.index].GetComponent<Animator>().Play("Ship" + (userBoat.index + 1) + "_arrive");
                        _speedUpShipButtons[userBoat.index].SetActive(false);
                        _speedUpAdShipButtons[userBoat.index].SetActive(false);
                        // Takes the first berth building of the location; the game state must hold
                        // at least one, or the [0] index throws.
                        GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].GetComponent<DockBuilding>().ChangeBoatState(userBoat.index);
                        FillResultBoxes(_ships[userBoat.index], userBoat);
                        GameManager.instance.GUI.UpdateIndicators();
                        GameManager.instance.TutorialEngine.Process();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds every ship from the saved boat list each time the window opens, since voyages may
    /// have finished while it was closed.
    /// </summary>
    public override void Init(object payload, Action callback) {
        base.Init(payload, callback);
        SoundPlayer.instance.PlayBoat();
        // One-based slot numbers; each boat removes its own slot and the ones left over are
        // hidden. With boats at indices 0 and 1 the list ends as {3}, so _ships[2] is hidden. Boat
        // indices are expected to be unique and within 0 to 2.
        List<int> openedBoats = new List<int>() { 1, 2, 3 };
        var time = Helpers.GetCurrentTime();
        for(var i = 0; i < GameManager.instance.gameState.boatsHolder.list.Count; i++) {
            var userBoat = GameManager.instance.gameState.boatsHolder.list[i];
            _ships[userBoat.index].SetActive(true);
            if(userBoat.start_time > 0) {
                if(time < userBoat.finish_time) {
                    // A ship still at sea goes straight to AWAY, skipping DISPATCHING, and its
                    // Timer is switched on so that Update keeps refreshing it.
                    _ships[userBoat.index].GetComponent<Animator>().Play("Ship" + (userBoat.index + 1) + "_timer");
                    _shipStates[userBoat.index] = SHIP_STATE_AWAY;
                    var timer = _ships[userBoat.index].transform.Find("Timer").gameObject;
                    timer.transform.Find("Timer").GetComponent<Text>().text = Helpers.SecondsToHHMMSS(userBoat.finish_time - time);
                    timer.SetActive(true);
                    _speedUpShipButtons[userBoat.index].transform.Find("Count").GetComponent<Text>().text = Helpers.GetSpeedUpCost(userBoat.finish_time - time).ToString();
                    _speedUpShipButtons[userBoat.index].SetActive(!GameManager.instance.atFriendsFarm);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_speedUpShipButtons[userBoat.index].transform.Find("Count") as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(_speedUpShipButtons[userBoat.index].transform as RectTransform);
                    if(AdsHelpers.HasVideoToPlay(Placement, false, true) && !GameManager.instance.atFriendsFarm) {
                        _speedUpAdShipButtons[userBoat.index].SetActive(true);
                        Int32 speedUpTime = Mathf.FloorToInt(Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward")) / 60f);
                        _speedUpAdShipButtons[userBoat.index].transform.Find("Timer/Text").GetComponent<Text>().text = $"-{speedUpTime}m";
                        _speedUpAdShipButtons[userBoat.index].GetComponent<Button>().onClick.RemoveAllListeners();
                        _speedUpAdShipButtons[userBoat.index].GetComponent<Button>().onClick.AddListener(() => AdsHelpers.PlayVideo(Placement, (() => {
                            userBoat.finish_time -= Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward"));
                            AdsHelpers.AfterReward();
                            Update();
                        })));
                    }
                    else {
                        _speedUpAdShipButtons[userBoat.index].SetActive(false);
                    }
                }
                else {
                    // A voyage that ended while the window was closed gets its reward now, if it
                    // has none, and is shown as arrived.
                    if(userBoat.result.Count == 0) {
                        BoatsGenerator.GenerateBoatReward(userBoat);
                    }
                    _shipStates[userBoat.index] = SHIP_STATE_ARRIVING;
                    _speedUpShipButtons[userBoat.index].SetActive(false);
                    _speedUpAdShipButtons[userBoat.index].SetActive(false);
                    // A normalized time of 1 jumps to the end of the arrive clip, so the ship
                    // appears already docked instead of sailing in again.
                    _ships[userBoat.index].GetComponent<Animator>().Play("Ship" + (userBoat.index + 1) + "_arrive", 0, 1);
                    FillResultBoxes(_ships[userBoat.index], userBoat);
                }
            }
            else {
                // The order clip is likewise shown at its end, so a loading ship appears at rest
                // with its boxes visible.
                _ships[userBoat.index].GetComponent<Animator>().Play("Ship" + (userBoat.index + 1) + "_order", 0, 1);
                _shipStates[userBoat.index] = SHIP_STATE_LOAD;
                _speedUpShipButtons[userBoat.index].SetActive(false);
                _speedUpAdShipButtons[userBoat.index].SetActive(false);
                FillOrderBoxes(_ships[userBoat.index], userBoat);
            }
            openedBoats.RemoveAt(openedBoats.IndexOf(userBoat.index + 1));
        }
        for(var i = 0; i < openedBoats.Count; i++) {
            _ships[openedBoats[i] - 1].SetActive(false);
        }
        // The buy and restriction controls depend only on BoughtBoats and the player's level, so
        // they are drawn once the ships are set.
        DrawBuyBoatControls();
    }

    /// <summary>
    /// Fills one ship's order boxes and wires their clicks; LoadBox and doCollectBoxesJob call it
    /// again, so every box is reset on each call.
    /// </summary>
    void FillOrderBoxes(GameObject ship, UserBoat userBoat) {
        // A ship has box groups named BoxesX3 to BoxesX5; the group matching the number of cost
        // entries is shown and the others hidden. A cost count outside 3 to 5 makes Find return
        // null and this line throw.
        var controlObject = ship.transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + userBoat.cost.Count).gameObject;
        controlObject.SetActive(true);
        for(var i = 3; i <= 5; i++) {
            if(ship.transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + i).gameObject != controlObject) {
                ship.transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + i).gameObject.SetActive(false);
            }
        }
        for(int i = 0; i < userBoat.cost.Count; i++) {
            var userBoatCost = userBoat.cost[i];
            // The help record for this boat and box, taken from the player's own requests first
            // and then from help received, or null if there is none.
            var helpObject = getBoxHelpRequest(userBoat.id, i);
            var box = controlObject.transform.Find("ShipBox" + (i + 1)).gameObject;
            // Clicks are cleared first so that repeated calls do not add a second handler to the
            // same box.
            box.GetComponent<Button>().onClick.RemoveAllListeners();
            // Another user has filled this box through a help request, so the box shows that
            // friend's avatar instead of the item.
            if(helpObject != null && helpObject["out_user_id"].i > 0 && helpObject["out_user_id"].i != GameManager.instance.saveHolder.UserDBId) {
                box.transform.Find("BoxClosed").gameObject.SetActive(false);
                box.transform.Find("BoxFriendClosed").gameObject.SetActive(true);
                if(userBoatCost.item_count > 0) {
                    // With the goods already delivered, the tap clip is jumped to its end and
                    // frozen at speed 0, and the check mark replaces the ticket.
                    box.transform.Find("BoxFriendClosed").GetComponent<Animator>().Play("ShipBox_Help-tap", -1, 1);
                    box.transform.Find("BoxFriendClosed").GetComponent<Animator>().speed = 0;
                    box.transform.Find("BoxFriendClosed/Avatar/Ticket").gameObject.SetActive(false);
                    box.transform.Find("BoxFriendClosed/Avatar/Check").gameObject.SetActive(true);
                    SocialHelpers.SetUserpic(helpObject, box.transform.Find("BoxFriendClosed/Avatar").gameObject, new Dictionary<string, List<GameObject>>());
                }
                else {
                    box.transform.Find("BoxFriendClosed").gameObject.SetActive(true);
                    box.transform.Find("BoxFriendClosed").GetComponent<Animator>().Play("ShipBox_Help-idle");
                    SocialHelpers.SetUserpic(helpObject, box.transform.Find("BoxFriendClosed/Avatar").gameObject, new Dictionary<string, List<GameObject>>());
                    // Copies the loop variable, since a lambda that captured i directly would see
                    // its final value, cost.Count, in every handler.
                    var boxIndex = i;
                    // Accepting a friend's help counts the box as filled without spending items:
                    // the record is marked accepted locally, the server is told, and the boat is
                    // checked for dispatch.
                    box.GetComponent<Button>().onClick.AddListener(() => {
                        helpObject.SetField("accepted", 1);
                        GameManager.instance.ServerActions.AcceptHelp(helpObject["id"].i.ToString(), "boat", userBoat.id.ToString(), boxIndex.ToString(), downloadHandler => { });
                        GameManager.instance.GUI.ShowAnimTextMessage(box.transform.position, LanguageManager.Instance.GetTextValue("dock_hint_ticket_sent"));
                        box.GetComponent<Button>().onClick.RemoveAllListeners();
                        box.transform.Find("BoxFriendClosed").GetComponent<Animator>().Play("ShipBox_Help-tap");
                        // Making item_count equal need_item_count is what CheckBoatForDispatch
                        // treats as a filled box.
                        userBoatCost.item_count = userBoatCost.need_item_count;
                        userBoat.was_help = 1;
                        CheckBoatForDispatch(userBoat);
                    });
                }
            }
            else {
                // No friend has filled this box; a positive item_count means the player loaded it,
                // so it shows closed.
                if(userBoatCost.item_count > 0) {
                    box.transform.Find("BoxFriendClosed").gameObject.SetActive(false);
                    box.transform.Find("BoxClosed").gameObject.SetActive(true);
                }
                else {
                    box.transform.Find("BoxFriendClosed").gameObject.SetActive(false);
                    box.transform.Find("ShipBoxHelp").gameObject.SetActive(false);
                    box.transform.Find("BoxClosed").gameObject.SetActive(false);
                    // On the player's own farm any help record for this box, such as a pending
                    // request, shows the help marker.
                    if(!GameManager.instance.atFriendsFarm && helpObject != null) {
                        box.transform.Find("ShipBoxHelp").gameObject.SetActive(true);
                    }
                    box.transform.Find("Item").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(userBoatCost.item_id).IconName);
                    box.transform.Find("Item/ItemCounter/Need").GetComponent<Text>().text = userBoatCost.need_item_count.ToString();
                    box.transform.Find("Item/ItemCounter/Have").GetComponent<Text>().text = GameManager.instance.gameState.getItemCount(userBoatCost.item_id, GameManager.instance.atFriendsFarm).ToString();
                    // hasEnough is true when the player holds enough of the item; it colours the Have
                    // counter and shows the ready check image.
                    var hasEnough = userBoatCost.need_item_count <= GameManager.instance.gameState.getItemCount(userBoatCost.item_id, GameManager.instance.atFriendsFarm);
                    box.transform.Find("Item/ItemCounter/Have").GetComponent<Text>().color = hasEnough ? Color.white : Helpers.RedColor();
                    var boxIndex = i;
                    // At a friend's farm a box can only be loaded when that friend asked for help
                    // on it, and the visiting player needs level 7 or higher; below that no click
                    // handler is added.
                    if(GameManager.instance.atFriendsFarm) {
                        var level = GameManager.instance.alwaysMyGameState.getUserLevel();
                        if(level >= 7) {
                            // Matches requests whose id equals the current friendId, for this boat
                            // and box; Where runs at once because of ToList, so the use of i here
                            // needs no copy.
                            var helpRequests = GameManager.instance.friendsHelpRequests.Where(request => request["id"].i.ToString() == GameManager.instance.friendId && request["help_type"].str == "boat" && request["help_id"].i.ToString() == userBoat.id.ToString() && request["help_sub_id"].i.ToString() == i.ToString()).ToList();
                            // Special tutorial case: while visiting friendId "-100" and before
                            // TutorialNeighbourHelped is set, the first box of the ship at index 1
                            // can be loaded even without a request.
                            bool forceHelp = GameManager.instance.friendId == "-100" && !GameManager.instance.alwaysMyGameState.TutorialNeighbourHelped && i == 0 && userBoat.index == 1;
                            if(helpRequests.Count > 0 || forceHelp) {
                                // An out_user_id of 0 means no one has filled the request yet;
                                // once someone has, the box shows closed to later visitors.
                                if(forceHelp || helpRequests.Count > 0 && helpRequests[0]["out_user_id"].i == 0) {
                                    box.transform.Find("ShipBoxHelp").gameObject.SetActive(true);
                                    box.transform.Find("Item/Image").gameObject.SetActive(hasEnough);
                                    box.GetComponent<Button>().onClick.AddListener(() => PositionLoadPanel(box, userBoat, boxIndex));
                                }
                                else {
                                    box.transform.Find("BoxClosed").gameObject.SetActive(true);
                                }
                            }
                            else {
                                box.transform.Find("Item/Image").gameObject.SetActive(false);
                            }
                        }
                    }
                    else {
                        // On the player's own farm every empty box opens the load panel when
                        // clicked, whether or not enough items are held.
                        box.transform.Find("Item/Image").gameObject.SetActive(hasEnough);
                        box.GetComponent<Button>().onClick.AddListener(() => PositionLoadPanel(box, userBoat, boxIndex));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the rewards on the arriving ship's front: there are five item stickers and one bomb
    /// sticker, all hidden first.
    /// </summary>
    void FillResultBoxes(GameObject ship, UserBoat userBoat) {
        var container = ship.transform.Find("ShipFront/Mask/BoxesGroup/Container").gameObject;
        for(var i = 1; i <= 5; i++) {
            container.transform.Find("Sticker" + i).GetComponent<Image>().enabled = false;
            container.transform.Find("Sticker" + i + "/Item").GetComponent<Image>().enabled = false;
        }
        container.transform.Find("StickerBomb").GetComponent<Image>().enabled = false;
        int boxesCount = 0;
        for(var i = 0; i < userBoat.result.Count; i++) {
            var stickerReward = userBoat.result[i];
            // Any of the three mine items only switches on the shared bomb sticker and takes no
            // item slot. For result [wood, pick, stone], wood goes to Sticker1, the bomb sticker
            // is shown, and stone goes to Sticker2. More than five non-mine rewards would look up
            // a missing Sticker6 and throw.
            if(stickerReward.item_id == ItemConfiguration.ITEM_MINE_PICK ||
                stickerReward.item_id == ItemConfiguration.ITEM_MINE_DYNAMITE ||
                stickerReward.item_id == ItemConfiguration.ITEM_MINE_SQUIB) {
                container.transform.Find("StickerBomb").GetComponent<Image>().enabled = true;
            }
            else {
                container.transform.Find("Sticker" + (boxesCount + 1)).GetComponent<Image>().enabled = true;
                container.transform.Find("Sticker" + (boxesCount + 1) + "/Item").GetComponent<Image>().enabled = true;
                container.transform.Find("Sticker" + (boxesCount + 1) + "/Item").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(stickerReward.item_id).IconName);
                boxesCount++;
            }
        }
    }

    /// <summary>
    /// Stores the chosen boat and box for LoadBox and RequestHelp, then places and fills the load
    /// panel for that box.
    /// </summary>
    void PositionLoadPanel(GameObject box, UserBoat userBoat, int boxIndex) {
        _loadPanelUserBoat = userBoat;
        _loadPanelBoxIndex = boxIndex;
        var corners = new Vector3[4];
        box.transform.GetComponent<RectTransform>().GetLocalCorners(corners);
        // Unity returns local corners as bottom-left, top-left, top-right and bottom-right, so x
        // is the centre of the box's top edge and y is taken from the bottom-left corner.
        var localTopCenter = new Vector3((corners[1].x + corners[2].x) / 2, corners[0].y, corners[0].z);
        // The point is moved into the parent's space by the box's localPosition, then converted
        // into this window's space where the panel is placed.
        _loadPanel.transform.localPosition = Helpers.ConvertLocalGUIPointInObjectToOtherObject(box.transform.parent, localTopCenter + box.transform.localPosition, this.gameObject);
        _loadPanel.transform.Find("Header/BlueTop/Text").GetComponent<Text>().text = GameConfiguration.GetTranslation(GameConfiguration.GetItem(userBoat.cost[boxIndex].item_id).name);
        _loadPanel.transform.Find("TextDescription").GetComponent<Text>().text = GameConfiguration.GetTranslation(GameConfiguration.GetItem(userBoat.cost[boxIndex].item_id).description);
        if(!GameManager.instance.atFriendsFarm) {
            // checkBoatHelpRequests looks at every box of the boat, so one request on any box
            // swaps the Help button for the sent notice on all of its boxes.
            bool hasHelpRequest = checkBoatHelpRequests(userBoat);
            _loadPanel.transform.Find("GreenButtonHelp").gameObject.SetActive(!hasHelpRequest);
            _loadPanel.transform.Find("HelpRequestSent").gameObject.SetActive(hasHelpRequest);
        }
        else {
            _loadPanel.transform.Find("GreenButtonHelp").gameObject.SetActive(false);
            _loadPanel.transform.Find("HelpRequestSent").gameObject.SetActive(false);
        }
        // Until Tutorial_25 is completed, neither help control is shown, even on the player's own
        // farm.
        if(!GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_25")) {
            _loadPanel.transform.Find("GreenButtonHelp").gameObject.SetActive(false);
            _loadPanel.transform.Find("HelpRequestSent").gameObject.SetActive(false);
        }
        _loadPanel.SetActive(true);
        // Gives the tutorial a chance to react to the panel opening.
        GameManager.instance.TutorialEngine.Process();
    }

    /// <summary>
    /// True as soon as any box of the boat has a help record; an empty cost list gives false.
    /// </summary>
    bool checkBoatHelpRequests(UserBoat userBoat) {
        for(int boxIndex = 0; boxIndex < userBoat.cost.Count; boxIndex++) {
            var helpRequest = getBoxHelpRequest(userBoat.id, boxIndex);
            if(helpRequest != null) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Matches by boat id. Requests the user sent are checked before help received, and the first
    /// match of each list is used.
    /// </summary>
    JSONObject getBoxHelpRequest(int boatId, int boxIndex) {
        // Besides the boat id, a match needs help_type "boat" and help_sub_id equal to the box
        // index; ids are compared as decimal strings. Both lists are always filtered before either
        // is checked.
        var myHelpRequests = GameManager.instance.myHelpRequests.Where(helpRequest => helpRequest["help_type"].str == "boat" && helpRequest["help_id"].i.ToString() == boatId.ToString() && helpRequest["help_sub_id"].i.ToString() == boxIndex.ToString()).ToList();
        var helpsToMe = GameManager.instance.helpsToMe.Where(helpRequest => helpRequest["help_type"].str == "boat" && helpRequest["help_id"].i.ToString() == boatId.ToString() && helpRequest["help_sub_id"].i.ToString() == boxIndex.ToString()).ToList();
        if(myHelpRequests.Count > 0) {
            return myHelpRequests[0];
        }
        else if(helpsToMe.Count > 0) {
            return helpsToMe[0];
        }
        return null;
    }

    /// <summary>
    /// Needs PositionLoadPanel to have run first, because it reads _loadPanelUserBoat and
    /// _loadPanelBoxIndex.
    /// </summary>
    public void RequestHelp() {
        _loadPanel.SetActive(false);
        // A local record with zero ids and out_user_id 0, so getBoxHelpRequest finds it at once
        // and FillOrderBoxes does not take it for a box filled by a friend.
        var helpRequest = new JSONObject(JSONObject.Type.OBJECT);
        helpRequest.AddField("id", 0);
        helpRequest.AddField("out_user_id", 0);
        helpRequest.AddField("in_user_id", 0);
        helpRequest.AddField("help_type", "boat");
        helpRequest.AddField("help_id", _loadPanelUserBoat.id);
        helpRequest.AddField("help_sub_id", _loadPanelBoxIndex);
        helpRequest.AddField("accepted", 0);
        GameManager.instance.myHelpRequests.Add(helpRequest);
        // The server callback is empty, so the local record keeps id 0.
        GameManager.instance.ServerActions.RequestHelp("boat", _loadPanelUserBoat.id.ToString(), _loadPanelBoxIndex.ToString(), downloadHandler => { });
        // Switches on the help marker of that one box directly, without redrawing the ship.
        _ships[_loadPanelUserBoat.index].transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + _loadPanelUserBoat.cost.Count + "/ShipBox" + (_loadPanelBoxIndex + 1) + "/ShipBoxHelp").gameObject.SetActive(true);
    }

    /// <summary>
    /// Pays need_item_count of the box's item through TryToBuy. The callback reads
    /// _loadPanelUserBoat and _loadPanelBoxIndex when it runs, not when LoadBox was called.
    /// </summary>
    public void LoadBox() {
        _loadPanel.SetActive(false);
        var userBoatCost = _loadPanelUserBoat.cost[_loadPanelBoxIndex];
        // The item count sent is need_item_count, so the whole box is filled in one purchase.
        GameManager.instance.gameState.TryToBuy(new List<UserBoatCost> { new UserBoatCost { item_id = userBoatCost.item_id, item_count = userBoatCost.need_item_count } }, "Boat", _loadPanelUserBoat.id.ToString(), () => {
            List<JSONObject> helpRequests;
            int i;
            // At a friend's farm every matching request is marked as filled by this player, and
            // the server is told through the first one.
            if(GameManager.instance.atFriendsFarm) {
                helpRequests = GameManager.instance.friendsHelpRequests.Where(request => request["id"].i.ToString() == GameManager.instance.friendId && request["help_type"].str == "boat" && request["help_id"].i.ToString() == _loadPanelUserBoat.id.ToString() && request["help_sub_id"].i.ToString() == _loadPanelBoxIndex.ToString()).ToList();
                if(helpRequests.Count > 0) {
                    for(i = 0; i < GameManager.instance.friendsHelpRequests.Count; i++) {
                        if(GameManager.instance.friendsHelpRequests[i]["id"].i.ToString() == GameManager.instance.friendId && GameManager.instance.friendsHelpRequests[i]["help_type"].str == "boat" && GameManager.instance.friendsHelpRequests[i]["help_id"].i.ToString() == _loadPanelUserBoat.id.ToString() && GameManager.instance.friendsHelpRequests[i]["help_sub_id"].i.ToString() == _loadPanelBoxIndex.ToString())
                            GameManager.instance.friendsHelpRequests[i].SetField("out_user_id", GameManager.instance.saveHolder.UserDBId);
                    }
                    GameManager.instance.ServerActions.HelpUser(helpRequests[0]["id"].i.ToString(), "boat", _loadPanelUserBoat.id.ToString(), _loadPanelBoxIndex.ToString(), downloadHandler => { });
                }
                // Finishing the tutorial neighbour's box sets TutorialNeighbourHelped, which ends
                // the forceHelp case in FillOrderBoxes, and closes the window.
                if(GameManager.instance.friendId == "-100") {
                    GameManager.instance.alwaysMyGameState.TutorialNeighbourHelped = true;
                    closeWindow(false);
                }
            }
            else {
                // On the player's own farm, filling a box by hand withdraws its help record both
                // on the server and in the two local lists, so the help marker disappears.
                var helpRequest = getBoxHelpRequest(_loadPanelUserBoat.id, _loadPanelBoxIndex);
                if(helpRequest != null) {
                    GameManager.instance.ServerActions.RemoveHelp(helpRequest["id"].i.ToString(), "boat", _loadPanelUserBoat.id.ToString(), _loadPanelBoxIndex.ToString(), downloadHandler => { });
                    GameManager.instance.myHelpRequests.RemoveAll(request => request["help_type"].str == "boat" && request["help_id"].i.ToString() == _loadPanelUserBoat.id.ToString() && request["help_sub_id"].i.ToString() == _loadPanelBoxIndex.ToString());
                    GameManager.instance.helpsToMe.RemoveAll(request => request["help_type"].str == "boat" && request["help_id"].i.ToString() == _loadPanelUserBoat.id.ToString() && request["help_sub_id"].i.ToString() == _loadPanelBoxIndex.ToString());
                }
            }
            _ships[_loadPanelUserBoat.index].transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + _loadPanelUserBoat.cost.Count + "/ShipBox" + (_loadPanelBoxIndex + 1) + "/BoxClosed").gameObject.SetActive(true);
            _ships[_loadPanelUserBoat.index].transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + _loadPanelUserBoat.cost.Count + "/ShipBox" + (_loadPanelBoxIndex + 1)).GetComponent<Button>().onClick.RemoveAllListeners();
            // item_count is set before the reward, so experience is boats_exp times
            // need_item_count; with boats_exp 2 and a need of 10, the player gets 20.
            userBoatCost.item_count = userBoatCost.need_item_count;
            var reward = new List<UserItem> { new UserItem(ItemConfiguration.ITEM_EXP, GameConfiguration.GetItem(userBoatCost.item_id).boats_exp * userBoatCost.item_count) };
            GameManager.instance.gameState.AddItems(reward, "Boat", 0, GameManager.instance.atFriendsFarm);
            FlyingIcon.AnimateIcons(reward, _ships[_loadPanelUserBoat.index].transform.Find("ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + _loadPanelUserBoat.cost.Count + "/ShipBox" + (_loadPanelBoxIndex + 1)));
            // Only the player's own boats are dispatched from here; after the check, every ship's
            // boxes are redrawn so the Have counters show the new item totals.
            if(!GameManager.instance.atFriendsFarm) {
                CheckBoatForDispatch(_loadPanelUserBoat);
                foreach(UserBoat userBoat in GameManager.instance.gameState.boatsHolder.list) {
                    FillOrderBoxes(_ships[userBoat.index], userBoat);
                }
                _loadPanel.SetActive(false);
            }
        }, true, GameManager.instance.atFriendsFarm, false, "boatLoading");
    }

    /// <summary>
    /// Dispatches the boat when each cost entry has item_count equal to need_item_count; a boat
    /// with no cost entries is dispatched straight away.
    /// </summary>
    void CheckBoatForDispatch(UserBoat userBoat) {
        bool allBoxClosed = true;
        foreach(var box in userBoat.cost) {
            if(box.item_count != box.need_item_count) {
                allBoxClosed = false;
                break;
            }
        }
        if(allBoxClosed) {
            var time = Helpers.GetCurrentTime();
            userBoat.start_time = time;
            // Voyage length is the level's boat_send_time varied randomly by up to 20% either way
            // and rounded; a base of 3600 draws a value between -720 and 720, so for example -300
            // gives 3300.
            var randomTime = (LevelConfiguration.getCurrentLevelConfiguration().boat_send_time) + Mathf.RoundToInt(UnityEngine.Random.Range(-(LevelConfiguration.getCurrentLevelConfiguration().boat_send_time * 0.2f), LevelConfiguration.getCurrentLevelConfiguration().boat_send_time * 0.2f));
            if(GameManager.instance.gameState.HasActiveSubscriptions()) {
                randomTime = SubscriptionConfiguration.SpeedUpProduction(randomTime);
            }
            // start_time becomes non-zero here, which Update and Init read as the boat being at
            // sea.
            userBoat.finish_time = time + randomTime;
            _ships[userBoat.index].GetComponent<Animator>().Play("Ship" + (userBoat.index + 1) + "_load");
            // The ship stays DISPATCHING until Update finds its Timer active and marks it AWAY.
            _shipStates[userBoat.index] = SHIP_STATE_DISPATCHING;
            GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].GetComponent<DockBuilding>().ChangeBoatState(userBoat.index);
            GameManager.instance.GUI.UpdateIndicators();
            GameManager.instance.gameState.BoatsSendCount++;
            GameManager.instance.gameState.achievementCounter.IncrementAchievement(3, 1);
            AnalyticsProcessor.TrackBoatSend(userBoat.was_help);
            GameManager.instance.TutorialEngine.Process();
        }
    }

    /// <summary>
    /// Gives finished voyages their rewards without touching the ships, buttons or _shipStates of
    /// this window; boats that already have a result are skipped.
    /// </summary>
    public void CheckBoatsForDelivery() {
        var time = Helpers.GetCurrentTime();
        foreach(var userBoat in GameManager.instance.gameState.boatsHolder.list) {
            if(userBoat.start_time > 0 && time >= userBoat.finish_time && userBoat.result.Count == 0) {
                BoatsGenerator.GenerateBoatReward(userBoat);
                GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].GetComponent<DockBuilding>().ChangeBoatState(userBoat.index);
                GameManager.instance.GUI.UpdateIndicators();
                GameManager.instance.TutorialEngine.Process();
            }
        }
    }

    /// <summary>
    /// Ends a voyage at once for a price from Helpers.GetSpeedUpCost on the remaining time. The
    /// boat with this index must exist, or [0] on the empty filter result throws.
    /// </summary>
    public void SpeedUpShip(int shipIndex) {
        if(GameManager.instance.atFriendsFarm) return;
        var time = Helpers.GetCurrentTime();
        var userBoat = GameManager.instance.gameState.boatsHolder.list.Where(boat => boat.index == shipIndex).ToList()[0];
        GameManager.instance.gameState.TryToBuy(new List<ItemWithCount> { new ItemWithCount { item_id = 3, item_count = Helpers.GetSpeedUpCost(userBoat.finish_time - time) } }, "SpeedUp", "Boat", () => {
            // finish_time is set to a fresh current time in the callback, so later checks that
            // finish_time is no later than the current time, as in CollectBoxes, pass.
            userBoat.finish_time = Helpers.GetCurrentTime();
            if(userBoat.result.Count == 0) {
                BoatsGenerator.GenerateBoatReward(userBoat);
            }
            _speedUpShipButtons[shipIndex].SetActive(false);
            _speedUpAdShipButtons[shipIndex].SetActive(false);
            _ships[userBoat.index].GetComponent<Animator>().Play("Ship" + (userBoat.index + 1) + "_arrive");
            _shipStates[userBoat.index] = SHIP_STATE_ARRIVING;
            GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].GetComponent<DockBuilding>().ChangeBoatState(userBoat.index);
            FillResultBoxes(_ships[userBoat.index], userBoat);
            GameManager.instance.GUI.UpdateIndicators();
            GameManager.instance.TutorialEngine.Process();
        }, true, false, false, "rewardedVideo");
    }

    /// <summary>
    /// Collects only from a ship that is ARRIVING and whose voyage has ended; other calls do
    /// nothing.
    /// </summary>
    public void CollectBoxes(int shipIndex) {
        if(GameManager.instance.atFriendsFarm) return;
        var userBoat = GameManager.instance.gameState.boatsHolder.list.Where(boat => boat.index == shipIndex).ToList()[0];
        if(_shipStates[shipIndex] == SHIP_STATE_ARRIVING && userBoat.finish_time <= Helpers.GetCurrentTime()) {
            // Before Tutorial_19 is completed the rewards are added directly; after it they go
            // through TryToCollect, which is given doCollectBoxesJob as its callback.
            if(!GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_19")) {
                doCollectBoxesJob(shipIndex, userBoat);
            }
            else {
                GameManager.instance.gameState.TryToCollect(userBoat.result, "Boat", userBoat.id, () => doCollectBoxesJob(shipIndex, userBoat), false);    
            }
        }
    }

    /// <summary>
    /// Pays out the rewards, removes the finished boat and shows the next order for the same slot.
    /// </summary>
    void doCollectBoxesJob(int shipIndex, UserBoat userBoat) {
        GameManager.instance.gameState.AddItems(userBoat.result, "Boat", userBoat.id);
        FlyingIcon.AnimateIcons(userBoat.result, _ships[shipIndex].transform.Find("ShipFront/Mask/BoxesGroup/Container"));
        // The boat is deleted before BoatsGenerator.CheckBoats runs, and FillOrderBoxes below
        // expects a boat with this index in the list afterwards; an empty filter result would
        // throw at [0].
        GameManager.instance.gameState.boatsHolder.delete(userBoat);
        BoatsGenerator.CheckBoats();
        _ships[shipIndex].GetComponent<Animator>().Play("Ship" + (shipIndex + 1) + "_unload");
        _shipStates[shipIndex] = SHIP_STATE_LOAD;
        FillOrderBoxes(_ships[shipIndex], GameManager.instance.gameState.boatsHolder.list.Where(boat => boat.index == shipIndex).ToList()[0]);
        GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].GetComponent<DockBuilding>().ChangeBoatState(userBoat.index);
        GameManager.instance.GUI.UpdateIndicators();
        GameManager.instance.TutorialEngine.Process();
    }

    /// <summary>
    /// Costs are keyed by the number of the next boat, so with BoughtBoats at 1 the price is
    /// dict[2]; with no entry for the next number nothing happens.
    /// </summary>
    public void BuyNewBoat() {
        if(GameConfiguration.newBoatCostConfiguration.dict.ContainsKey(GameManager.instance.gameState.BoughtBoats + 1)) {
            var newBoatCost = GameConfiguration.newBoatCostConfiguration.dict[GameManager.instance.gameState.BoughtBoats + 1];
            GameManager.instance.gameState.TryToBuy(new List<ItemWithCount> { new ItemWithCount { item_id = newBoatCost.item_id, item_count = newBoatCost.item_count } }, "Boat", "-1", () => {
                GameManager.instance.gameState.BoughtBoats++;
                DrawBuyBoatControls();
                BoatsGenerator.CheckBoats();
                // After the increment, slot BoughtBoats - 1 is the new ship: with 2 boats bought
                // it is _ships[1] playing "Ship2_order".
                _ships[GameManager.instance.gameState.BoughtBoats - 1].SetActive(true);
                _ships[GameManager.instance.gameState.BoughtBoats - 1].GetComponent<Animator>().Play("Ship" + GameManager.instance.gameState.BoughtBoats + "_order");
                _shipStates[GameManager.instance.gameState.BoughtBoats - 1] = SHIP_STATE_LOAD;
                // Takes the last boat in the list as the new one, so CheckBoats is expected to
                // append it there.
                FillOrderBoxes(_ships[GameManager.instance.gameState.BoughtBoats - 1], GameManager.instance.gameState.boatsHolder.list.Last());
                GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].GetComponent<DockBuilding>().RedrawBoats();
                GameManager.instance.GUI.UpdateIndicators();
                GameManager.instance.location.PlacedBuildings[GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_BERTH)[0]].UpdateState();
                GameManager.instance.TutorialEngine.Process();
            }, true, false, false, "rewardedVideo");
        }
    }

    /// <summary>
    /// Draws the dock slots and, for the next slot while fewer than three boats are owned, either
    /// its level restriction or its buy button.
    /// </summary>
    void DrawBuyBoatControls() {
        transform.Find("Restriction2").gameObject.SetActive(false);
        transform.Find("Restriction3").gameObject.SetActive(false);
        transform.Find("BuyBoat2").gameObject.SetActive(false);
        transform.Find("BuyBoat3").gameObject.SetActive(false);
        transform.Find("Pear1").gameObject.SetActive(GameManager.instance.gameState.BoughtBoats >= 1);
        transform.Find("Pear2").gameObject.SetActive(GameManager.instance.gameState.BoughtBoats >= 2);
        transform.Find("Pear3").gameObject.SetActive(GameManager.instance.gameState.BoughtBoats >= 3);
        var userLevel = GameManager.instance.gameState.getUserLevel();
        if(GameManager.instance.gameState.BoughtBoats < 3) {
            // The lowest level id whose boat_count equals the next boat number. With BoughtBoats 1
            // and boat_count 2 first appearing at level 5, a level 4 player sees Restriction2 with
            // 5 in the text. Min throws if no level has that boat_count.
            var minAvailableLevel = GameConfiguration.levels.list.Where(configuration => configuration.boat_count == GameManager.instance.gameState.BoughtBoats + 1).Min(configuration => configuration.id);
            if(userLevel < minAvailableLevel) {
                transform.Find("Restriction" + (GameManager.instance.gameState.BoughtBoats + 1)).gameObject.SetActive(true);
                transform.Find("Restriction" + (GameManager.instance.gameState.BoughtBoats + 1) + "/Text").GetComponent<Text>().text = string.Format(LanguageManager.Instance.GetTextValue("dock_window_available_at"), minAvailableLevel);
            }
            else {
                // The price uses the same key as BuyNewBoat, so the shown count matches what is
                // charged.
                var newBoatCost = GameConfiguration.newBoatCostConfiguration.dict[GameManager.instance.gameState.BoughtBoats + 1];
                transform.Find("Pear" + (GameManager.instance.gameState.BoughtBoats + 1)).gameObject.SetActive(true);
                // The buy button is hidden at a friend's farm, but the slot's pier is still shown.
                transform.Find("BuyBoat" + (GameManager.instance.gameState.BoughtBoats + 1)).gameObject.SetActive(!GameManager.instance.atFriendsFarm);
                transform.Find("BuyBoat" + (GameManager.instance.gameState.BoughtBoats + 1) + "/AddBoat" + (GameManager.instance.gameState.BoughtBoats + 1) + "/Count").GetComponent<Text>().text = newBoatCost.item_count.ToString();
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("BuyBoat" + (GameManager.instance.gameState.BoughtBoats + 1) + "/AddBoat" + (GameManager.instance.gameState.BoughtBoats + 1) + "/Count") as RectTransform);
                LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("BuyBoat" + (GameManager.instance.gameState.BoughtBoats + 1) + "/AddBoat" + (GameManager.instance.gameState.BoughtBoats + 1)) as RectTransform);
            }
        }
    }
}
