/*
 * Counts down to gameState.nextWorkshopTime and offers a paid speed-up. Awake wires GreenButton to
 * AccelerateBonus. Update closes the window once the time is reached and otherwise redraws the
 * timer and cost. When TryToBuy succeeds, its callback moves the time to now, so the next Update
 * closes the window.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class WorkshopWindow : Window
{
    private int _prevRemainTime;
    Text _timerLabel;
    Text _costLabel;
    Button _accelerateButton;

    void Awake ()
    {
        _timerLabel = transform.Find ("Timer").GetComponent<Text>();
        _costLabel = transform.Find ("GreenButton/Count").GetComponent<Text>();
        _accelerateButton = transform.Find ("GreenButton").GetComponent<Button>();
        // RemoveAllListeners clears only listeners added in code, not ones set in the inspector,
        // and it keeps AccelerateBonus from being registered twice.
        _accelerateButton.onClick.RemoveAllListeners ();
        _accelerateButton.onClick.AddListener (AccelerateBonus);
    }

    void Update()
    {
        var remain = GameManager.instance.gameState.nextWorkshopTime - Helpers.GetCurrentTime ();
        if (remain <= 0) {
            closeWindow ();
            return;
        }
        if (remain != _prevRemainTime)
        {
            _timerLabel.text = Helpers.SecondsToHHMMSS (remain);
            _costLabel.text = Helpers.GetSpeedUpCost (remain).ToString ();
        }
    }

    public void AccelerateBonus()
    {
        // The price is taken from the seconds left at the moment of the click, which matches the
        // cost shown unless a second has ticked since the last redraw.
        var finalRubies = Helpers.GetSpeedUpCost (GameManager.instance.gameState.nextWorkshopTime - Helpers.GetCurrentTime());

        // The purchase label carries the price: a cost of 12 gives WORKSHOP_12. The time is reset
        // only inside the success callback.
        GameManager.instance.gameState.TryToBuy (new List<ItemWithCount> (){new ItemWithCount(){item_id = 3, item_count = finalRubies}}, "Unknown", "WORKSHOP_" + finalRubies, () =>
        {
            GameManager.instance.gameState.nextWorkshopTime = Helpers.GetCurrentTime ();
        }, true, false, false, AdsPlacements.General.DEFAULT_PLACEMENT);
    }
}
