/*
 * A building that, once enabled, flies a repeating path through its waypoints while the game state
 * holds an untaken chest, and destroys itself when there is none. Clicking it opens the chest
 * window from user level CHEST_LEVEL and a teaser window below that level. Generate builds a new
 * chest from how many chests were already taken: fixed diamond rewards for the first two, then a
 * random roll over diamonds, money, building items or ingots.
 */
using System.Collections.Generic;
using System.Linq;

using SmartLocalization;
using UnityEngine;

using CrossLinkUtils;

using DG.Tweening;
public class FlyingChest : Building {

    public const int CHEST_REFRESH_TIME = 86400;
    public const int CHEST_FLY_START_LEVEL = 3;
    public const int CHEST_LEVEL = 7;
        
    /// <summary>
    /// Seconds for the first pass along the path; every later pass uses CycleFlyTime.
    /// </summary>
    public float FirstFlyTime = 20f;
    public float CycleFlyTime = 20f;

    public List<GameObject> Waypoints;

    private Vector3 _startPosition;

    private UserChest _chest;

    new void Awake()
    {
        base.Awake();
        // Saved once, so each OnEnable starts the flight from the same spot.
        _startPosition = transform.localPosition;
    }
	
	void OnEnable () 
	{
        // Kills any running tween before the reset, so re-enabling does not run two paths at once.
        transform.DOKill();
        transform.localPosition = _startPosition;

        // The first chest with is_taken false becomes the one the click opens.
        List<UserChest> chests = GameManager.instance.gameState.heroChests.list.Where(chest => chest.is_taken == false).ToList();
        if (chests.Count > 0)
        {
            _chest = chests[0];

            Vector3[] path = new Vector3[Waypoints.Count];

            for (int i= 0; i < Waypoints.Count; i++)
            {
                // Converts each waypoint from its own parent's space into this object's parent
                // space, because DOLocalPath moves in local coordinates.
                path[i] = transform.parent.InverseTransformPoint(Waypoints[i].transform.parent.TransformPoint(Waypoints[i].transform.localPosition));
            }

            animateFly(path, FirstFlyTime);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
    {
        // At or above level 7, the flying object is destroyed and the chest window opens with
        // _chest. Below that, the chest keeps flying and the teaser receives the required level.
        int level = GameManager.instance.gameState.getUserLevel();
        if (level >= CHEST_LEVEL)
        {
            Destroy(gameObject);
            GameManager.instance.GUI.showWindow("BubbleChest", _chest, () => { });
        }
        else 
        {
            GameManager.instance.GUI.showWindow("TeaserWindow", CHEST_LEVEL, () => { });
        }
    }

    private void animateFly(Vector3[] path, float time)
    {
        // Moves at linear speed along a Catmull-Rom curve; OnComplete starts the same path again
        // with CycleFlyTime, so the loop runs until the tween is killed or the object is
        // destroyed.
        transform.DOLocalPath(path, time, PathType.CatmullRom, PathMode.Sidescroller2D).SetEase(Ease.Linear).OnComplete(() => 
        {
            animateFly(path, CycleFlyTime);
        });
    }	

    /// <summary>
    /// Builds a chest and returns it without storing it; usedFreeChests counts every chest already
    /// taken.
    /// </summary>
    public static UserChest Generate()
    {
        UserChest chest = null;
        Debug.Log("__FL_CHEST__ Generate chest");

        int level = GameManager.instance.gameState.getUserLevel();
        int usedFreeChests = GameManager.instance.gameState.heroChests.list.Where(heroChest => heroChest.is_taken == true).ToList().Count;

        // With no taken chests the reward is 3 diamonds; with one taken, it is 5 diamonds with
        // hard_paid set.
        if (usedFreeChests == 0)
        {
            Debug.Log("__FL_CHEST__ Returned -3- ITEM_DIAMONDS");
            chest = new UserChest() 
            { 
                item_id = ItemConfiguration.ITEM_DIAMONDS,
                item_count = 3,
                hard_paid = false,
                is_taken = false,
                is_skipped = false,
                time_created = Helpers.GetCurrentTime(),
                time_opened = -1
            };
        }
        else if (usedFreeChests == 1)
        {
            Debug.Log("__FL_CHEST__ Returned -5- ITEM_DIAMONDS");
            chest = new UserChest() 
            { 
                item_id = ItemConfiguration.ITEM_DIAMONDS,
                item_count = 5,
                hard_paid = true,
                is_taken = false,
                is_skipped = false,
                time_created = Helpers.GetCurrentTime(),
                time_opened = -1
            };
        }
        else
        {
            // The integer Range excludes its upper bound, so below the mine level the roll is 0 to
            // 79 and the ingot branch never runs. Rolls 0-19 give diamonds, 20-29 money and 30-79
            // one building item. At the mine level or above, the roll reaches 99, and 80-99 gives
            // an ingot.
            int random = UnityEngine.Random.Range(0, (level < MineBuilding.MINE_LEVEL)? 80 : 100);

            if (random < 20)
            {
                Debug.Log("__FL_CHEST__ Returned ITEM_DIAMONDS, random < 20");
	            // The integer Range excludes 6, so this chest holds 4 or 5 diamonds.
	            chest = new UserChest() 
	            { 
					item_id = ItemConfiguration.ITEM_DIAMONDS,
					item_count = UnityEngine.Random.Range(4, 6),
					hard_paid = false,
					is_taken = false,
					is_skipped = false,
					time_created = Helpers.GetCurrentTime(),
					time_opened = -1
	            }; 
	        }
	        else if (random < 30)
	        {
	            Debug.Log("__FL_CHEST__ Returned ITEM_MONEY, random < 30");
	            // The money amount copies item_count of GetDailyReward(4).
	            chest = new UserChest() 
	            { 
	            	item_id = ItemConfiguration.ITEM_MONEY,
					item_count = GameConfiguration.GetDailyReward(4).item_count,
					hard_paid = false,
	            	is_taken = false,
					is_skipped = false,
	            	time_created = Helpers.GetCurrentTime(),
	                time_opened = -1
	            };                  
	        }
	        else if (random < 80)
	        {
	            int extensionCount = GameManager.instance.gameState.GetStartedExtensionsCount();

	            // Duplicates weight the pick: brick, roof tiles and bolts each fill 3 of the 12
	            // base entries.
	            List<int> items = new List<int>()
	            {
	                ItemConfiguration.ITEM_BRICK,
	                ItemConfiguration.ITEM_BRICK,
	                ItemConfiguration.ITEM_BRICK,
	                ItemConfiguration.ITEM_ROOF_TILES,
	                ItemConfiguration.ITEM_ROOF_TILES,
	                ItemConfiguration.ITEM_ROOF_TILES,
	                ItemConfiguration.ITEM_BOLT,
	                ItemConfiguration.ITEM_BOLT,
	                ItemConfiguration.ITEM_BOLT,
	                ItemConfiguration.ITEM_ANGLE_IRON,
	                ItemConfiguration.ITEM_NAILS,
	                ItemConfiguration.ITEM_PAINT
	            };

	            // More than 5 started extensions adds three items, giving 15 entries; reaching the
	            // mine level adds two more, for up to 17.
	            if (extensionCount > 5)
	            {
	                items.Add(ItemConfiguration.ITEM_GLOVES);
	                items.Add(ItemConfiguration.ITEM_SEKATEORS);
	                items.Add(ItemConfiguration.ITEM_GOGGLE);
	            }

	            if (level >= MineBuilding.MINE_LEVEL)
	            {
	                items.Add(ItemConfiguration.ITEM_MINE_DYNAMITE);
	                items.Add(ItemConfiguration.ITEM_MINE_SQUIB);
	            }

	            Debug.Log("__FL_CHEST__ Returned random < 80");
	            chest = new UserChest() 
	            { 
	            	item_id = items[UnityEngine.Random.Range(0, items.Count)],
	            	item_count = 1,
					hard_paid = false,
	            	is_taken = false,
					is_skipped = false,
	            	time_created = Helpers.GetCurrentTime(),
	                time_opened = -1
	            };
	        }
	        else
	        {
	            // Each of the four ingots has equal odds.
	            List<int> items = new List<int>()
	            {
	                ItemConfiguration.ITEM_IRON_INGOT,
	                ItemConfiguration.ITEM_BRONZE_INGOT,
	                ItemConfiguration.ITEM_SILVER_INGOT,
	                ItemConfiguration.ITEM_GOLD_INGOT
	            };

	            Debug.Log("__FL_CHEST__ Returned random, final");
	            chest = new UserChest() 
	            { 
	            	item_id = items[UnityEngine.Random.Range(0, items.Count)],
	            	item_count = 1,
					hard_paid = false,
	            	is_taken = false,
					is_skipped = false,
	            	time_created = Helpers.GetCurrentTime(),
	                time_opened = -1
	            };
	        }
		}
		// Every branch assigns a chest, so the result is never null.
		return chest;
	}
}
