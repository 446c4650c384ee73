using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Asks the player to rate the game in the store. It is offered after a level-up or the first
/// chest until the player has rated once; "later" only closes it.
/// </summary>
public class RateMeWindow : Window
{
    private const string RATED_KEY = "RateMeRated";

    public Button rateButton;
    public Button laterButton;

    public static void CheckRateMeWindow()
    {
        if (PlayerPrefs.GetInt(RATED_KEY, 0) == 0)
        {
            GameManager.instance.GUI.StartCoroutine(GameManager.instance.GUI.ScheduleRateMeWindow());
        }
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        rateButton.onClick.RemoveAllListeners();
        rateButton.onClick.AddListener(() =>
        {
            PlayerPrefs.SetInt(RATED_KEY, 1);
            PlayerPrefs.Save();
            OpenMarketHelper.OpenApp();
            closeWindow(true);
        });
        laterButton.onClick.RemoveAllListeners();
        laterButton.onClick.AddListener(() => closeWindow(true));
    }
}
