/*
 * Item configuration row plus item id and item_type constants, with static helpers that sort ids
 * into ranges. Ids below 10 are balance items. Ids 10 to 99, inclusive, are hero reputation items,
 * mapped to heroes by HeroConfiguration. Ids from ITEM_WHEAT (100) upward go to the warehouse
 * unless they sit in the ignore lists. Many of the ids are static fields rather than const, so
 * their values can be reassigned at runtime.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ItemConfiguration : BaseIdClass
{
	///<summary>Items for balance</summary>
	public const int ITEM_EXP = 1;
	public const int ITEM_MONEY = 2;
	public const int ITEM_DIAMONDS = 3;
	public const int ITEM_OK = 4;
	public const int ITEM_TICKET = 5;
	public const int ITEM_BEAUTY = 6;
	public const int ITEM_ENERGY = 8;
	public const int ITEM_SUITCASE_DIAMONDS = 9;
	/// <summary>
	/// Both bounds are inclusive in IsHeroReputation and IconName.
	/// </summary>
	public const int ITEM_MIN_HERO_ID = 10;
	public const int ITEM_MAX_HERO_ID = 99;
	
	///<summary>Items: Eggs/Milk/Bacon/Wool</summary>
	public const int ITEM_EGG = 210;
	public const int ITEM_MILK = 200;
	public const int ITEM_BACON = 230;
	public const int ITEM_WOOL = 220;

    public const int ITEM_SAW = 481;
    public const int ITEM_WHEAT = 100;
    public const int ITEM_AXE = 480;
    public const int ITEM_PICK = 482;
	public const int ITEM_PUMPKIN = 109;

    public static int ITEM_WOOD = 1100;
    public static int ITEM_MINE_PICK = 1080;
    public static int ITEM_MINE_SQUIB = 1081;
    public static int ITEM_MINE_DYNAMITE = 1082;
    public static int ITEM_WATERING_CAN = 1083;
    public static int ITEM_BRICK = 1050;
    public static int ITEM_ROOF_TILES = 1051;
    public static int ITEM_BOLT = 1052;
    public static int ITEM_ANGLE_IRON = 1053;
    public static int ITEM_NAILS = 1054;
    public static int ITEM_PAINT = 1055;
    public static int ITEM_GLOVES = 1056;
    public static int ITEM_SEKATEORS = 1057;
    public static int ITEM_GOGGLE = 1058;
    
	public static int ITEM_TYPE_CURRENCY = 1;
	public static int ITEM_TYPE_HEROES = 2;
	public static int ITEM_TYPE_SIMPLE_ITEM = 3;
	public static int ITEM_TYPE_SUPER_ITEM = 4;
	public static int ITEM_TYPE_TRASH_REMOVER = 5;
	public static int ITEM_TYPE_ORE = 6;
	public static int ITEM_TYPE_FOR_BUILD = 7;
	public static int ITEM_TYPE_COLLECTION = 11;

	public static int ITEM_IRON_ORE = 460;
	public static int ITEM_BRONZE_ORE = 461;
	public static int ITEM_SILVER_ORE = 462;
	public static int ITEM_GOLD_ORE = 463;

	public static int ITEM_IRON_INGOT = 510;
	public static int ITEM_BRONZE_INGOT = 511;
	public static int ITEM_SILVER_INGOT = 512;
	public static int ITEM_GOLD_INGOT = 513;

	public static int ITEM_CLOAK = 1021;
	public static int ITEM_BEARD = 1022;
	public static int ITEM_STICK = 1023;

    /// <summary>
    /// IsWarehouseItem rejects every id below this value, which keeps balance items and hero
    /// reputation out of the warehouse.
    /// </summary>
    public static int MINIMUM_VALUABLE_ITEM = ITEM_WHEAT;

	public static int ITEM_BUILDING_TYPE_PLANT = 1;
	public static int ITEM_BUILDING_TYPE_TREE = 2;
	public static int ITEM_BUILDING_TYPE_FACTORY = 3;
	public static int ITEM_BUILDING_TYPE_TRASH = 4;
	public static int ITEM_BUILDING_TYPE_ANIMAL = 5;
	
	public static int ITEM_SUBTYPE_SEED = 1;

    /// <summary>
    /// Mine tools and the watering can have ids above 100, but this list keeps them out of the
    /// warehouse.
    /// </summary>
    private static List<int> _ignoreWarehouseItems = new List<int>{ ITEM_MINE_PICK, ITEM_MINE_SQUIB, ITEM_MINE_DYNAMITE, ITEM_WATERING_CAN};
    /// <summary>
    /// Items whose item_type is ITEM_TYPE_COLLECTION (11) fail IsWarehouseType.
    /// </summary>
    private static List<int> _ignoreWarehouseTypes = new List<int> {ITEM_TYPE_COLLECTION};

	public string name;
	public string image;
	public int level;
	public string description;
	public float buy_price;
	public int sell_price;
    public int for_orders;
    public int for_boats;
    public int for_ufo;
	public int item_type;
	public int item_sub_type;
	public int item_building_type;
	public int orders_exp;
	public int orders_money;
	public int boats_exp;
	public int ufo_exp;
	public int ufo_money;
	public int is_first;
	public float seed_f;
	public int sum_time;
    public int pack_count;
	public int notification;
    public int item_boat_box_hard_restriction_level_1;
    public int item_boat_box_hard_restriction_level_2;
    public int item_boat_box_hard_allow_level_1;
    public int item_boat_box_hard_allow_level_2;
    public int item_boat_box_medium_restriction_level_1;
    public int item_boat_box_medium_restriction_level_2;
    public int item_boat_box_easy_restriction_level_1;
    public int item_boat_box_easy_restriction_level_2;
	public int item_boat_box_easy_restriction_level_3;
	public int item_boat_hard_count;

	public string IconName {
		get
		{
			// Three ranges: ids below 10 use image unchanged, ids 10 to 99 all share "ic_rep", and
			// larger ids use image plus "_i".
			if (id < ITEM_MIN_HERO_ID)
			{
				return image;
			}
			if (id >= ITEM_MIN_HERO_ID && id <= ITEM_MAX_HERO_ID)
			{
				return "ic_rep";
			}
			return image + "_i";
		}
	}

    /// <summary>
    /// The watering can is not in this set, even though it shares the warehouse ignore list with
    /// these three.
    /// </summary>
    public static bool IsForMine(int itemId)
    {
        return itemId == ITEM_MINE_PICK || itemId == ITEM_MINE_SQUIB || itemId == ITEM_MINE_DYNAMITE;
    }

    public static bool IsWarehouseItem(int itemId)
    {
        // For example, 1100 passes, 1080 fails because it is on the ignore list, and 50 fails
        // because it is below 100.
        return itemId >= MINIMUM_VALUABLE_ITEM && _ignoreWarehouseItems.IndexOf(itemId) == -1;
    }

    public static bool IsWarehouseType(int itemType)
    {
        return _ignoreWarehouseTypes.IndexOf(itemType) == -1;
    }

    public static bool IsHeroReputation(int itemId)
    {
        return itemId >= ITEM_MIN_HERO_ID && itemId <= ITEM_MAX_HERO_ID;
    }

    public static bool IsCountless(int itemId)
    {
        // Only the watering can is countless.
        return itemId == ITEM_WATERING_CAN;
    }
}
