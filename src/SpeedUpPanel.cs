using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The speed-up panel shown for a growing building, a fed animal or an extension being built: it
/// counts down the time left, finishes the wait for its price in crystals and, where a video is
/// offered, cuts the wait for a video. It hides once its target is done or another building is
/// tapped.
/// </summary>
public class SpeedUpPanel : Panel
{
    public Extension Extension { get; private set; }

    private Text _timerLabel;
    private Text _costLabel;
    private GameObject _adButton;

    /// <summary>
    /// The building pulsing when the panel opened; a tap on another building makes that one pulse.
    /// </summary>
    private Building _pulsingBuilding;

    protected override string Placement
    {
        get
        {
            if (Extension != null) return AdsPlacements.Accelerations.EXTENSION_OF_TERRITORY;
            return Animal != null ? Animal.SpeedUpPlacement : Building.SpeedUpPlacement;
        }
    }

    void Awake()
    {
        _timerLabel = transform.Find("Timer/Text").GetComponent<Text>();
        _costLabel = transform.Find("GreenButton/Count").GetComponent<Text>();
        _adButton = transform.Find("VideoAdButton").gameObject;
    }

    public override void Init(Building building)
    {
        SetTarget(building, null, null);
    }

    public void Init(Animal animal)
    {
        SetTarget(null, animal, null);
    }

    public void Init(Extension extension)
    {
        SetTarget(null, null, extension);
    }

    private void SetTarget(Building building, Animal animal, Extension extension)
    {
        base.Init(building);
        Animal = animal;
        Extension = extension;
        _pulsingBuilding = Building.CurrentlyPulsingBuilding;
        _adButton.SetActive(AdsHelpers.HasVideoToPlay(Placement));
        Update();
    }

    void Update()
    {
        int secondsLeft = FinishTime - Helpers.GetCurrentTime();
        // An animal's house pulses after the animal was tapped, so it does not count as another.
        Building pulsing = Building.CurrentlyPulsingBuilding;
        bool otherTapped = pulsing != null && pulsing != _pulsingBuilding && (Animal == null || pulsing != Animal.building);
        if (secondsLeft <= 0 || otherTapped)
        {
            Hide();
            return;
        }

        _timerLabel.text = Helpers.SecondsToHHMMSS(secondsLeft);
        _costLabel.text = Helpers.GetSpeedUpCost(secondsLeft).ToString();
    }

    /// <summary>
    /// Pays the price for the time left at the press and finishes the target at once.
    /// </summary>
    public void SpeedUp()
    {
        int cost = Helpers.GetSpeedUpCost(FinishTime - Helpers.GetCurrentTime());
        GameManager.instance.gameState.TryToBuy(Helpers.CrystalsToCost(cost), CustomGAVariables.SOURCE_SPEED_UP, Placement, () =>
        {
            FinishTime = Helpers.GetCurrentTime();
            GameManager.instance.TutorialEngine.Process();
        });
    }

    /// <summary>
    /// A watched video takes the configured time_ad_reward seconds off the wait.
    /// </summary>
    public void SpeedUpForAd()
    {
        AdsHelpers.PlayVideo(Placement, () =>
        {
            FinishTime -= Convert.ToInt32(GameConfiguration.GetCustomVariable("time_ad_reward"));
            AdsHelpers.AfterReward();
        });
    }

    /// <summary>
    /// The end of the target's wait: the construction, the crop, the tree's harvest, the animal's
    /// product or the extension's building; 0 when there is none.
    /// </summary>
    private int FinishTime
    {
        get
        {
            if (Extension != null) return Extension.userExtension != null ? Extension.userExtension.finishTime : 0;
            if (Animal != null) return Animal.userAnimal.finish_time;
            if (Building == null) return 0;
            if (!Building.userBuilding.Finalized) return Building.userBuilding.finish_time;
            BedBuilding bed = Building as BedBuilding;
            if (bed != null) return bed.HasSeed ? bed.seed.finishTime : 0;
            TreeBuilding tree = Building as TreeBuilding;
            return tree != null && tree.userTree != null ? tree.userTree.finishTime : 0;
        }
        set
        {
            if (Extension != null) Extension.userExtension.finishTime = value;
            else if (Animal != null) Animal.userAnimal.finish_time = value;
            else if (Building == null) return;
            else if (!Building.userBuilding.Finalized) Building.userBuilding.finish_time = value;
            else if (Building is BedBuilding) ((BedBuilding)Building).seed.finishTime = value;
            else if (Building is TreeBuilding) ((TreeBuilding)Building).userTree.finishTime = value;
        }
    }
}
