/*
 * Loads every configuration table into a StateHolder in the static constructor, then answers
 * queries over them. Lookups by id read a holder's dict, while the other queries scan its list
 * with LINQ: ListBy returns a new list that may be empty, and FirstOrDefault returns null when
 * nothing matches. After loading, the constructor copies each building's cost rows onto it and
 * reads version and test_group from the custom variables, so those tables must load before these
 * steps. The pack, restriction and ad queries read the player's level and payments from
 * GameManager.instance.gameState at call time, so they work only once that state exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;

/// <summary>
/// Every configuration table of the game, read once from Resources/Configuration/&lt;name&gt;.json
/// (a JSON object with a "RECORDS" array) on the first access to any of them.
/// </summary>
public static class GameConfiguration
{
	/// <summary>
	/// Holds the same id as ItemConfiguration.ITEM_MONEY, so a cost given in COINS and one given in
	/// money items name the same item.
	/// </summary>
	public const int COINS = ItemConfiguration.ITEM_MONEY;

	/// <summary>
	/// Read from the "version" custom variable at load; Convert.ToInt32 turns a missing variable
	/// (null) into 0.
	/// </summary>
	public static int version;
	public static int testGroup;

	/// <summary>
	/// Each holder is filled once by the static constructor; queries below scan holder.list and
	/// look up by id through holder.dict. The fields are public and writable, so assigning one
	/// replaces that table for every later query.
	/// </summary>
	public static StateHolder<ItemConfiguration> items;
	public static StateHolder<BuildingConfiguration> buildings;
	public static StateHolder<BuildingCostConfiguration> buildingsCost;
	public static StateHolder<BuildingFinalizeCostConfiguration> buildingsFinalizeCost;
	public static StateHolder<BuildingFinalizeRewardConfiguration> buildingsFinalizeReward;
	public static StateHolder<BuildingQuestConfiguration> buildingQuestConfiguration;
	public static StateHolder<LevelConfiguration> levels;
	public static StateHolder<LevelRewardConfiguration> levelRewardConfiguration;
	public static StateHolder<SeedConfiguration> seedConfiguration;
	public static StateHolder<SeedCostConfiguration> seedCostConfiguration;
	public static StateHolder<SeedRewardConfiguration> seedRewardConfiguration;
	public static StateHolder<TreeRewardConfiguration> treeRewardConfiguration;
	public static StateHolder<AnimalConfiguration> animalConfiguration;
	public static StateHolder<AnimalRecipeResultConfiguration> animalRecipeResultConfiguration;
	public static StateHolder<RecipeConfiguration> recipeConfiguration;
	public static StateHolder<RecipeBuildingConfiguration> recipeBuildingConfiguration;
	public static StateHolder<RecipeIngredientConfiguration> recipeIngredientConfiguration;
	public static StateHolder<RecipeResultConfiguration> recipeResultConfiguration;
	public static StateHolder<ExtensionConfiguration> extensionConfiguration;
	public static StateHolder<ExtensionCostConfiguration> extensionCostConfiguration;
	public static StateHolder<ExtensionFinalizeCostConfiguration> extensionFinalizeCostConfiguration;
	public static StateHolder<ExtensionFinalizeRewardConfiguration> extensionFinalizeRewardConfiguration;
	public static StateHolder<NewBoatCostConfiguration> newBoatCostConfiguration;
	public static StateHolder<MineCostConfiguration> mineCostConfiguration;
	public static StateHolder<MineRewardConfiguration> mineRewardConfiguration;
	public static StateHolder<Region> regionsConfiguration;
	public static StateHolder<SpecialOrderConfiguration> specialOrderConfiguration;
	public static StateHolder<HeroConfiguration> heroConfiguration;
	public static StateHolder<HeroOrderTextConfiguration> heroOrderTextConfiguration;
	public static StateHolder<HeroRewardStringConfiguration> heroRewardStringConfiguration;
	public static StateHolder<AchievementConfiguration> achievementConfiguration;
	public static StateHolder<AchievementRewardConfiguration> achievementRewardConfiguration;
	public static StateHolder<DailyConfiguration> dailyConfiguration;
	public static StateHolder<DailyRewardConfiguration> dailyRewardConfiguration;
	public static StateHolder<ItemPackConfiguration> itemPackConfiguration;
	public static StateHolder<ItemPackCostConfiguration> itemPackCostConfiguration;
	public static StateHolder<ItemPackResultConfiguration> itemPackResultConfiguration;
	public static StateHolder<ActionRestrictionConfiguration> actionRestrictionConfiguration;
	public static StateHolder<SubscriptionConfiguration> subscriptionConfiguration;
	public static StateHolder<RoomConfiguration> roomConfiguration;
	public static StateHolder<CollectionRewardConfiguration> collectionRewardConfiguration;
	public static StateHolder<StartBuildingConfiguration> startBuildings;
	public static StateHolder<StartInventoryConfiguration> startInventoryConfiguration;
	public static StateHolder<AdsConditionsConfiguration> adsConditions;
	public static StateHolder<AdsRewardsConfiguration> adsRewards;
	public static StateHolder<CustomVariables> customVariables;

	/// <summary>
	/// JsonUtility fills only serializable types and matches fields by name, so RECORDS must keep
	/// the exact key used in the JSON files.
	/// </summary>
	[Serializable]
	private class Records<T>
	{
		public List<T> RECORDS;
	}

	/// <summary>
	/// If a resource is missing or fails to parse, the exception escapes the static constructor;
	/// the class then stays uninitialized, and every later access to it throws a
	/// TypeInitializationException.
	/// </summary>
	static GameConfiguration()
	{
		items = Load<ItemConfiguration>("items");
		buildings = Load<BuildingConfiguration>("buildings");
		buildingsCost = Load<BuildingCostConfiguration>("building_cost");
		buildingsFinalizeCost = Load<BuildingFinalizeCostConfiguration>("building_finalize_cost");
		buildingsFinalizeReward = Load<BuildingFinalizeRewardConfiguration>("building_finalize_reward");
		buildingQuestConfiguration = Load<BuildingQuestConfiguration>("building_quests");
		levels = Load<LevelConfiguration>("levels");
		levelRewardConfiguration = Load<LevelRewardConfiguration>("level_rewards");
		seedConfiguration = Load<SeedConfiguration>("seeds");
		seedCostConfiguration = Load<SeedCostConfiguration>("seed_cost");
		seedRewardConfiguration = Load<SeedRewardConfiguration>("seed_rewards");
		treeRewardConfiguration = Load<TreeRewardConfiguration>("tree_rewards");
		animalConfiguration = Load<AnimalConfiguration>("animals");
		animalRecipeResultConfiguration = Load<AnimalRecipeResultConfiguration>("animal_results");
		recipeConfiguration = Load<RecipeConfiguration>("recipes");
		recipeBuildingConfiguration = Load<RecipeBuildingConfiguration>("recipe_buildings");
		recipeIngredientConfiguration = Load<RecipeIngredientConfiguration>("recipe_ingredients");
		recipeResultConfiguration = Load<RecipeResultConfiguration>("recipe_results");
		extensionConfiguration = Load<ExtensionConfiguration>("extensions");
		extensionCostConfiguration = Load<ExtensionCostConfiguration>("extension_cost");
		extensionFinalizeCostConfiguration = Load<ExtensionFinalizeCostConfiguration>("extension_finalize_cost");
		extensionFinalizeRewardConfiguration = Load<ExtensionFinalizeRewardConfiguration>("extension_finalize_reward");
		newBoatCostConfiguration = Load<NewBoatCostConfiguration>("new_boat_cost");
		mineCostConfiguration = Load<MineCostConfiguration>("mine_cost");
		mineRewardConfiguration = Load<MineRewardConfiguration>("mine_rewards");
		regionsConfiguration = Load<Region>("regions");
		specialOrderConfiguration = Load<SpecialOrderConfiguration>("special_orders");
		heroConfiguration = Load<HeroConfiguration>("heroes");
		heroOrderTextConfiguration = Load<HeroOrderTextConfiguration>("hero_order_texts");
		heroRewardStringConfiguration = Load<HeroRewardStringConfiguration>("hero_reward_strings");
		achievementConfiguration = Load<AchievementConfiguration>("achievements");
		achievementRewardConfiguration = Load<AchievementRewardConfiguration>("achievement_rewards");
		dailyConfiguration = Load<DailyConfiguration>("daily");
		dailyRewardConfiguration = Load<DailyRewardConfiguration>("daily_rewards");
		itemPackConfiguration = Load<ItemPackConfiguration>("item_packs");
		itemPackCostConfiguration = Load<ItemPackCostConfiguration>("item_pack_cost");
		itemPackResultConfiguration = Load<ItemPackResultConfiguration>("item_pack_results");
		actionRestrictionConfiguration = Load<ActionRestrictionConfiguration>("action_restrictions");
		subscriptionConfiguration = Load<SubscriptionConfiguration>("subscriptions");
		roomConfiguration = Load<RoomConfiguration>("rooms");
		collectionRewardConfiguration = Load<CollectionRewardConfiguration>("collection_rewards");
		startBuildings = Load<StartBuildingConfiguration>("start_buildings");
		startInventoryConfiguration = Load<StartInventoryConfiguration>("start_inventory");
		adsConditions = Load<AdsConditionsConfiguration>("ads_conditions");
		adsRewards = Load<AdsRewardsConfiguration>("ads_rewards");
		customVariables = Load<CustomVariables>("custom_variables");

		// Each building carries its own cost rows (the craft panel prices an upgrade from them).
		foreach (BuildingConfiguration building in buildings.list)
			building.cost = GetBuildingCost(building.id);

		// A missing variable yields 0, but a value that is not a whole number throws
		// FormatException here, inside the static constructor.
		version = Convert.ToInt32(GetCustomVariable("version"));
		testGroup = Convert.ToInt32(GetCustomVariable("test_group"));
	}

	/// <summary>
	/// The path is relative to a Resources folder and has no file extension; Resources.Load returns
	/// null for a missing asset, and asset.text then throws.
	/// </summary>
	private static StateHolder<T> Load<T>(string name) where T : BaseIdClass
	{
		TextAsset asset = Resources.Load<TextAsset>("Configuration/" + name);
		return new StateHolder<T>(JsonUtility.FromJson<Records<T>>(asset.text).RECORDS);
	}

	/// <summary>
	/// Scans the whole table on every call and keeps file order; no match gives an empty list,
	/// never null.
	/// </summary>
	private static List<T> ListBy<T>(StateHolder<T> holder, Func<T, bool> match) where T : BaseIdClass
	{
		return holder.list.Where(match).ToList();
	}

	/// <summary>
	/// Id lookups go through the holder's dict and, unlike the FirstOrDefault queries further down,
	/// have no null fallback here.
	/// </summary>
	public static ItemConfiguration GetItem(int id)
	{
		return items.dict[id];
	}

	public static BuildingConfiguration GetBuilding(int id)
	{
		return buildings.dict[id];
	}

	/// <summary>
	/// Finds the upgrade by group_type and the next level: a level 2 building finds the level 3 row
	/// of its group. Returns null at the highest level, and the first match in file order if two
	/// rows share a level.
	/// </summary>
	public static BuildingConfiguration GetNextLevelBuilding(BuildingConfiguration building)
	{
		return buildings.list.FirstOrDefault(next => next.group_type == building.group_type && next.level == building.level + 1);
	}

	/// <summary>
	/// Also called by the static constructor to fill each building's cost list, so both paths give
	/// the same rows.
	/// </summary>
	public static List<BuildingCostConfiguration> GetBuildingCost(int buildingId)
	{
		return ListBy(buildingsCost, cost => cost.building_id == buildingId);
	}

	public static List<BuildingFinalizeCostConfiguration> GetBuildingFinalizeCost(int buildingId)
	{
		return ListBy(buildingsFinalizeCost, cost => cost.building_id == buildingId);
	}

	public static List<BuildingFinalizeRewardConfiguration> GetBuildingFinalizeReward(int buildingId)
	{
		return ListBy(buildingsFinalizeReward, reward => reward.building_id == buildingId);
	}

	public static List<ExtensionCostConfiguration> GetExtensionCost(int extensionId)
	{
		return ListBy(extensionCostConfiguration, cost => cost.extension_id == extensionId);
	}

	public static List<ExtensionFinalizeCostConfiguration> GetExtensionFinalizeCost(int extensionId)
	{
		return ListBy(extensionFinalizeCostConfiguration, cost => cost.extension_id == extensionId);
	}

	public static List<ExtensionFinalizeRewardConfiguration> GetExtensionFinalizeReward(int extensionId)
	{
		return ListBy(extensionFinalizeRewardConfiguration, reward => reward.extension_id == extensionId);
	}

	public static RecipeConfiguration GetRecipe(int id)
	{
		return recipeConfiguration.dict[id];
	}

	public static List<RecipeIngredientConfiguration> GetRecipeCost(int recipeId)
	{
		return ListBy(recipeIngredientConfiguration, ingredient => ingredient.recipe_id == recipeId);
	}

	public static List<RecipeResultConfiguration> GetRecipeResult(int recipeId)
	{
		return ListBy(recipeResultConfiguration, result => result.recipe_id == recipeId);
	}

	public static SeedConfiguration GetSeed(int id)
	{
		return seedConfiguration.dict[id];
	}

	public static List<SeedCostConfiguration> GetSeedCost(int seedId)
	{
		return ListBy(seedCostConfiguration, cost => cost.seed_id == seedId);
	}

	public static List<SeedRewardConfiguration> GetSeedReward(int seedId)
	{
		return ListBy(seedRewardConfiguration, reward => reward.seed_id == seedId);
	}

	public static AnimalConfiguration GetAnimal(int id)
	{
		return animalConfiguration.dict[id];
	}

	public static List<AnimalRecipeResultConfiguration> GetAnimalResult(int animalId)
	{
		return ListBy(animalRecipeResultConfiguration, result => result.animal_id == animalId);
	}

	/// <summary>
	/// The reward of the given harvest (1-based) of a tree; empty when the tree has no such harvest.
	/// </summary>
	public static List<UserItem> GetTreeReward(int buildingId, int growCount)
	{
		// Both keys must match: building 5 with growCount 2 takes only rows with building_id 5 and
		// grow_count 2, each turned into a UserItem of item_id and item_count.
		return treeRewardConfiguration.list
			.Where(reward => reward.building_id == buildingId && reward.grow_count == growCount)
			.Select(reward => new UserItem(reward.item_id, reward.item_count)).ToList();
	}

	public static RoomConfiguration GetRoom(int id)
	{
		return roomConfiguration.dict[id];
	}

	/// <summary>
	/// Collection items name their room in item_sub_type.
	/// </summary>
	public static List<ItemConfiguration> GetRoomItems(int roomId)
	{
		// Only collection items count; other item types may use item_sub_type for something else.
		return ListBy(items, item => item.item_type == ItemConfiguration.ITEM_TYPE_COLLECTION && item.item_sub_type == roomId);
	}

	public static int GetRoomForItem(int itemId)
	{
		// Returns item_sub_type without checking the item type, so the answer is a room only for
		// collection items.
		return GetItem(itemId).item_sub_type;
	}

	public static DailyRewardConfiguration GetDailyReward(int id)
	{
		return dailyRewardConfiguration.dict[id];
	}

	public static AchievementConfiguration GetAchievement(int achievementType, int level)
	{
		// Needs both type and level to match; null when the achievement has no row for that level.
		return achievementConfiguration.list.FirstOrDefault(achievement => achievement.achievement_type == achievementType && achievement.level == level);
	}

	public static string GetCustomVariable(string name)
	{
		// The first row with the name wins; null when there is none, which the Convert.ToInt32
		// callers here read as 0.
		CustomVariables variable = customVariables.list.FirstOrDefault(customVariable => customVariable.name == name);
		return variable == null ? null : variable.value;
	}

	public static string GetTranslation(string key)
	{
		// Reads LanguageManager.Instance on each call, so the text follows whatever language is
		// active at that moment.
		return LanguageManager.Instance.GetTextValue(key);
	}

	/// <summary>
	/// How many items a day may be bought for a video at the given level: none below
	/// item_for_ad_min_level.
	/// </summary>
	public static int GetItemForAdCount(int userLevel)
	{
		// With a minimum level of 5 and a count of 3, level 4 gets 0 and level 5 gets 3. A missing
		// minimum-level variable reads as 0, which lets every level through.
		if (userLevel < Convert.ToInt32(GetCustomVariable("item_for_ad_min_level")))
		{
			return 0;
		}
		return Convert.ToInt32(GetCustomVariable("item_for_ad_count"));
	}

	/// <summary>
	/// The number of reward letters a hero has.
	/// </summary>
	public static int GetRewardStringsCount(int heroId)
	{
		// Counts rows only; their contents are not checked.
		return heroRewardStringConfiguration.list.Count(rewardString => rewardString.hero_id == heroId);
	}

	public static List<ItemPackConfiguration> GetItemPacksWithActionTypes(int actionType)
	{
		return ListBy(itemPackConfiguration, pack => pack.action_type == actionType);
	}

	public static ItemPackConfiguration GetSuitcase()
	{
		// The first pack flagged IsSuitcase in file order, or null.
		return itemPackConfiguration.list.FirstOrDefault(pack => pack.IsSuitcase);
	}

	public static ItemPackCostConfiguration GetItemPackCostConfiguration(int packId)
	{
		// Only the first cost row of a pack is returned; any later rows for the same pack are
		// never seen.
		return itemPackCostConfiguration.list.FirstOrDefault(cost => cost.item_pack_id == packId);
	}

	/// <summary>
	/// The results of a pack for the player's current level.
	/// </summary>
	public static List<ItemPackResultConfiguration> GetItemPackResultConfigurations(int packId)
	{
		// The level is read once per call. Both bounds are inclusive: a row with min 3 and max 5
		// matches levels 3, 4 and 5, but not 6.
		int userLevel = GameManager.instance.gameState.getUserLevel();
		return ListBy(itemPackResultConfiguration, result => result.item_pack_id == packId
			&& userLevel >= result.min_user_level && userLevel <= result.max_user_level);
	}

	public static ItemPackResultConfiguration GetItemPackResultForAction(int actionId)
	{
		// Treats the action id as a pack id and gives that pack's first result for the current
		// level, or null.
		return GetItemPackResultConfigurations(actionId).FirstOrDefault();
	}

	/// <summary>
	/// A pack may start only when all its restrictions hold: condition type 1 asks for at least
	/// that user level, 2 for at least that many payments, 5 caps the lifetime pay sum.
	/// </summary>
	public static bool CheckActionRestrictions(ItemPackConfiguration itemPack)
	{
		// The level and payment figures are read live from the game state, so the answer can
		// change between calls.
		GameState gameState = GameManager.instance.gameState;
		foreach (ActionRestrictionConfiguration restriction in actionRestrictionConfiguration.list)
		{
			// Only rows for this pack matter; a pack with no rows passes.
			if (restriction.action_id != itemPack.id)
			{
				continue;
			}
			// && binds tighter than ||, so each condition type is paired with its own comparison.
			// Condition types other than 1, 2 and 5 match none of the branches and never block.
			// Example: type 5 with value 100 and a PaySum of 150 returns false.
			if (restriction.condition_type == 1 && gameState.getUserLevel() < restriction.condition_value
				|| restriction.condition_type == 2 && gameState.PayCount < restriction.condition_value
				|| restriction.condition_type == 5 && gameState.PaySum > restriction.condition_value)
			{
				// The first failing row ends the check; the rest are not read.
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// One use of a mine tool gives reward_count items, each drawn by prob weight among the
	/// rewards of that tool.
	/// </summary>
	public static List<int> GenerateMineRewards(ItemConfiguration tool)
	{
		List<int> rewards = new List<int>();
		// Only the tool's first cost row is used; its reward_count sets how many draws are made.
		MineCostConfiguration cost = mineCostConfiguration.list.FirstOrDefault(mineCost => mineCost.item_id == tool.id);
		List<MineRewardConfiguration> possible = ListBy(mineRewardConfiguration, reward => reward.cost_item_id == tool.id);
		int totalWeight = possible.Sum(reward => reward.prob);
		// Returns an empty list when the tool has no cost row or its weights sum to zero or less,
		// so a draw never runs on an empty range.
		if (cost == null || totalWeight <= 0)
		{
			return rewards;
		}
		for (int i = 0; i < cost.reward_count; i++)
		{
			// The int overload of Random.Range excludes the upper bound, so roll lies between 0
			// and totalWeight minus 1.
			int roll = UnityEngine.Random.Range(0, totalWeight);
			// Subtracts weights in list order until the roll goes negative. With weights 1 and 3
			// (total 4), roll 0 picks the first reward and rolls 1 to 3 pick the second, so their
			// chances are 1 in 4 and 3 in 4. Draws are independent, so the same item can come more
			// than once.
			foreach (MineRewardConfiguration reward in possible)
			{
				roll -= reward.prob;
				if (roll < 0)
				{
					rewards.Add(reward.item_id);
					break;
				}
			}
		}
		return rewards;
	}

	/// <summary>
	/// The first subscription of that type in file order, or null.
	/// </summary>
	public static SubscriptionConfiguration GetSubscriptionByType(short type)
	{
		return subscriptionConfiguration.list.FirstOrDefault(subscription => subscription.type == type);
	}

	/// <summary>
	/// Matches stringId exactly, case included; null when none matches.
	/// </summary>
	public static SubscriptionConfiguration GetSubscriptionByName(string stringId)
	{
		return subscriptionConfiguration.list.FirstOrDefault(subscription => subscription.stringId == stringId);
	}

	/// <summary>
	/// Looks up by the Google store product id, and the next method by the Apple one, so a purchase
	/// from either store leads to the same row; both return null for an unknown id.
	/// </summary>
	public static SubscriptionConfiguration GetSubscriptionByGoogleId(string googleId)
	{
		return subscriptionConfiguration.list.FirstOrDefault(subscription => subscription.google_id == googleId);
	}

	public static SubscriptionConfiguration GetSubscriptionByAppleId(string appleId)
	{
		return subscriptionConfiguration.list.FirstOrDefault(subscription => subscription.apple_id == appleId);
	}
}
