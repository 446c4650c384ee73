/*
 * Switches between a countdown state and a ready state according to
 * RockPlantBonus.CanUseDoubleBonus. The countdown state shows the timer and the speed-up cost; the
 * ready state shows the mine button. Update redraws the timer and cost from nextRockPlantCooldown
 * minus the current time. Init schedules UpdateWindow to fire when the cooldown ends, so the
 * panels flip by themselves. OnSpeedUp moves the cooldown to now, and OnMineClick closes this
 * window before opening the mine.
 */
using System;
using UnityEngine.UI;
using UnityEngine;

public class RockPlantWindow : Window
{
    [SerializeField]
    private Text infoText;

    [SerializeField]
    private Text infoTextReady;

    [SerializeField]
    private Text timer;

    [SerializeField]
    private Text finalizeCost;

    [SerializeField]
    private Text timerReady;

    [SerializeField]
    private Button finalizeButton;

    [SerializeField]
    private Button toMineButton;

    /// <summary>
    /// Caches the last drawn value so the texts are rebuilt once per changed second. Because it
    /// starts at 0, a first frame whose remain is exactly 0 leaves the texts as they were.
    /// </summary>
    private int prevTimeRemain;

    void Update()
    {
        var remain = GameManager.instance.gameState.nextRockPlantCooldown - Helpers.GetCurrentTime();
        // A negative remain is ignored, so an expired timer keeps its last drawn value.
        if(remain >= 0 && remain != prevTimeRemain)
        {
            timer.text = Helpers.SecondsToHHMMSS (remain);
            finalizeCost.text = Helpers.GetSpeedUpCost (remain).ToString ();
            prevTimeRemain = remain;
        }
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        UpdateWindow();

        if (!RockPlantBonus.CanUseDoubleBonus)
        {
            var remain = GameManager.instance.gameState.nextRockPlantCooldown - Helpers.GetCurrentTime();

            // Invoke delays by seconds: a cooldown 100 s away runs UpdateWindow after 100 s. If
            // OnSpeedUp runs first, this pending call still fires later and only redraws.
            Invoke("UpdateWindow", remain);
        }
    }

    private void UpdateWindow()
    {
        bool isReady = RockPlantBonus.CanUseDoubleBonus;

        infoTextReady.gameObject.SetActive(isReady);
        timerReady.gameObject.SetActive(isReady);
        toMineButton.gameObject.SetActive(isReady);

        infoText.gameObject.SetActive(!isReady);
        timer.gameObject.SetActive(!isReady);
        finalizeButton.gameObject.SetActive(!isReady);
    }

    public void OnSpeedUp()
    {
        Debug.Log ("Speed up");

        GameManager.instance.gameState.nextRockPlantCooldown = Helpers.GetCurrentTime();

        UpdateWindow();
    }

    public void OnMineClick()
    {
        Debug.Log ("To mine window");

        closeWindow ();

        var mineOfficeBuilding = GameManager.instance.location.GetBuildingByType (BuildingType.MINEOFFICE);

        // A Unity object tests false when it is null or destroyed. The mine window opens only for
        // a finalized mine office; otherwise this window just closes.
        if (mineOfficeBuilding && mineOfficeBuilding.userBuilding.Finalized) {
            GameManager.instance.GUI.showWindow ("Mine", mineOfficeBuilding);
        }
    }
}
