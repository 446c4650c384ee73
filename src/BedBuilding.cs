/*
 * Drives a planting bed that is empty, growing a seed, or holding a ripe crop; HasSeed, IsGrowing
 * and IsReady derive these cases from the seed field. Clicking an empty bed opens the seed menu,
 * and a swipe on one buys and plants the swiped seed through startGrow. Clicking a ripe bed opens
 * the harvest panel, and the matching swipe collects it through getCrop. Every frame UpdateState
 * maps the seed's elapsed time to one of four sprite stages and swaps the sprite only when the
 * stage changes. updateBuilding reloads the seed from the game state by building id.
 */
using Assets.CrossLink;
using SmartLocalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class BedBuilding : Building
{

    public BedBuilding() {
        // Suffix added to the seed image name for each stage; the three growing stages come from
        // GetGrowingState and the last one is used once the seed is ready.
        statePostfixes = new Dictionary<int, string>()
        {
            { STATE_ONE, "_1"},
            { STATE_TWO, "_2"},
            { STATE_THREE, "_3"},
            { STATE_FINISH, "_4"}
        };
    }
    public override string SpeedUpPlacement {
        get {
            return "bedAcceleration";
        }
    }

    private const int STATE_ONE = 1;
    private const int STATE_TWO = 2;
    private const int STATE_THREE = 3;
    private const int STATE_FINISH = 4;
    Dictionary<int, string> statePostfixes;

    public UserSeed seed;
    public UnityEngine.SpriteRenderer seedSprite;

    /// <summary>
    /// Last stage shown, so the sprite is fetched only when the stage changes; it starts at 0,
    /// which matches no stage, so the first growing or ready frame always sets a sprite.
    /// </summary>
    private int _prevState;

	public override void Start(){
        base.Start();
        UpdateState();



    }

	public override void Update()
	{
		base.Update();
		UpdateState();
	}

	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0) {
		base.OnClick(fromSwype, swypeType, swypeItemId);
		// An empty bed is one with no seed or with a seed whose id is 0.
		if (!HasSeed) {
			GameManager.instance.AdviceManager.TakeAdvice(Adviser.AdviceType.PlantBed, userBuilding.id);
			if (!fromSwype) {
                int level = GameManager.instance.gameState.getUserLevel();
                List<SeedConfiguration> filteredSeedConfigurationsList = new List<SeedConfiguration>();
                List<SeedConfiguration> sortedAllSeedsList = GameConfiguration.seedConfiguration.list.OrderBy(delegate(SeedConfiguration seedConfiguration)
                {
                    return seedConfiguration.user_level;
                }).ToList();
                // The menu lists every seed at or below the player's level plus the single
                // lowest-level locked seed as a preview. Example: level 5 with seeds at levels 1,
                // 3, 6 and 8 gives 1, 3 and 6.
                bool lockedOneAdded = false;

                foreach (var seedConfiguration in sortedAllSeedsList)
                {
                    if (seedConfiguration.user_level <= level)
                    {
                        filteredSeedConfigurationsList.Add(seedConfiguration);
                    }
                    else
                    {
                        if (!lockedOneAdded)
                        {
                            filteredSeedConfigurationsList.Add(seedConfiguration);
                            lockedOneAdded = true;
                        }
                    }
                }

                filteredSeedConfigurationsList = filteredSeedConfigurationsList.OrderBy(delegate(SeedConfiguration seedConfiguration)
                {
                    return seedConfiguration.user_level;
                }).ToList();

                PulseThisBuilding();

                GameManager.instance.GUI.ShowBottomPanel<SeedConfiguration>(this, filteredSeedConfigurationsList, delegate(object seedConfigurationObject) {

                    GameManager.instance.GUI.HideAllPanels();
                });
            } else {
                // Any swipe type other than the harvest type passed to
                // ShowBottomPanelForCropsAndAnimals is treated as planting the seed whose id is
                // swypeItemId.
                if (swypeType != "pl_c_i")
                {
                    SeedConfiguration seedConfiguration = GameConfiguration.seedConfiguration.dict[swypeItemId];
                    // The seed is planted only inside the purchase callback, after its cost has
                    // been taken.
                    GameManager.instance.gameState.TryToBuy<SeedCostConfiguration>(GameConfiguration.GetSeedCost(seedConfiguration.id), "Bed", seedConfiguration.id.ToString(), delegate {
                        DecreasingIcon.AnimateIcons(GameConfiguration.GetSeedCost(seedConfiguration.id), transform);
                        startGrow(seedConfiguration.id);
                    },
                        true, false, false, "rewardedVideo");

                    SoundPlayer.instance.PlayPutSound();
                }

            }
		} else {
			if (IsReady) {
				GameManager.instance.AdviceManager.TakeAdvice(Adviser.AdviceType.GetCrop, userBuilding.id);
				// A ripe bed is harvested only by the harvest swipe; other swipe types on it do
				// nothing here.
				if (fromSwype && swypeType == "pl_c_i") {
					getCrop();
					SoundPlayer.instance.PlayHarvestSound();
				} else if (!fromSwype) {
                    PulseThisBuilding();
                    GameManager.instance.GUI.ShowBottomPanelForCropsAndAnimals(this, "pl_c_i", delegate()
                    {
                        GameManager.instance.GUI.HideAllPanels();
                    });
				}
			} else {
				// A direct click on a bed that is still growing opens the speed-up panel.
				if (!fromSwype) {
					GameManager.instance.GUI.ShowSpeedUpPanel(this);
				}
			}
		}

        // The tutorial is advanced after every click, whichever branch ran.
        GameManager.instance.TutorialEngine.Process();
    }

	private void UpdateState() { 
        if(IsGrowing) {
			int state = GetGrowingState();
			if (_prevState != state) {
				_prevState = state;
				seedSprite.sprite = GameManager.instance.GetImage(SeedImage + statePostfixes[state]);
                GameManager.instance.TutorialEngine.Process();
            }
		} else {
			// Once the seed is ready, the final stage sprite is set a single time, guarded by
			// _prevState.
			if(IsReady && _prevState != STATE_FINISH) {
				_prevState = STATE_FINISH;
				seedSprite.sprite = GameManager.instance.GetImage(SeedImage + statePostfixes[STATE_FINISH]);
                GameManager.instance.TutorialEngine.Process();
			}
		}
	}

	private string SeedImage { get {
			return GameConfiguration.GetSeed(seed.seedId).getSeedItem().image;
		}
	}

	/// <summary>
	/// Splits the grow time into thirds by elapsed time. Example: start 100 and finish 400 give a
	/// span of 300. At time 150 the progress is 50, under 100, so stage one. At 250 it is 150,
	/// stage two. At 350 it is 250, stage three. Times past the finish also stay at stage three.
	/// </summary>
	private int GetGrowingState() {
        float sum = seed.finishTime - seed.startTime;
        float progress = Helpers.GetCurrentTime() - seed.startTime;
		if(progress < sum / 3.0) {
			return STATE_ONE;
		} else if(progress >= sum / 3.0 && progress < sum * 2 / 3.0 ) {
			return STATE_TWO;
		} else {
			return STATE_THREE;
		}
	}


	/// <summary>
	/// Stops the pulse started when the menu opened, then records a new seed starting now in the
	/// shared seeds holder. It attaches that seed to this bed and counts one planting toward the
	/// planter achievement.
	/// </summary>
	public void startGrow(int seedId) {
		StopPulsingThis();
		SeedConfiguration seedConfiguration = GameConfiguration.GetSeed(seedId);
		int time = Helpers.GetCurrentTime();

		UserSeed userSeed = new UserSeed(userBuilding.id, seedConfiguration, time);

        GameManager.instance.gameState.seedsHolder.add(userSeed);
		seed = userSeed;

        GameManager.instance.gameState.achievementCounter.IncrementAchievement((int)Achievement.AchievementType.FarmerPlanter, 1);
    }

	/// <summary>
	/// The seed is removed and the sprite cleared only inside the collect callback, so if
	/// collecting does not complete, the ripe crop stays in place.
	/// </summary>
	public void getCrop() {

		List<SeedRewardConfiguration> rewards = GameConfiguration.GetSeedReward(seed.seedId);

        GameManager.instance.gameState.TryToCollect(rewards, "Bed", 0, delegate {
            StopPulsingThis();
            FlyingIcon.AnimateIcons(rewards, transform);

            GameManager.instance.gameState.seedsHolder.delete(seed);
            seed = null;
            seedSprite.sprite = null;

            UpdateState();
        });

		
	}

	public override void updateBuilding(bool onCreate = false) {
        base.updateBuilding(false);
		// Picks up the seed saved for this building id, replacing whatever seed was held before.
		seed = GameManager.instance.gameState.getUserSeed(userBuilding.id);
	}

	public bool HasSeed { get {
			return seed != null && seed.id != 0;
		}
	}

	public bool IsGrowing { get {
			return HasSeed && !seed.IsReady; 
		}
	}

	public bool IsReady { get {
			return HasSeed && seed.IsReady; 
		}
	}
}
