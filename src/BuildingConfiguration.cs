/*
 * Holds one building's configuration record, whose entries fill GameConfiguration.buildings.list,
 * together with the type, subtype and group-type constants that other code compares against the
 * type, sub_type and group_type fields. IsAvailable reads the live game state through
 * GameManager.instance.gameState and compares how many buildings of the same sub_type the player
 * owns with MaxBuildingCountByLevel. The limits for factories and animals are found by scanning
 * the whole buildings list for level-1 rows of the same sub_type whose user_level is at or below a
 * given level. Decoration types skip the count, and ROCKPLANT has its own rule tied to the mine.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class BuildingConfiguration: BaseIdClass
{
	/// <summary>
	/// Values for the type field. The switches in the count getters, PrefabName, IsAvailable and
	/// the static type checks compare against these. The numbering jumps from 18 to 20, so 19 is
	/// not defined here.
	/// </summary>
	public const int BUILDING_TYPE_PLANT = 1;
	public const int BUILDING_TYPE_TREE = 2;
	public const int BUILDING_TYPE_FACTORY = 3;
	public const int BUILDING_TYPE_TRASH = 4;
	public const int BUILDING_TYPE_ANIMALS = 5;
	public const int BUILDING_TYPE_WAREHOUSE = 6;
	public const int BUILDING_TYPE_DESK = 7;
	public const int BUILDING_TYPE_HOUSE = 8;
	public const int BUILDING_TYPE_BERTH  = 9;
	public const int BUILDING_TYPE_AIRPORT  = 10;
	public const int BUILDING_TYPE_MINE  = 11;
    public const int BUILDING_TYPE_DECOR = 12;
    public const int BUILDING_TYPE_FENCE = 13;
    public const int BUILDING_TYPE_ROAD = 14;
    public const int BUILDING_TYPE_ROAD_CUSTOM = 15;
    public const int BUILDING_TYPE_GOOD_STALL = 16;
    public const int BUILDING_TYPE_SUPERFARM_BUILDING = 17;
	public const int BUILDING_TYPE_LOTTERY = 18;
	public const int BUILDING_TYPE_EVENT = 20;
	public const int BUILDING_TYPE_ELEVATOR = 21;
	public const int BUILDING_TYPE_COLLECTION_DECOR = 22;
	public const int BUILDING_TYPE_WORKSHOP = 23;
	public const int BUILDING_TYPE_ROCKPLANT = 24;

	/// <summary>
	/// The names the windows use for the building types above.
	/// </summary>
	public const int TYPE_WAREHOUSE = BUILDING_TYPE_WAREHOUSE;
	public const int TYPE_CHIEF_HOUSE = BUILDING_TYPE_HOUSE;
	public const int TYPE_BANK_BUILDING = BUILDING_TYPE_GOOD_STALL;
	public const int TYPE_HERO_HOUSE = BUILDING_TYPE_SUPERFARM_BUILDING;
	public const int TYPE_DOCK = BUILDING_TYPE_BERTH;
	public const int TYPE_UFO = BUILDING_TYPE_EVENT;
	public const int TYPE_ELEVATOR = BUILDING_TYPE_ELEVATOR;
	/// <summary>
	/// Unlike the other aliases, this one takes its value from ItemTypeEnum.HEROQUEST cast to int
	/// rather than from a building type constant.
	/// </summary>
	public const int TYPE_OUTSIDE = (int)ItemTypeEnum.HEROQUEST;
	public const int TREE_HOME = BUILDING_TYPE_TREE;
	public const int RARE_CAT_HOUSE = BUILDING_TYPE_PLANT;
	public const int TYPE_HOME_FIVE_CAT_PLACE = BUILDING_TYPE_ROCKPLANT;

	/// <summary>
	/// These are static fields, not const, so they can be reassigned at runtime. They start with
	/// the same values as BUILDING_SUBTYPE_HEATER_FRONT and BUILDING_SUBTYPE_HEATER_BACK.
	/// </summary>
	public static int BUILDING_ID_HEATER_1 = 1366;
	public static int BUILDING_ID_HEATER_2 = 1367;


	/// <summary>
	/// The animal subtypes 210, 200, 230 and 220 are the same numbers as the group types FC_5_0,
	/// FC_6_0, FC_7_0 and FC_8_0 below.
	/// </summary>
	public const int BUILDING_SUBTYPE_COOP = 210;
	public const int BUILDING_SUBTYPE_COWSHED = 200;
	public const int BUILDING_SUBTYPE_PIGSTY = 230;
	public const int BUILDING_SUBTYPE_FOLD = 220;
	public const int BUILDING_SUBTYPE_BED = 1;
    public const int BUILDING_SUBTYPE_PUMPKIN = 1365;
    public const int BUILDING_SUBTYPE_HEATER_FRONT = 1366;
    public const int BUILDING_SUBTYPE_HEATER_BACK = 1367;
	public const int BUILDING_SUBTYPE_WINTER_BALL = 1374;
	public const int BUILDING_SUBTYPE_EVENT = 1386;
	public const int BUILDING_SUBTYPE_ELEVATOR = 1387;


	/// <summary>
	/// Values for group_type. GetFirstAvailableBuildingBySubTypeExcludingList checks the caller's
	/// ids against group_type. The numbers are not unique across names: BED and FL_1 are both 1,
	/// and ELEVATOR equals BUILDING_SUBTYPE_ELEVATOR.
	/// </summary>
	public const int BUILDING_GROUP_TYPE_BED = 1;
	public const int GROUP_TYPE_BED = BUILDING_GROUP_TYPE_BED;
	public const int BUILDING_GROUP_TYPE_TRSH_1 = 1200;
	public const int BUILDING_GROUP_TYPE_TRSH_2 = 1201;
	public const int BUILDING_GROUP_TYPE_TRSH_18 = 1217;
	public const int BUILDING_GROUP_TYPE_TRSH_19 = 1218;
	public const int BUILDING_GROUP_TYPE_TRSH_3 = 1202;
	public const int BUILDING_GROUP_TYPE_TRSH_4 = 1203;
	public const int BUILDING_GROUP_TYPE_TRSH_11 = 1210;
	public const int BUILDING_GROUP_TYPE_TRSH_31 = 1230;
	public const int BUILDING_GROUP_TYPE_TRSH_7 = 1206;
	public const int BUILDING_GROUP_TYPE_TRSH_5 = 1204;
	public const int BUILDING_GROUP_TYPE_TRSH_6 = 1205;
	public const int BUILDING_GROUP_TYPE_TRSH_14 = 1213;
	public const int BUILDING_GROUP_TYPE_TRSH_29 = 1228;
	public const int BUILDING_GROUP_TYPE_TRSH_30 = 1229;
	public const int BUILDING_GROUP_TYPE_TRSH_23 = 1222;
	public const int BUILDING_GROUP_TYPE_TRSH_10 = 1209;
	public const int BUILDING_GROUP_TYPE_TRSH_32 = 1231;
	public const int BUILDING_GROUP_TYPE_TRSH_8 = 1207;
	public const int BUILDING_GROUP_TYPE_TRSH_9 = 1208;
	public const int BUILDING_GROUP_TYPE_TRSH_12 = 1211;
	public const int BUILDING_GROUP_TYPE_TRSH_20 = 1219;
	public const int BUILDING_GROUP_TYPE_TRSH_22 = 1221;
	public const int BUILDING_GROUP_TYPE_TRSH_25 = 1224;
	public const int BUILDING_GROUP_TYPE_TRSH_26 = 1225;
	public const int BUILDING_GROUP_TYPE_TRSH_27 = 1226;
	public const int BUILDING_GROUP_TYPE_TRSH_28 = 1227;
	public const int BUILDING_GROUP_TYPE_TRSH_17 = 1216;
	public const int BUILDING_GROUP_TYPE_BD_1 = 1000;
	public const int BUILDING_GROUP_TYPE_BD_2 = 10;
	public const int BUILDING_GROUP_TYPE_BD_3 = 20;
    public const int BUILDING_GROUP_TYPE_TRSH_33 = 1232;
	public const int BUILDING_GROUP_TYPE_FL_1 = 1;
	public const int BUILDING_GROUP_TYPE_FC_1 = 400;
	public const int BUILDING_GROUP_TYPE_FC_2_0 = 300;
	public const int BUILDING_GROUP_TYPE_FC_2_1 = 310;
	public const int BUILDING_GROUP_TYPE_FC_3 = 410;
	public const int BUILDING_GROUP_TYPE_FC_4 = 420;
	public const int BUILDING_GROUP_TYPE_FC_5_0 = 210;
	public const int BUILDING_GROUP_TYPE_FC_5_1 = 211;
	public const int BUILDING_GROUP_TYPE_FC_5_2 = 212;
	public const int BUILDING_GROUP_TYPE_FC_6_0 = 200;
	public const int BUILDING_GROUP_TYPE_FC_6_1 = 201;
	public const int BUILDING_GROUP_TYPE_FC_6_2 = 202;
	public const int BUILDING_GROUP_TYPE_FC_7_0 = 230;
	public const int BUILDING_GROUP_TYPE_FC_8_0 = 220;
	public const int BUILDING_GROUP_TYPE_FC_8_1 = 221;
	public const int BUILDING_GROUP_TYPE_FC_9 = 580;
	public const int BUILDING_GROUP_TYPE_FC_10 = 540;
	public const int BUILDING_GROUP_TYPE_FC_11 = 480;
	public const int BUILDING_GROUP_TYPE_FC_12 = 590;
	public const int BUILDING_GROUP_TYPE_FC_13 = 450;
	public const int BUILDING_GROUP_TYPE_FC_14 = 440;
	public const int BUILDING_GROUP_TYPE_FC_15 = 430;
	public const int BUILDING_GROUP_TYPE_FC_16 = 560;
	public const int BUILDING_GROUP_TYPE_FC_18 = 470;
	public const int BUILDING_GROUP_TYPE_FC_19 = 500;
	public const int BUILDING_GROUP_TYPE_FC_20 = 530;
	public const int BUILDING_GROUP_TYPE_FC_21 = 510;
	public const int BUILDING_GROUP_TYPE_FC_22 = 490;
	public const int BUILDING_GROUP_TYPE_FC_23 = 520;
	public const int BUILDING_GROUP_TYPE_FC_24 = 570;
	public const int BUILDING_GROUP_TYPE_FC_25 = 550;
	public const int BUILDING_GROUP_TYPE_FC_26 = 600;
	public const int BUILDING_GROUP_TYPE_FC_27 = 610;
	public const int BUILDING_GROUP_TYPE_PRISTAN = 30;
	public const int BUILDING_GROUP_TYPE_AIRPORT = 40;
	public const int BUILDING_GROUP_TYPE_MINE = 460;
	public const int BUILDING_GROUP_TYPE_WORKSHOP = 4000;
	public const int BUILDING_GROUP_TYPE_ROCKPLANT = 5000;
	public const int BUILDING_GROUP_TYPE_TR_1 = 151;
	public const int BUILDING_GROUP_TYPE_TR_2 = 155;
	public const int BUILDING_GROUP_TYPE_TR_7 = 156;
	public const int BUILDING_GROUP_TYPE_TR_8 = 154;
	public const int BUILDING_GROUP_TYPE_TR_9 = 152;
	public const int BUILDING_GROUP_TYPE_TR_10 = 153;
	public const int BUILDING_GROUP_TYPE_TR_11 = 150;
	public const int BUILDING_GROUP_TYPE_TR_12 = 157;
	public const int BUILDING_GROUP_TYPE_DC_F = 1300;
	public const int BUILDING_GROUP_TYPE_DC_FLOWERBED = 1301;
	public const int BUILDING_GROUP_TYPE_DC_FLOWERBED2 = 1302;
	public const int BUILDING_GROUP_TYPE_DC_FLOWERBED3 = 1303;
	public const int BUILDING_GROUP_TYPE_DC_FLOWERBED4 = 1304;
	public const int BUILDING_GROUP_TYPE_DC_FLOWERBED5 = 1305;
	public const int BUILDING_GROUP_TYPE_DC_BUSH_1 = 1306;
	public const int BUILDING_GROUP_TYPE_DC_TULIP = 1307;
	public const int BUILDING_GROUP_TYPE_DC_BUSH2 = 1308;
	public const int BUILDING_GROUP_TYPE_DC_LOGS = 1309;
	public const int BUILDING_GROUP_TYPE_DC_STRAW = 1310;
	public const int BUILDING_GROUP_TYPE_DC_STUMP = 1311;
    public const int BUILDING_GROUP_TYPE_DC_GNOME = 1312;
    public const int BUILDING_GROUP_TYPE_DC_HOURGLASS = 1313;
    public const int BUILDING_GROUP_TYPE_DC_BIRDHOUSE = 1314;
    public const int BUILDING_GROUP_TYPE_DC_BENCH2 = 1315;
    public const int BUILDING_GROUP_TYPE_DC_STREETLIGHT = 1316;
    public const int BUILDING_GROUP_TYPE_DC_TABLE = 1317;
    public const int BUILDING_GROUP_TYPE_DC_WELL = 1318;
    public const int BUILDING_GROUP_TYPE_DC_GRILL = 1319;
    public const int BUILDING_GROUP_TYPE_DC_SEESAW = 1320;
    public const int BUILDING_GROUP_TYPE_DC_BENCH = 1321;
	public const int BUILDING_GROUP_TYPE_DC_FENCE1 = 1322;
	public const int BUILDING_GROUP_TYPE_DC_FENCE2 = 1323;
	public const int BUILDING_GROUP_TYPE_DC_FENCE3 = 1324;
	public const int BUILDING_GROUP_TYPE_DC_FENCE4 = 1325;
	public const int BUILDING_GROUP_TYPE_DC_ROAD1 = 1326;
	public const int BUILDING_GROUP_TYPE_DC_ROAD2 = 1327;
	public const int BUILDING_GROUP_TYPE_DC_ROAD3 = 1328;
	public const int BUILDING_GROUP_TYPE_DC_ROAD4 = 1329;
	public const int BUILDING_GROUP_TYPE_DC_ROAD5 = 1330;
	public const int BUILDING_GROUP_TYPE_DC_ROAD6 = 1331;
	public const int BUILDING_GROUP_TYPE_DC_ROAD7 = 1332;
	public const int BUILDING_GROUP_TYPE_DC_ROAD8 = 1333;
	public const int BUILDING_GROUP_TYPE_DC_ROAD9 = 1334;
	public const int BUILDING_GROUP_TYPE_DC_ROAD10 = 1335;
	public const int BUILDING_GROUP_TYPE_DC_ROAD11 = 1336;
	public const int BUILDING_GROUP_TYPE_DC_ROAD12 = 1337;
	public const int BUILDING_GROUP_TYPE_TRSH_34 = 1233;
	public const int BUILDING_GROUP_TYPE_TRSH_35 = 1234;
	public const int BUILDING_GROUP_TYPE_TRSH_36 = 1235;
	public const int BUILDING_GROUP_TYPE_TRSH_37 = 1236;
	public const int BUILDING_GROUP_TYPE_TRSH_38 = 1237;
	public const int BUILDING_GROUP_TYPE_TRSH_39 = 1238;
	public const int BUILDING_GROUP_TYPE_TRSH_40 = 1239;
	public const int BUILDING_GROUP_TYPE_TRSH_41 = 1240;
	public const int BUILDING_GROUP_TYPE_TRSH_42 = 1241;
	public const int BUILDING_GROUP_TYPE_TRSH_43 = 1242;
	public const int BUILDING_GROUP_TYPE_LOTTERY = 60;
	public const int BUILDING_GROUP_TYPE_ELEVATOR = 1387;

	public string name;
	public string description;
	public string const_name;
	/// <summary>
	/// One of the BUILDING_TYPE_* values; it picks the branch in every switch and type check in
	/// this class.
	/// </summary>
	public int type;
	public int upgrade_time;
	/// <summary>
	/// Identifies a building variant within a sub_type. It is the value matched against the
	/// exclusion list when choosing the next buildable variant.
	/// </summary>
	public int group_type;
	/// <summary>
	/// Ownership limits in IsAvailable are counted per sub_type, so all variants that share a
	/// sub_type share one limit.
	/// </summary>
	public int sub_type;
	public int width;
	public int height;
	/// <summary>
	/// Only rows with level 1 are counted for limits or returned by
	/// GetFirstAvailableBuildingBySubTypeExcludingList.
	/// </summary>
	public int level;
	public string image;
	/// <summary>
	/// Minimum player level for IsAvailable. It also serves as the unlock level when rows are
	/// counted against a player level.
	/// </summary>
	public int user_level;
	public int specific_1;
	public int specific_2;
	public int specific_3;
	/// <summary>
	/// For trees, both MaxBuildingCountByLevel and MaxBuildingCountTotal return this value as the
	/// limit.
	/// </summary>
	public int specific_4;
	public int need_finalize;
	public int in_shop;
	public int notification;
	public List<BuildingCostConfiguration> cost;
	public List<BuildingFinalizeCostConfiguration> finalizeCost;
	public List<BuildingFinalizeRewardConfiguration> finalizeReward;

	public string IconName
	{
		get
		{
			// Appends "_i" to image, so an image of "barn" gives the icon name "barn_i".
			return image + "_i";
		}
	}

	public string PrefabName
	{
		get
		{
            // Decorations and the rock plant load their prefab by const_name. Every other type
            // loads it by image.
            return IsDecoration(type) || type == BUILDING_TYPE_ROCKPLANT ? const_name : image;
		}
	}

    /// <summary>
    /// Limit at the player's current level. Plants use max_beds of the current level row. Factories
    /// and animals count level-1 rows of the same sub_type unlocked at or below the player's level:
    /// with rows unlocking at 3, 7 and 12 and a player at level 8, the limit is 2. Trees use
    /// specific_4, and every other type gets 1.
    /// </summary>
    public int MaxBuildingCountByLevel
    {
        get
        {
            switch (type)
            {
                case BUILDING_TYPE_PLANT:
                    return LevelConfiguration.getCurrentLevelConfiguration().max_beds;
                case BUILDING_TYPE_FACTORY:
                case BUILDING_TYPE_ANIMALS: 
                    int userLevel = GameManager.instance.gameState.getUserLevel();
                    return GetBuildingsCountBySubTypeAndLevel(sub_type, userLevel);
                case BUILDING_TYPE_TREE:
                    return specific_4;
                default: 
                    return 1;
            }
        }
    }

    /// <summary>
    /// Same branches as MaxBuildingCountByLevel, but with no level cap on the result.
    /// </summary>
    public int MaxBuildingCountTotal
    {
        get
        {
            switch (type)
            {
                case BUILDING_TYPE_PLANT:
                    // Reads max_beds from the last entry of the levels list, rather than from the
                    // player's current level.
                    return GameConfiguration.levels.list[GameConfiguration.levels.list.Count - 1].max_beds;
                case BUILDING_TYPE_FACTORY:
                case BUILDING_TYPE_ANIMALS: 
                    // Passing 10000 as the level lets every level-1 row of the sub_type count
                    // whose user_level is 10000 or lower.
                    return GetBuildingsCountBySubTypeAndLevel(sub_type, 10000);
                case BUILDING_TYPE_TREE:
                    return specific_4;
                default: 
                    return 1;
            }
        }
    }

    public bool IsAvailable
    {
        get
        {
            // The rock plant ignores user_level. It is unavailable once one exists, and otherwise
            // follows the mine's Finalized flag.
            if (type == BUILDING_TYPE_ROCKPLANT)
            {
                UserBuilding building = GameManager.instance.gameState.GetBuildingByType(BUILDING_TYPE_ROCKPLANT);
                if (building != null)
                {
                    return false;
                }
                
                UserBuilding mine = GameManager.instance.gameState.GetBuildingByType(BUILDING_TYPE_MINE);
                return mine.Finalized;
            }

            // For all other types the level gate comes first, so a player below user_level gets
            // false even for decorations.
            int currentUserLevel = GameManager.instance.gameState.getUserLevel();
            if (currentUserLevel < user_level)
            {
                return false;
            }
            else
            {
                // Decorations return true here, before any ownership count is made.
                if (IsDecoration(type))
                {
                    return true;
                }

                var existingUserBuildingsBySubtype = GameManager.instance.gameState.GetBuildingsBySubType(sub_type);
                int currentBuildingsCount = existingUserBuildingsBySubtype.Count;

                // Strict comparison: with a limit of 5 and 5 owned, 5 < 5 is false and the
                // building is unavailable.
                if (currentBuildingsCount < MaxBuildingCountByLevel)
                {	
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// These types skip the ownership count in IsAvailable, so any number can be placed.
    /// </summary>
    public static bool IsDecoration(int buildingType)
    {
        return buildingType == BUILDING_TYPE_FENCE || buildingType == BUILDING_TYPE_ROAD || buildingType == BUILDING_TYPE_ROAD_CUSTOM || buildingType == BUILDING_TYPE_DECOR || buildingType == BUILDING_TYPE_COLLECTION_DECOR;
    }

    public static bool isRoad(int buildingType)
    {
        return buildingType == BUILDING_TYPE_ROAD || buildingType == BUILDING_TYPE_ROAD_CUSTOM;
    }

    public static bool isFence(int buildingType)
    {
        return buildingType == BUILDING_TYPE_FENCE;
    }

    /// <summary>
    /// Roads, fences and the rock plant cannot be rotated. Every other type can, including decor
    /// and collection decor.
    /// </summary>
    public static bool CanRotateBuilding(int buildingType)
    {
        return !isRoad(buildingType) && !isFence(buildingType)  && !(buildingType == BUILDING_TYPE_ROCKPLANT);
    }

    public static int GetBuildingsCountBySubTypeAndLevel(int subType, int maxUserLevel)
    {
        // Rows with a level other than 1 for the same sub_type are not counted. A user_level equal
        // to maxUserLevel is counted.
        return GameConfiguration.buildings.list.Count(building => building.sub_type == subType && building.level == 1 && building.user_level <= maxUserLevel);
    }
	
	public BuildingCostConfiguration ValuableCost
	{
		get
		{
			// Returns the first entry, in list order, that costs diamonds or money. If there is
			// none, it returns null.
			foreach (var buildingCost in cost)
			{
				if (buildingCost.item_id == ItemConfiguration.ITEM_DIAMONDS || buildingCost.item_id == ItemConfiguration.ITEM_MONEY)
				{
					return buildingCost;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Walks the buildings list in order and returns the first level-1 row of subType whose
	/// group_type is not in the list. The list is checked against group_type, not id. For example,
	/// with group types 210, 211 and 212 and a list of {210}, the first row holding 211 or 212 is
	/// returned. If every variant is listed, it returns null.
	/// </summary>
	public static BuildingConfiguration GetFirstAvailableBuildingBySubTypeExcludingList(int subType, List<int> builtBuildingsIds)
	{
		foreach (var building in GameConfiguration.buildings.list)
		{
			if (building.level == 1 && building.sub_type == subType && !builtBuildingsIds.Contains(building.group_type))
			{
				return building;
			}
		}

		return null;
	}

}
