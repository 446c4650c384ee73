/*
 * Shows a building's crafting queue as six card slots and handles the player's actions on them.
 * Init saves the camera state, moves the camera onto the building and calls RedrawContents. Hide
 * closes any open action panels and moves the camera back. RedrawContents rebuilds the cards from
 * clones of template children found in Awake, using the building's crafts list. The card callbacks
 * (collect, speed up, ad speed-up, cancel, upgrade) change that list and then redraw. A collect
 * only sets needToRedraw, and Update acts on it when a single touch ends. The Placement string
 * used for ads is rewritten during a redraw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TJAd;
using UnityEngine;
using UnityEngine.UI;

public class CraftPanel : Panel
{
    /// <summary>
    /// Set when a single touch begins and cleared when it ends; Update only acts on a touch end
    /// that follows a begin.
    /// </summary>
    public bool mouseDown;
    /// <summary>
    /// Set by a successful collect and cleared at the start of each redraw that gets past its
    /// guards; Update checks it when a touch ends.
    /// </summary>
    public bool needToRedraw;

    /// <summary>
    /// NaN means no camera state is saved; Init fills both fields, and Hide restores the camera and
    /// then resets them.
    /// </summary>
    private float _rememberedCameraZoom = float.NaN;
    private Vector3 _rememberedCameraPosition = Vector3.zero;

    /// <summary>
    /// Building ids for which the upgrade slot may offer a video or a coin price instead of
    /// crystals.
    /// </summary>
    private List<int> forAdBuildings = new List<int> { 309, 319, 409, 419 };

    /// <summary>
    /// Only active and paused cards are added, so HideAllCraftPopups and HideCardsActionsPanels
    /// never reach ready cards.
    /// </summary>
    private List<CraftCard> craftCards = new List<CraftCard>();

    /// <summary>
    /// Templates found by child name in Awake; each redraw instantiates copies of them and
    /// activates only the copies.
    /// </summary>
    private GameObject _exampleReadyCraft;
    private GameObject _exampleActiveCraft;
    private GameObject _examplePauseCraft;
    private GameObject _exampleEmptyCraft;
    private GameObject _exampleBuyCraft;
    private GameObject _exampleBuyLockedCraft;

    protected override string Placement
    {
        get { return _placement; }
    }

    /// <summary>
    /// Starts as the rewarded-video placement and is overwritten by RedrawContents when an active
    /// craft or an upgrade slot is drawn; it is not reset between redraws, so it keeps the last
    /// value set.
    /// </summary>
    private string _placement = "rewardedVideo";

    private void Awake()
    {
        _animatorPrefix = "Craft";
        
        // Each template must be a direct child with exactly this name, or the .gameObject access
        // throws.
        _exampleReadyCraft = transform.Find("CraftReady").gameObject;
        _exampleReadyCraft.SetActive(false);
        
        _exampleActiveCraft = transform.Find("CraftActive").gameObject;
        _exampleActiveCraft.SetActive(false);
        
        _examplePauseCraft = transform.Find("CraftPaused").gameObject;
        _examplePauseCraft.SetActive(false);
        
        _exampleEmptyCraft = transform.Find("CraftEmpty").gameObject;
        _exampleEmptyCraft.SetActive(false);
        
        _exampleBuyCraft = transform.Find("CraftBuy").gameObject;
        _exampleBuyCraft.SetActive(false);
        
        _exampleBuyLockedCraft = transform.Find("CraftBuyLocked").gameObject;
        _exampleBuyLockedCraft.SetActive(false);
    }

    public override void Init(Building building)
    {
        base.Init(building);
        mouseDown = false;
        // Zoom is saved before the camera moves so that Hide can restore it.
        _rememberedCameraZoom = Camera.main.orthographicSize;

        // Move camera to move building a little below the focus point, to hide the bottom part of the sprite
        _rememberedCameraPosition = GameManager.instance.background.transform.localPosition;
        var centerPosition = (Vector2) building.transform.localPosition;
        // Example: sizeY 4 raises the focus point by 0.36 units; sizeY 8 raises it by 0.72.
        centerPosition.y += 0.36f * building.sizeY / 4.0f;
        // A smaller orthographic size is closer, so the minimum zooms in to minZoomCraft but never
        // zooms out. Example: current 8 and minZoomCraft 5 give 5; current 4 stays 4.
        var appliedZoom = Math.Min(GameManager.instance.background.minZoomCraft, Camera.main.orthographicSize);
        // The offset point is in the parent's local space, so it is converted to world space
        // before the move.
        GameManager.instance.background.MoveToPosition(building.transform.parent.TransformPoint(centerPosition),
            appliedZoom);
        RedrawContents();
    }

    public override void Hide(bool skipCameraRestoringPositions = false)
    {
        // IsHiding is read before base.Hide runs, so the camera goes back only if the panel was
        // not already hiding when this call began.
        var isHiding = IsHiding;
        HideCardsActionsPanels();
        base.Hide(skipCameraRestoringPositions);

        if (!isHiding && !skipCameraRestoringPositions)
            GameManager.instance.background.MoveToBackgroundPosition(_rememberedCameraPosition,
                _rememberedCameraZoom);

        // Resetting to NaN and zero marks the saved camera state as used.
        if (!float.IsNaN(_rememberedCameraZoom))
        {
            _rememberedCameraZoom = float.NaN;
            _rememberedCameraPosition = Vector3.zero;
        }
    }

    private void Update()
    {
        // Only a touch made while exactly one finger is down counts; with multi-touch both flags
        // stay false.
        var mouseDown = false;
        var mouseUp = false;
        if (Input.touchCount == 1)
        {
            var touch = Input.GetTouch(0);
            mouseDown = touch.phase == TouchPhase.Began;
            mouseUp = touch.phase == TouchPhase.Ended;
        }

        if (mouseDown)
        {
            this.mouseDown = true;
            Debug.Log("MOPUSE DOWN");
        }

        // A touch end without a begin seen by this panel is ignored.
        if (!this.mouseDown) return;
        if (!mouseUp) return;
        Debug.Log("MOUSE UP");
        this.mouseDown = false;
        // Collecting marks the panel dirty, and the cards are rebuilt here once the finger lifts.
        if (needToRedraw)
        {
            RedrawContents();
        }
    }

    public void RedrawContents()
    {
        // These early returns leave needToRedraw unchanged, so a pending redraw can still run
        // later.
        if (!gameObject.activeSelf)
            return;

        if (Building == null)
            return;

        needToRedraw = false;
        Helpers.RemoveAllInactiveChildren(gameObject);

        var time = Helpers.GetCurrentTime();
        // specific_1 of the building's configuration is used as the number of usable slots.
        var slotsCount = GameConfiguration.GetBuilding(Building.userBuilding.building_id).specific_1;

        var hasActiveCraft = false;
        var hasUpgradeSlot = false;

        craftCards = new List<CraftCard>();

        // Six slots are always drawn. Slot i shows the craft at index i if there is one; otherwise
        // an empty slot while i is below slotsCount, then one upgrade slot, then locked slots.
        // Example: slotsCount 3 with one craft gives craft, empty, empty, upgrade, locked, locked.
        for (var i = 0; i < 6; i++)
        {
            CraftCard craftCard;

            // Existing craft
            if (Building.userBuilding.crafts.Count > i)
            {
                var craft = Building.userBuilding.crafts[i];

                // Finished craft
                if (craft.finish_time <= time)
                {
                    var readyCraft = Instantiate(_exampleReadyCraft, transform);
                    readyCraft.name = GameConfiguration.GetItem(craft.recipe_id).image + "_ready";
                    readyCraft.SetActive(true);
                    readyCraft.transform.Find("Image").GetComponent<Image>().sprite =
                        GameManager
                            .instance
                            .GetImage(
                                GameConfiguration
                                    .GetItem(craft.recipe_id)
                                    .IconName
                            );
                    craftCard = readyCraft.GetComponent<CraftCard>();
                    var anim = readyCraft.transform.Find("Image").GetComponent<Animator>();
                    if (anim != null)
                    {
                        // Each ready icon starts its animation after its own random delay.
                        StartCoroutine(AnimateReadyCraft(anim));
                    }

                    var userCraft = Building.userBuilding.crafts[i];
                    RecipeConfiguration recipeConfiguration = GameConfiguration.recipeConfiguration.dict[userCraft.recipe_id];
                    var recipeReward = GameConfiguration.GetRecipeResult(recipeConfiguration.id);
                    System.Action takeCraftReward = () =>
                    {
                        // The user building is read when the take callback runs, and the success
                        // callback edits that same building's list.
                        var userBuilding = Building.userBuilding;
                        GameManager.instance.gameState.TryToCollect(
                            recipeReward,
                            CustomGAVariables.SOURCE_CRAFT,
                            onSuccess: () =>
                            {
                                FlyingIcon.AnimateIcons(recipeReward, readyCraft.transform);
                                UpdateCraftAchievements(userBuilding.configuration, recipeReward);
                                // Removing by reference drops this exact craft even if list
                                // indexes have shifted.
                                userBuilding.crafts.Remove(userCraft);
                                // No redraw here; Update does it when the current touch ends.
                                needToRedraw = true;
                            }
                        );
                    };
                    craftCard.takeCallback = takeCraftReward;
                    craftCard.panel = this;
                    // Checked once at draw time, from whether the reward can be collected right
                    // now.
                    craftCard.canTake = (GameManager.instance.gameState.CanCollect(recipeReward));
                }
                else if (!hasActiveCraft)
                {
                    hasActiveCraft = true;
                    _placement = "craftAcceleration";
                 
                    var activeCraft = Instantiate(_exampleActiveCraft, transform);
                    activeCraft.name = GameConfiguration.GetItem(craft.recipe_id).image + "_active";
                    activeCraft.SetActive(true);
                    craftCard = activeCraft.GetComponent<CraftCard>();
                    // Listeners copied from the template are cleared. A click toggles this card's
                    // actions panel and first closes any other open one.
                    craftCard.button.onClick.RemoveAllListeners();
                    craftCard.button.onClick.AddListener(() =>
                    {
                        if (craftCard.actionsPanel.activeSelf)
                        {
                            craftCard.HideActionsPanel();
                            return;
                        }
                        HideAllCraftPopups(craftCard);
                        craftCard.ShowActionsPanel();
                    });
                    craftCards.Add(craftCard);
                    craftCard.cancelButton.onClick.RemoveAllListeners();
                    craftCard.cancelButton.onClick.AddListener(() =>
                    {
                        // Cancelling asks for confirmation and then charges one crystal;
                        // CancelCraft runs only if that purchase succeeds.
                        GameManager.instance.GUI.ShowCancelCraftWindow(craft,
                            () =>
                            {
                                GameManager.instance.gameState.TryToBuy(Helpers.CrystalsToCost(1),
                                    CustomGAVariables.SOURCE_CRAFT,
                                    "Craft_CANCEL_CRAFT_" + craft.recipe_id.ToString(),
                                    () =>
                                    {
                                        CancelCraft(craft);
                                    });
                            }
                        );
                        });
                    var timer = activeCraft.transform.Find("CraftCounter/Text").GetComponent<CountdownTimer>();
                    // The timer counts down to finish_time, and on each update it refreshes the
                    // speed-up price while the actions panel is open.
                    timer.finalTime = craft.finish_time;

                    timer.updateCallback = () =>
                    {
                        UpdatePriceOnButton(craftCard, craft);
                    };
                    // Initial text and cost are set here so the card is right before the timer's
                    // first update.
                    activeCraft.transform.Find("CraftCounter/Text").GetComponent<Text>().text =
                        Helpers.SecondsToHHMMSS(craft.finish_time - time);
                    craftCard.speedUpCost.text = Helpers.GetSpeedUpCost(craft.finish_time - time).ToString();
                    activeCraft.transform.Find("Image").GetComponent<Image>().sprite =
                        GameManager
                            .instance
                            .GetImage(
                                GameConfiguration
                                    .GetItem(craft.recipe_id)
                                    .IconName
                            );

                    // The loop variable is copied so each click handler reads its own slot index.
                    var craftIndex = i;
                    craftCard.finishButton.onClick.AddListener(() =>
                    {
                        // Remaining time is measured at click time, so the crystal price matches
                        // the moment of purchase and not the draw time.
                        var timeDiff = Building.userBuilding.crafts[craftIndex].finish_time - Helpers.GetCurrentTime();
                        GameManager.instance.gameState.TryToBuy(
                                Helpers.CrystalsToCost(Helpers.GetSpeedUpCost(timeDiff)),
                                CustomGAVariables.SOURCE_SPEED_UP,
                                $"Craft_{Building.userBuilding.configuration.group_type}",
                            () =>
                            {
                                Building.userBuilding.crafts[craftIndex].finish_time = Helpers.GetCurrentTime();
                                // Moves each later craft earlier by the same span, so the queue
                                // keeps its spacing. Example: 300 s left moves every queued start
                                // and finish back by 300 s.
                                for (var k = craftIndex + 1;
                                     k < Building.userBuilding.crafts.Count;
                                     k++)
                                {
                                    Building.userBuilding.crafts[k].start_time -= timeDiff;
                                    Building.userBuilding.crafts[k].finish_time -= timeDiff;
                                }

                                RedrawContents();
                                GameManager.instance.TutorialEngine.Process();
                            });
                    });
                    // Availability is checked once, at draw time; the button does not update if an
                    // ad loads later. The placement is kept too, as the upgrade slot changes it.
                    var accelerationPlacement = Placement;
                    craftCard.finishForAdButton.gameObject.SetActive(AdsHelpers.CanAccelerateCraft(Placement));
                    if (AdsHelpers.CanAccelerateCraft(Placement))
                        craftCard.finishForAdButton.onClick.AddListener(() =>
                        {
                            AdsHelpers.PlayVideo(accelerationPlacement, () =>
                            {
                                // The panel may have lost its building while the video played.
                                if (Building == null)
                                    return;

                                // Example: a variable of 50 gives part 0.5; with 600 s left, diff
                                // is 300, this craft finishes 300 s sooner, and every other craft
                                // that is not ready moves 300 s earlier.
                                var part = Convert.ToInt32(GameConfiguration.GetCustomVariable("craft_speedup_percent")) / 100f;
                                var diff = (int) ((Building.userBuilding.crafts[craftIndex].finish_time -
                                                  Helpers.GetCurrentTime()) * part);
                                // craftForAdTime records when the first ad speed-up in the current
                                // count happened.
                                if (GameManager.instance.gameState.craftForAdCount == 0)
                                    GameManager.instance.gameState.craftForAdTime = Helpers.GetCurrentTime();
                                GameManager.instance.gameState.craftForAdCount++;
                                Building.userBuilding.crafts[craftIndex].finish_time -= diff;
                                for (var k = 0; k < Building.userBuilding.crafts.Count; k++)
                                {
                                    var c = Building.userBuilding.crafts[k];
                                    if (k == craftIndex || (c.IsReady)) continue;
                                    Building.userBuilding.crafts[k].start_time -= diff;
                                    Building.userBuilding.crafts[k].finish_time -= diff;
                                }

                                AdsHelpers.AfterReward();
                                RedrawContents();
                            });
                        });

                    // Layouts are rebuilt from the inside out, texts before their containers, so
                    // the counter and button sizes fit the new texts.
                    LayoutRebuilder.ForceRebuildLayoutImmediate(activeCraft.transform.Find("CraftCounter/Text").transform as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(activeCraft.transform.Find("CraftCounter").transform as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(activeCraft.transform.Find("GreenButton/ButtonTexts/Count").transform as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(activeCraft.transform.Find("GreenButton/ButtonTexts").transform as RectTransform);
                    LayoutRebuilder.ForceRebuildLayoutImmediate(activeCraft.transform.Find("GreenButton").transform as RectTransform);
                }
                else
                {
                    // Paused cards get the same toggle and cancel handlers as the active card, but
                    // no timer or speed-up buttons.
                    var pausedCraft = Instantiate(_examplePauseCraft, transform);
                    pausedCraft.SetActive(true);
                    craftCard = pausedCraft.GetComponent<CraftCard>();
                    craftCard.button.onClick.RemoveAllListeners();
                    craftCard.button.onClick.AddListener(() =>
                    {
                        if (craftCard.actionsPanel.activeSelf)
                        {
                            craftCard.HideActionsPanel();
                            return;
                        }
                        HideAllCraftPopups(craftCard);
                        craftCard.ShowActionsPanel();
                    });
                    craftCards.Add(craftCard);
                    craftCard.cancelButton.onClick.RemoveAllListeners();
                    craftCard.cancelButton.onClick.AddListener(() =>
                    {
                        GameManager.instance.GUI.ShowCancelCraftWindow(craft,
                            () =>
                            {
                                GameManager.instance.gameState.TryToBuy(Helpers.CrystalsToCost(1),
                                    CustomGAVariables.SOURCE_CRAFT,
                                    "Craft_CANCEL_CRAFT_" + craft.recipe_id.ToString(),
                                    () =>
                                    {
                                        CancelCraft(craft);
                                    });
                            }
                        );
                    });
                    pausedCraft.transform.Find("Image").GetComponent<Image>().sprite =
                        GameManager
                            .instance
                            .GetImage(
                                GameConfiguration
                                    .GetItem(craft.recipe_id)
                                    .IconName
                            );
                }
            }
            // New craft
            else if (slotsCount > i)
            {
                // Empty slots get no handlers here.
                var empty = Instantiate(_exampleEmptyCraft, transform);
                empty.name = "empty";
                empty.SetActive(true);
            }
            // Upgrade building
            else if (!hasUpgradeSlot)
            {
                hasUpgradeSlot = true;
                _placement = "firstCraftingSlots";
                // The next level's first cost entry sets the price. Upgrading only changes
                // building_id, and the redraw then reads the new slot count.
                var newBuilding =
                    GameConfiguration.GetNextLevelBuilding(GameConfiguration.GetBuilding(Building.userBuilding
                        .building_id));

                var buyCraft = Instantiate(_exampleBuyCraft, transform);
                buyCraft.SetActive(true);

                var crystalsPath = buyCraft.transform.Find("BuyCristals").gameObject;
                var coinsPath = buyCraft.transform.Find("BuyCoins").gameObject;
                var videoPath = buyCraft.transform.Find("VideoAd").gameObject;

                // ReSharper disable once ConvertToLocalFunction
                System.Action upgradeBuilding = () =>
                {
                    Building.userBuilding.building_id = newBuilding.id;
                    // Analytics receives the new level's slot count.
                    AnalyticsProcessor.TrackBuildingUpgrade(newBuilding.group_type, GameConfiguration.GetBuilding(newBuilding.id).specific_1);
                    RedrawContents();
                };

                // ReSharper disable once ConvertToLocalFunction
                System.Action<string, List<UserItem>> configureBuyCases =
                    (textCountPath, items) =>
                    {
                        var countText = buyCraft.transform.Find(textCountPath).GetComponent<Text>();
                        countText.text = newBuilding.cost[0].item_count.ToString();
                        buyCraft.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            GameManager.instance.gameState.TryToBuy(items, CustomGAVariables.SOURCE_UPGRADE,
                                Building.userBuilding.building_id.ToString(), upgradeBuilding);
                        });

                        LayoutRebuilder.ForceRebuildLayoutImmediate(countText.transform as RectTransform);
                    };

                // For listed buildings a video is offered first when an ad is ready, then coins
                // for paying users; every other case charges crystals.
                var isForAdBuilding = forAdBuildings.IndexOf(Building.userBuilding.building_id) != -1;

                if (isForAdBuilding && AdsHelpers.HasVideoToPlay(Placement, true, true))
                {
                    crystalsPath.SetActive(false);
                    coinsPath.SetActive(false);
                    videoPath.SetActive(true);
                    buyCraft.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        AdsHelpers.PlayVideo(Placement, upgradeBuilding);
                    });
                }
                else if (isForAdBuilding && AdsHelpers.IsPayingUser())
                {
                    crystalsPath.SetActive(false);
                    coinsPath.SetActive(true);
                    videoPath.SetActive(false);
                    configureBuyCases("BuyCoins/Text", Helpers.CoinsToCost(newBuilding.cost[0].item_count));
                    LayoutRebuilder.ForceRebuildLayoutImmediate(coinsPath.transform as RectTransform);
                }
                else
                {
                    crystalsPath.SetActive(true);
                    coinsPath.SetActive(false);
                    videoPath.SetActive(false);
                    configureBuyCases("BuyCristals/Text", Helpers.CrystalsToCost(newBuilding.cost[0].item_count));
                    LayoutRebuilder.ForceRebuildLayoutImmediate(crystalsPath.transform as RectTransform);
                }

            }
            // Locked
            else
            {
                var lockedCraft = Instantiate(_exampleBuyLockedCraft, transform);
                lockedCraft.SetActive(true);
            }
        }

        GameManager.instance.TutorialEngine.Process();
    }

    private void UpdatePriceOnButton(CraftCard craftCard, UserCraft craft)
    {
        // Price updates are skipped while the actions panel is closed.
        if (!craftCard.actionsPanel.activeSelf)
            return;
        int cost = Helpers.GetSpeedUpCost(craft.finish_time - Helpers.GetCurrentTime());
        // A cost of zero or less shows the card as free.
        if (cost > 0)
        {
            craftCard.SetPrice(cost);
        }
        else
        {
            craftCard.SetFree();
        }
    }

    private void UpdateCraftAchievements(BuildingConfiguration configuration,
        List<RecipeResultConfiguration> recipeReward)
    {
        // The two checks are independent, so one building can advance both achievements by the
        // same item count.
        var itemCount = Helpers.GetValuableItemCount(recipeReward);
        if (configuration.group_type == (int)BuildingID.Blacksmith)
        {
            GameManager.instance.gameState.achievementCounter.IncrementAchievement(AchievementID.BlacksmithBuildAchievement, itemCount);
        }
        if (configuration.type == (int)GroundConfiguration.BuildingType.BebyBuilding)
        {
            GameManager.instance.gameState.achievementCounter.IncrementAchievement(AchievementID.BabyBuildAchievement, itemCount);
        }
    }

    private IEnumerator AnimateReadyCraft(Animator animator)
    {
        // The animator is frozen for a random 0 to 2 s, so the ready icons start at different
        // times.
        animator.speed = 0;

        yield return new WaitForSeconds(UnityEngine.Random.Range(0, 2f));

        // Checked after the wait because a redraw may have destroyed the card in the meantime; a
        // destroyed Unity object compares equal to null.
        if (animator != null)
        {
            animator.speed = 1;
        }
    }

    private void CancelCraft(UserCraft cancelCraft)
    {
        // A started craft frees its remaining time, and one not started yet frees its whole recipe
        // time with bonuses. Example: started with 120 s left, each later craft moves 120 s
        // earlier.
        var started = cancelCraft.start_time <= Helpers.GetCurrentTime();
        var recipe = GameConfiguration.GetRecipe(cancelCraft.recipe_id);
        var time = started
            ? cancelCraft.finish_time - Helpers.GetCurrentTime()
            : recipe.TimeWithBonuses;

        var removeIndex = -1;

        // Only indexes below six are checked, matching the six drawn slots. Crafts after the
        // cancelled one are shifted; earlier ones are left as they are.
        for (var i = 0; i < 6; i++)
        {
            if (Building.userBuilding.crafts.Count <= i)
                continue;

            var craft = Building.userBuilding.crafts[i];

            if (craft == cancelCraft)
            {
                removeIndex = i;
            }
            else if (removeIndex != -1 && i > removeIndex)
            {
                craft.start_time -= time;
                craft.finish_time -= time;
            }
        }

        // Removal happens after the loop so indexes stay stable while shifting.
        if (removeIndex != -1)
        {
            Building.userBuilding.crafts.RemoveAt(removeIndex);
        }

        RedrawContents();
    }

    private void HideAllCraftPopups(CraftCard callCard)
    {
        // Keeps at most one actions panel open by closing every other open one.
        foreach (var card in craftCards)
        {
            if (card == callCard)
                continue;

            if (!card.actionsPanel.activeSelf) continue;

            card.HideActionsPanel();
        }
    }

    private void HideCardsActionsPanels()
    {
        // The null-conditional guard covers a null list; Hide calls this before base.Hide.
        craftCards?.FindAll(card => card.actionsPanel.activeSelf)
            .ForEach(card => card.HideActionsPanel());
    }
}
