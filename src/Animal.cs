/*
 * Drives one pen animal's visuals and movement from its UserAnimal data. Each frame Update reads
 * the hungry and fat flags and calls setState, which shows one of three meshes. In the normal
 * state SetNormalState picks an animation from normalStates. Picking "go" makes Update walk the
 * animal toward a random free spot. Any other animation plays once and its Complete event picks
 * the next one. OnClick handles swipes, which feed or collect, and plain taps, which open the
 * speed-up panel.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;



public class Animal : MonoBehaviour
{
    /// <summary>
    /// State codes stored in currentState and compared in Update, setState and isWalking.
    /// </summary>
    public const int NORMAL = 1;
    public const int HUNGRY = 2;
    public const int FAT = 3;

    public const string NORMAL_GO = "go";

    public List<string> normalStates = new List<string> { NORMAL_GO };
    /// <summary>
    /// Each key is an allowed y row and its value holds the min and max x for that row, read by
    /// GeneratePosition.
    /// </summary>
    private Dictionary<float, Vector2> positionsRange;

    public MeshRenderer normal;
    public MeshRenderer hungry;
    public MeshRenderer fat;

    public AnimalBuilding building;
    public UserAnimal userAnimal;

    /// <summary>
    /// Starting as HUNGRY means the first Update for an animal that is neither hungry nor fat calls
    /// setState(NORMAL).
    /// </summary>
    public int currentState = HUNGRY;

    public float speed = 0.5f;
    public string normalType;


    public Animal()
    {
        Dictionary<float, Vector2> ranges = new Dictionary<float, Vector2>();
        // Example row: at y = 0.6 the animal may stand anywhere from x = -0.9 to x = 1.35.
        ranges.Add(0.6f, new Vector2(-0.9f, 1.35f));
        ranges.Add(0.4f, new Vector2(-0.7f, 1.85f));
        ranges.Add(0.2f, new Vector2(-0.9f, 2.35f));
        ranges.Add(0.0f, new Vector2(-1.2f, 2.35f));
        ranges.Add(-0.2f, new Vector2(-1.5f, 1.9f));
        ranges.Add(-0.4f, new Vector2(-1.85f, 1.5f));
        ranges.Add(-0.6f, new Vector2(-1.45f, 1.0f));
        ranges.Add(-0.8f, new Vector2(-1.1f, 0.7f));
        ranges.Add(-1.0f, new Vector2(-0.5f, 0.4f));
        positionsRange = ranges;
    }

    SkeletonAnimation normalAnimation;
    Vector2 targetPosition;

    public string SpeedUpPlacement
    {
        get { return "animalsAcceleration"; }
    }

    void Start()
    {
        // Cached once here; SetNormalState relies on it, so it only works once Start has run.
        normalAnimation = normal.GetComponent<SkeletonAnimation>();
    }

    void Update()
    {

        // Hungry takes priority over fat, and setState runs only on a change, so the tutorial is
        // processed once per transition rather than every frame.
        if (userAnimal.isHungry && currentState != HUNGRY)
        {
            setState(HUNGRY);
            GameManager.instance.TutorialEngine.Process();
        }
        else if (userAnimal.isFat && currentState != FAT)
        {
            setState(FAT);
            GameManager.instance.TutorialEngine.Process();
        }
        else if (currentState != NORMAL && !userAnimal.isFat && !userAnimal.isHungry)
        {
            setState(NORMAL);
            GameManager.instance.TutorialEngine.Process();
        }

        if (isWalking)
        {
            // At speed 0.5 and a 0.02 s frame, the animal moves 0.01 units toward the target.
            float step = speed * Time.deltaTime;
            transform.localPosition = Vector2.MoveTowards(transform.localPosition, targetPosition, step);
            UpdateAnimalDepth();

            // Reaching the target picks the next behaviour. While the speed-up panel shows this
            // animal, it is re-picked at once, and GetNextNormalType then tries to avoid "go".
            if (withSpeedUp || Helpers.Vector2Equal(transform.localPosition, targetPosition))
            {
                SetNormalState();
            }
        }
    }

    public void UpdateAnimalDepth()
    {
        // Sets z from y: y = 0.4 gives z = 1.4, y = -0.6 gives z = 0.4, so animals lower in the
        // pen get smaller z.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localPosition.y + 1);
    }

    public void setState(int state)
    {
        currentState = state;
        switch (state)
        {
            case NORMAL:
                normal.gameObject.SetActive(true);
                hungry.gameObject.SetActive(false);
                fat.gameObject.SetActive(false);
                SetNormalState();
                break;
            case HUNGRY:
                normal.gameObject.SetActive(false);
                hungry.gameObject.SetActive(true);
                fat.gameObject.SetActive(false);
                // A random playback speed between 0.8 and 1.2 keeps identical animals from
                // animating in lockstep.
                hungry.GetComponent<SkeletonAnimation>().timeScale = UnityEngine.Random.Range(0.8f, 1.2f);
                break;
            case FAT:
                normal.gameObject.SetActive(false);
                hungry.gameObject.SetActive(false);
                fat.gameObject.SetActive(true);
                fat.GetComponent<SkeletonAnimation>().timeScale = UnityEngine.Random.Range(0.8f, 1.2f);
                break;
        }
    }

    void SetNormalState()
    {
        normalType = GetNextNormalType();
        // Clearing the tracks and removing the handler first means repeated calls never stack
        // Complete handlers; the else branch re-adds exactly one.
        normalAnimation.state.SetEmptyAnimations(0);
        normalAnimation.state.ClearTracks();
        normalAnimation.state.Complete -= SetNormalStateDelegate;
        if (currentState == NORMAL && normalType == NORMAL_GO)
        {
            // "go" loops; Update ends the walk by calling SetNormalState again on arrival.
            normalAnimation.state.SetAnimation(0, normalType, true);
            targetPosition = GetNextPosition();
            int flip;
            // Mirrors the skeleton horizontally: x scale 1 when the target lies to the left, -1
            // otherwise.
            if (transform.localPosition.x > targetPosition.x)
            {
                flip = 1;
            }
            else
            {
                flip = -1;
            }
            transform.localScale = new Vector2(flip, transform.localScale.y);
            UpdateAnimalDepth();
        }
        else
        {
            // Any other animation plays once, and its Complete event calls SetNormalState to
            // choose the next one.
            normalAnimation.state.SetAnimation(0, normalType, false);
            normalAnimation.state.Complete += SetNormalStateDelegate;
        }
    }

    void SetNormalStateDelegate(Spine.TrackEntry trackEntry)
    {
        SetNormalState();
    }

    string GetNextNormalType()
    {
        if (!withSpeedUp)
        {
            return normalStates[UnityEngine.Random.Range(0, normalStates.Count)];
        }
        else
        {
            string type = normalStates[UnityEngine.Random.Range(0, normalStates.Count)];

            // Redraws up to 50 times to get a non-"go" state. With the default list containing
            // only "go", every draw is "go", so "go" is returned.
            for (int i = 0; i < 50; ++i)
            {
                if (type != NORMAL_GO) break;
                type = normalStates[UnityEngine.Random.Range(0, normalStates.Count)];
            }
            return type;
        }
    }

    Vector2 GetNextPosition()
    {
        Vector2 position = GeneratePosition();
        // Tries up to 50 spots the building reports as free of other animals; if all are taken, it
        // returns the last candidate anyway.
        for (int i = 0; i < 50; ++i)
        {
            if (!building.HasAnimalNearPosition(position))
            {
                break;
            }
            position = GeneratePosition();
        }
        return position;
    }

    Vector2 GeneratePosition()
    {
        // Rows are chosen uniformly by index, then x is drawn within that row's min/max range.
        int index = UnityEngine.Random.Range(0, positionsRange.Keys.Count);
        float y = positionsRange.Keys.ToArray()[index];
        float x = UnityEngine.Random.Range(positionsRange[y].x, positionsRange[y].y);
        return new Vector2(x, y);
    }

    public void OnClick(bool fromSwype = false, string swypeType = "")
    {
        Debug.Log("On Animal Click");
        AnimalConfiguration animalConfiguration = GameConfiguration.GetAnimal(userAnimal.animal_id);
        if (fromSwype)
        {
            // A swipe counts only when its type matches the animal's state: the feed image when
            // hungry, the swipe icon when fat. Other swipes fall through to just the sound and
            // analytics.
            if (userAnimal.isHungry && swypeType == animalConfiguration.image)
            {
                List<ItemWithCount> feedCost = new List<ItemWithCount>(1)
                {
                    new ItemWithCount()
                    {
                        item_id = animalConfiguration.eat_item_id,
                        item_count = animalConfiguration.eat_item_count
                    }
                };

                // The callback feeds the animal, animates the spent items, and refreshes the
                // bottom panel's animal buttons when that panel is visible.
                GameManager.instance.gameState.TryToBuy(feedCost, "Animal", animalConfiguration.id.ToString(), () =>
                {
                    FeedAnimal();
                    DecreasingIcon.AnimateIcons(feedCost, this.transform);
                    if (GameManager.instance.GUI.IsPanelVisible("BottomItemsPanel"))
                    {
                        GameManager.instance.GUI.Panels["BottomItemsPanel"].GetComponent<BottomPanel>().CheckAnimalsButtons();
                    }
                }, true, false, false, "feedingAnimals");
            } 
            else if (userAnimal.isFat && swypeType == animalConfiguration.SwypeIconName)
            {
                List<AnimalRecipeResultConfiguration> animalResult = GameConfiguration.GetAnimalResult(userAnimal.animal_id);
                GameManager.instance.gameState.TryToCollect(animalResult, "Animal", 0, () =>
                {
                    FlyingIcon.AnimateIcons(animalResult, this.transform);
                    // Clears both timestamps after collecting the product list and counts one
                    // toward this animal's achievement.
                    userAnimal.start_time = 0;
                    userAnimal.finish_time = 0;
                    GameManager.instance.gameState.achievementCounter.IncrementAchievement(AnimalConfiguration.animalAchievement[userAnimal.animal_id], 1);
                    GameManager.instance.TutorialEngine.Process();
                }, true, false);
            }

        } else {

            // A plain tap opens the speed-up panel for this animal, which withSpeedUp then
            // detects.
            Debug.Log("Animal speed up panel");
            GameManager.instance.GUI.ShowSpeedUpPanel(this);
            building.ProcessTouch(false, String.Empty, 0);
        }

        // Runs for every click, swipe or tap.
        SoundPlayer.instance.PlayAnimalSound(userAnimal.animal_id);
        AnalyticsProcessor.TrackAnimalClick(userAnimal.animal_id);
    }

    public void FeedAnimal()
    {
        AnimalConfiguration animalConfiguration = GameConfiguration.GetAnimal(userAnimal.animal_id);
        
        int currentTime = Helpers.GetCurrentTime();
        // The production window runs from now to now plus the configured time. For example, now =
        // 1000 and time = 300 give finish_time = 1300, unless an active subscription changes the
        // time first.
        userAnimal.start_time = currentTime;

        int animalTime = animalConfiguration.time;

        if (GameManager.instance.gameState.HasActiveSubscriptions())
        {
            animalTime = SubscriptionConfiguration.SpeedUpProduction(animalTime);
        }

        userAnimal.finish_time = currentTime + animalTime;

        GameManager.instance.TutorialEngine.Process();
    }

    public bool isWalking
    {
        // True only for the normal state with "go" chosen; Update moves the animal only while this
        // holds.
        get { return currentState == NORMAL && normalType == NORMAL_GO; }
    }

    public bool withSpeedUp
    {
        // True while the speed-up panel is active and bound to this exact Animal instance.
        get { return GameManager.instance.GUI.Panels["SpeedUpPanel"].active && GameManager.instance.GUI.Panels["SpeedUpPanel"].GetComponent<Panel>().Animal == this; }
    }
}
