/*
 * Shows a timed offer window. Init restarts its Spine animation from the setup pose. Each frame,
 * Update refreshes the countdown, closes the window once the remaining time reaches zero, and
 * shows either crystal or coin visuals depending on the running offer's item. GoToBankWindow opens
 * the bank on the tab that matches the same item.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Action25Window : Window {

    private GameObject _animation;
    private Text _timer;

    private GameObject _crystals;
    private GameObject _coins;
    private int _actionId;

    private void Awake()
    {
        _animation = transform.Find("Animation").gameObject;
        _timer = transform.Find("TextTimer").GetComponent<Text>();
        _crystals = transform.Find("Crystals").gameObject;
        _coins = transform.Find("Coins").gameObject;
    }

    private void Update()
    {
        var time = GameManager.instance.GetRemainTime25Action();
        if (time <= 0)
        {
            closeWindow();
        }

        _timer.text = Helpers.SecondsToHHMMSS(time);

        var id = GameManager.instance.GetRunning25ActionItemId();
        var showCrystals = id == ItemConfiguration.ITEM_DIAMONDS;

        // Checking activeSelf first avoids calling SetActive every frame, and any item other than
        // diamonds shows coins.
        if (_crystals.activeSelf != showCrystals)
        {
            _crystals.SetActive(showCrystals);
        }
        
        if (_coins.activeSelf != !showCrystals)
        {
            _coins.SetActive(!showCrystals);
        }
    }

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        // Clearing the tracks and resetting to the setup pose makes a reopened window start the
        // looping animation from its first frame, not from where it stopped.
        _animation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.ClearTracks();
        _animation.GetComponent<Spine.Unity.SkeletonGraphic>().Skeleton.SetToSetupPose();
        _animation.GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.SetAnimation(0, "animation", true);
    }

    public void GoToBankWindow()
    {
        var id = GameManager.instance.GetRunning25ActionItemId();
        
        if (id == ItemConfiguration.ITEM_DIAMONDS)
        {
            
            GameManager.instance.GUI.ShowBankWithCrystals();
        }
        else
        {
            GameManager.instance.GUI.ShowBankWithGold();
        }
    }
}
