/*
 * Shows the end-of-event window, which has two panels shown one at a time: a reward bubble with
 * the money and energy still to collect, and a final bubble that sums up the event's UFOs and its
 * total earnings. Awake caches the Text components by their child paths. Init unpacks a payload
 * that pairs the pending rewards with the event, and RedrawWindow picks a panel from that state.
 * TakeReward credits and clears the rewards, then redraws to the summary if an event is present,
 * or else closes. FinishEvent marks the event's rewards as taken and closes, and a tap on empty
 * space calls whichever of these two fits the current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

public class EventFinishWindow: Window {

    private GameObject _bubbleAward;
    private GameObject _bubbleFinish;
    /// <summary>
    /// Payload as received by Init: Key is the list of rewards still to collect, and Value is the
    /// finished event.
    /// </summary>
    private KeyValuePair<List<ItemWithCount>, UserEvent> _payload;
    private List<ItemWithCount> _rewards;

    private Text _moneyCount;
    private Text _energyCount;

    private UserEvent _userEvent;
    private Text _totalUFOs;
    private Text _allLoadedUFOs;
    private Text _moneyEarned;
    private Text _expEarned;
    private Text _energyEarned;

    // Use this for initialization
    void Awake() {
        // These child paths must match the window's hierarchy, because Find returns null for a
        // missing child and the chained .gameObject or GetComponent call then throws.
        _bubbleAward = transform.Find ("BubbleAvard").gameObject;
        _bubbleFinish = transform.Find ("BubbleFinal").gameObject;

        _moneyCount = transform.Find ("BubbleAvard/TextIncome/CountSC/Text").GetComponent<Text> ();
        _energyCount = transform.Find ("BubbleAvard/TextIncome/CountEnergy/Text").GetComponent<Text> ();

        _totalUFOs = transform.Find ("BubbleFinal/TextSent/Count/Text").GetComponent<Text> ();
        _allLoadedUFOs = transform.Find ("BubbleFinal/TextFull/Count/Text").GetComponent<Text> ();
        _moneyEarned = transform.Find ("BubbleFinal/TextIncome/CountSC/Text").GetComponent<Text> ();
        _expEarned = transform.Find ("BubbleFinal/TextIncome/CountExp/Text").GetComponent<Text> ();
        _energyEarned = transform.Find ("BubbleFinal/TextIncome/CountEnergy/Text").GetComponent<Text> ();
    }

    public override void Init(System.Object payload, System.Action callback) {
        base.Init(payload, callback);

        // A payload of any other type leaves the fields from the previous Init unchanged before
        // the redraw.
        if (payload is KeyValuePair<List<ItemWithCount>, UserEvent>) {
            _payload = (KeyValuePair<List<ItemWithCount>, UserEvent>) payload;
            _rewards = _payload.Key;
            _userEvent = _payload.Value;
        }

        RedrawWindow ();
    }

    public void RedrawWindow() {
        // Pending rewards take priority, so the summary panel appears only after TakeReward has
        // cleared the list.
        if (_rewards.Count > 0) {
            _bubbleAward.SetActive (true);
            _bubbleFinish.SetActive (false);

            if (_rewards.Where (reward => reward.item_id == ItemConfiguration.ITEM_MONEY).Count() > 0) {
                // Only the first matching entry is shown: rewards [money 50, money 20] display 50,
                // not 70.
                _moneyCount.text = _rewards.Where (reward => reward.item_id == ItemConfiguration.ITEM_MONEY).ToList () [0].item_count.ToString ();
            } else {
                _moneyCount.text = "0";
            }

            if (_rewards.Where (reward => reward.item_id == ItemConfiguration.ITEM_ENERGY).Count() > 0) {
                _energyCount.text = _rewards.Where (reward => reward.item_id == ItemConfiguration.ITEM_ENERGY).ToList () [0].item_count.ToString ();
            } else {
                _energyCount.text = "0";
            }

        } else if (_userEvent != null) {
            _bubbleAward.SetActive (false);
            _bubbleFinish.SetActive (true);

            _totalUFOs.text = _userEvent.ufos.Count.ToString ();
            // A UFO counts as fully loaded when each of its cost lines has item_count equal to
            // item_count_loaded, so a UFO with no cost lines also counts.
            _allLoadedUFOs.text = _userEvent.ufos.Where (ufo => ufo.cost.All (c => c.item_count == c.item_count_loaded)).Count().ToString ();
            // Text3 is used when every UFO is fully loaded, text2 when any UFO has at least one
            // completed cost line, and text1 otherwise. With no UFOs at all, All returns true and
            // text3 is chosen.
            if (_userEvent.ufos.All (ufo => ufo.cost.All (c => c.item_count == c.item_count_loaded))) {
                transform.Find ("BubbleFinal/Text").GetComponent<Text> ().text = LanguageManager.Instance.GetTextValue ("event_final_text3");
            } else if (_userEvent.ufos.Any (ufo => ufo.cost.Any (c => c.item_count == c.item_count_loaded))) {
                transform.Find ("BubbleFinal/Text").GetComponent<Text> ().text = LanguageManager.Instance.GetTextValue ("event_final_text2");
            } else {
                transform.Find ("BubbleFinal/Text").GetComponent<Text> ().text = LanguageManager.Instance.GetTextValue ("event_final_text1");
            }

            if (_userEvent.total_earned.Where (reward => reward.item_id == ItemConfiguration.ITEM_MONEY).Count () > 0) {
                _moneyEarned.text = _userEvent.total_earned.Where (reward => reward.item_id == ItemConfiguration.ITEM_MONEY).ToList () [0].item_count.ToString ();
            } else {
                _moneyEarned.text = "0";
            }

            if (_userEvent.total_earned.Where(reward => reward.item_id == ItemConfiguration.ITEM_EXP).Count() > 0) {
                _expEarned.text = _userEvent.total_earned.Where (reward => reward.item_id == ItemConfiguration.ITEM_EXP).ToList () [0].item_count.ToString ();
            } else {
                _expEarned.text = "0";
            }

            if (_userEvent.total_earned.Where (reward => reward.item_id == ItemConfiguration.ITEM_ENERGY).Count () > 0) {
                _energyEarned.text = _userEvent.total_earned.Where (reward => reward.item_id == ItemConfiguration.ITEM_ENERGY).ToList () [0].item_count.ToString ();
            } else {
                _energyEarned.text = "0";
            }
        }
    }

    public void TakeReward()
    {
        // The same list feeds the game state, the icon animation and the reward source, so it is
        // replaced only after all three have used it.
        GameManager.instance.gameState.AddItems (_rewards, "EventWindow");
        FlyingIcon.AnimateIcons (_rewards, transform.Find("BubbleAvard/GreenButtonBig"));
        UFOGenerator.MarkAllRewardsTaken ();
        // With an empty list, the next RedrawWindow shows the summary and the next empty-space tap
        // goes to FinishEvent.
        _rewards = new List<ItemWithCount>();
        if (_userEvent != null) {
            RedrawWindow ();
        } else {
            closeWindow (true);
        }
    }

    public void FinishEvent() {
        // This needs a non-null _userEvent, and the flag is set on that shared object before the
        // window closes.
        _userEvent.all_rewards_taken = true;
        closeWindow (true);
    }

    public override void emptySpaceTap()
    {
        if (_rewards.Count > 0) {
            TakeReward ();
        } else {
            FinishEvent ();
        }
    }
}
