/*
 * Holds one player's saved farm progress and the rules that read and change it. The constructor
 * deserializes a save string into a temporary instance and FillGameState copies its holders and
 * counters across; an empty string instead builds the start inventory and buildings from
 * configuration, and DoAfterCreate finishes setup afterwards. Inventory changes go through
 * addWarehouse and decreaseWarehouse, which fire EventManager events and keep spending totals,
 * while the generic AddItems, TryToBuy and TryToCollect read item_id and item_count by reflection
 * so any cost or reward list can be passed. Orders, buildings, rooms, events and subscriptions are
 * found by linear scans over their StateHolder lists. saveGameState writes the same serialized
 * form to local storage and to the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Serializable so DataSaver can write and read the whole object; fields marked NonSerialized stay
/// out of the saved data, so isCorrupted and isEmpty describe only the load that produced this
/// instance.
/// </summary>
[System.Serializable]
public class GameState {

	/// <summary>
	/// File name handed to DataSaver.Save by saveGameState.
	/// </summary>
	public const string SAVE_NAME = "gameState.save";

	/// <summary>
	/// Stays false until DoAfterCreate completes; FillGameState does not copy it from the save, so
	/// a freshly loaded instance starts out false.
	/// </summary>
	public bool isLoaded = false;
	/// <summary>
	/// Set when deserializing or copying the save threw; FillGameState then never completed, so
	/// holders can be null and IsNormal should be checked before the state is used.
	/// </summary>
	[System.NonSerialized]
	public bool isCorrupted = false;
	/// <summary>
	/// True only when the constructor received an empty string and built a new game.
	/// </summary>
	[System.NonSerialized]
	public bool isEmpty = false;
	/// <summary>
	/// A holder is restored from the save only where FillGameState copies it; a null saved holder
	/// is replaced by an empty one, or by the configured start items and buildings for itemsHolder
	/// and buildingsHolder.
	/// </summary>
	public StateHolder<UserItem> itemsHolder;
	public StateHolder<UserBuilding> buildingsHolder;
	public StateHolder<UserOrder> ordersHolder;
	public StateHolder<UserOrderCost> orderCostsHolder;
	public StateHolder<UserOrderResult> orderResultsHolder;
	public StateHolder<UserSeed> seedsHolder;
	public StateHolder<UserAnimal> animalsHolder;
	public StateHolder<UserBoat> boatsHolder;
	public StateHolder<UserBoatCost> boatCostsHolder;
	public StateHolder<UserBoatReward> boatRewardsHolder;
	public StateHolder<UserExtension> extensionsHolder;
	public StateHolder<UserTree> treesHolder;
	public StateHolder<UserMineReward> mineRewardHolder;
	public StateHolder<UserAction> actionsHolder;
	public StateHolder<UserHeroQuest> heroQuests;
	public StateHolder<UserHeroRewards> heroRewards;
	public StateHolder<UserChest> heroChests;
	public StateHolder<UserRoom> roomsHolder;
	public StateHolder<UserEvent> userEvents;
	public StateHolder<UserCollectionReward> collectionRewards;
	public StateHolder<UserAchievement> userAchievements;
	public StateHolder<AchievementCount> achievementsCounts;
	public StateHolder<UserSubscription> userSubscriptions;
	public StateHolder<UserNotification> userNotifications;
	public SystemInfoContainer systemInfo; 

	/// <summary>
	/// These scalar and list fields are restored one by one in FillGameState, so one added here
	/// keeps its initializer value after a load unless it is copied there too; several use -1 as
	/// the not-set value.
	/// </summary>
	public int typhoonTimer = -1;
	public int startTime = 0;
	public int lastGeneratedOrderId = 0;
	public int lastStartOrderId = 0;
	public List<int> completedHeroOrders = new List<int>();
	public List<UserBoatCost> LastBoatCost = new List<UserBoatCost>();
	public List<string> CompletedTutorials = new List<string>();
	public List<string> RememberedTutorialsSteps = new List<string>();
	public int LastSessionStart = -1;
	public int NextDailyBonusAt = -1;
	public int CurrentDailyDay = 0;
	public int DaysInGame = 0;
	public bool SoundsEnabled = true;
	public bool MusicEnabled = true;
	public int BoughtBoats = 1;
	public int LastGeneratedBoatId = 0;
	public int BoatsWithoutExtensionMaterials = 0;
	public int GoldSpent = 0;
	public int CrystalsSpent = 0;
	/// <summary>
	/// Compared against restriction thresholds in CheckSamePayGroup.
	/// </summary>
	public float PaySum = 0;
	public int PayCount = 0;
	public List<int> UnwatchedBuildingGroupTypes = new List<int>();
	/// <summary>
	/// LastChestDay is compared with Helpers.GetTodayUnixTime and LastChestTime with the current
	/// time in DoAfterCreate to decide whether a new flying chest is generated.
	/// </summary>
	public int LastChestDay = -1;
	public int LastOpenedChestDay = -1;
	public int LastChestTime = -1;
	public bool FacebookIdIsSet = false;
	public bool FacebookIdEverSet = false;
	public bool LotteryPayed = false;
	public List<ItemWithCount> LotteryChests = new List<ItemWithCount>();
	public int RateMeLastTime = -1;
	public int RateMeCanceledTimes = 0;
	public bool RateMeDontShow = false;
	public int AdsLastDay = -1;
	public int AdsDailyCount = 0;
	public int AdsLastHour = -1;
	public int AdsHourlyCount = 0;
	public int OrdersCompleteCount = 0;
	public int OrdersCanceledCount = 0;
	public int BoatsSendCount = 0;
	public int OrdersFromLevelUp = 0;
	/// <summary>
	/// Replaced as a whole by CancelOrder, so it holds only the cost item ids of the most recently
	/// cancelled order.
	/// </summary>
	public List<int> CanceledOrderItems = new List<int>();
	public SuitcaseSuperdeal suitcaseSuperdeal;
	public bool TutorialNeighbourHelped = false;
	public bool TutorialNeighbourRewardTaken = false;
	public int UFOsSent = 0;
	public int UFOsSkipped = 0;
	public int UFOsProlonged = 0;
	public int SessionNum = 0;
	public int FirstSession = 0;
	/// <summary>
	/// -1 means not set; FillGameState turns a stored 0 into -1 so loaded and new games agree.
	/// </summary>
	public int action25CrystalsStartTime = -1;
	public int action25CrystalsFinishTime = -1;
	public int action25CoinsStartTime = -1;
	public int action25CoinsFinishTime = -1;
	public int buyForAdCount = 0;
	public long firstBuyForAdTime = 0;
	public int chestsForAdCount = 0;
	public int specialOfferGenerateTime = 0;
	/// <summary>
	/// Left null on a new game, while on a load FillGameState substitutes an empty list for a null
	/// saved value; boughtSpecialOffers and achievementQueueToSend get empty lists in both paths.
	/// </summary>
	public List<ItemPackConfiguration> specialOffers = null;
	public List<int> boughtSpecialOffers = null;
	public int craftForAdCount = 0;
	public long craftForAdTime = 0;
	/// <summary>
	/// Rebuilt in FillGameState around achievementsCounts, so increments made through it land in
	/// that saved holder.
	/// </summary>
	public AchievementCounter achievementCounter = null;
	public List<KeyValuePair<string, float>> achievementQueueToSend = null;
	public bool specialOfferShown = false;
	public int adVideoNumber = 0;
	public int nextWorkshopItem = 0;
	public int nextWorkshopTime = 0;
	public int nextRockPlantCooldown = 0;
	[System.NonSerialized]
	public StateHolder<UserItem> myItemsHolder;
	/// <summary>
	/// Static, so it is shared by every instance and reflects whichever FillGameState ran last,
	/// including one for a friend's state.
	/// </summary>
	public static bool newGame = true;

	[System.NonSerialized]
	private List<AchievementConfiguration> _adsShowedForAchievement = new List<AchievementConfiguration>();

	/// <summary>
	/// An empty string starts a new game; any other string is treated as a saved state and
	/// deserialized.
	/// </summary>
	public GameState(string encodedState = "") 
	{
		if (encodedState != string.Empty) 
		{
			isEmpty = false;
			try 
			{
				// The save is read into a separate instance and FillGameState copies its fields
				// into this one, applying defaults for missing holders.
				var loadedstate = DataSaver.DeserializeData<GameState>(encodedState);
				FillGameState(loadedstate);
				isCorrupted = false;
			} 
			catch 
			{
				// Any exception from deserializing or copying ends up here and is only logged;
				// isEmpty stays false, so IsNormal reports false for this instance.
				isCorrupted = true;
				Debug.Log("SAVE CORRUPTED");
			}
		} 
		else 
		{
			isEmpty = true;
			// Null tells FillGameState to build a new game from the start configuration.
			FillGameState(null);
		}
	}

	/// <summary>
	/// Capacity is specific_1 of the configuration for the first warehouse building; it needs at
	/// least one warehouse building, since index 0 of an empty list throws.
	/// </summary>
	public int WarehouseMaxCapacity {
		get {
			return GameConfiguration.GetBuilding(GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE) [0].building_id).specific_1;
		}
	}

	public List<AchievementConfiguration> AdsShowedForAchievement {
		get {
			return _adsShowedForAchievement;
		}
	}

	/// <summary>
	/// Walks the level table upward from level 1 and keeps the last level whose exp threshold is
	/// reached; with thresholds 0, 100 and 250 for levels 1 to 3 and 180 exp, i=1 and i=2 pass and
	/// i=3 stops the loop, giving 2.
	/// </summary>
	public int getUserLevel(int userExp = -1, bool meVisitingFriend = false)
	{
		// Passing -1 means read the experience item from inventory, either this player's or the
		// visiting player's state when meVisitingFriend is set.
		int userExpAmount = userExp != -1 ? userExp : getItemCount (ItemConfiguration.ITEM_EXP, meVisitingFriend);

		int level = 1;

		// The loop breaks at the first unmet threshold, so levels must be keyed from 1 with rising
		// exp values.
		for (int i = 1; i < GameConfiguration.levels.dict.Count; i++) {
			if (userExpAmount >= GameConfiguration.levels.dict[i].exp) {
				level = i;
			} else {
				break;
			}
		}

		return level;
	}

	// ITEM

	public int getItemCount(int itemId, bool meVisitingFriend = false) {
		// A missing item reads as 0; with meVisitingFriend the lookup uses
		// GameManager.instance.myGameStateAtFriend instead of this state.
		UserItem item;

		if (meVisitingFriend) {
			GameManager.instance.myGameStateAtFriend.itemsHolder.dict.TryGetValue (itemId, out item);
		} else {
			itemsHolder.dict.TryGetValue (itemId, out item);
		}
			
		return item != null ? item.item_count : 0;
	}

	/// <summary>
	/// Sums counts of all owned items whose configured item_type matches, using this state only.
	/// </summary>
	public int GetItemCountWithType(int itemType) {
		int itemCount = 0;

		foreach(UserItem userItem in itemsHolder.list) {
				
			if (userItem.Configuration.item_type == itemType) {
				itemCount += userItem.item_count;
			}
				
		}

		return itemCount;
	}

	/// <summary>
	/// True for any stored record of the item, even one whose count has dropped to 0.
	/// </summary>
	public bool heroExists(int itemId) {
		UserItem item;
		itemsHolder.dict.TryGetValue (itemId, out item);

		return item != null;
	}

	/// <summary>
	/// Counts every unit whose item id is above 100, without the IsWarehouseItem and
	/// IsWarehouseType checks used by GetWarehouseItemsCount, so the two totals can differ.
	/// </summary>
	public int getWarehouseCount() {
		int warehouseCount = 0;
		foreach (UserItem userItem in itemsHolder.list) {
			if (userItem.item_id > 100) {
				warehouseCount += userItem.item_count;
			}
		}

		return warehouseCount;
	}

	/// <summary>
	/// Adds count units to an item, creating the record if needed, handles reputation level-ups for
	/// hero reputation items, then notifies listeners and runs the tutorial engine; it performs no
	/// capacity check, which callers do through CanCollect.
	/// </summary>
	public void addWarehouse(int itemId, int count, bool meVisitingFriend = false, string source = null) {
		UserItem item;

		// When visiting a friend the item record is taken from myGameStateAtFriend, while hero
		// rewards below are still added to this state's heroRewards.
		if (meVisitingFriend) {
			GameManager.instance.myGameStateAtFriend.itemsHolder.dict.TryGetValue (itemId, out item);
		} else {
			itemsHolder.dict.TryGetValue (itemId, out item);
		}

		if (item != null) {
			if (ItemConfiguration.IsHeroReputation(itemId)) {
				// Reputation levels are blocks of 100: a count of 180 is level 1, and adding 50
				// gives 230, which is level 2.
				int oldLevel = Mathf.FloorToInt((float)item.item_count / 100);
				int newLevel = Mathf.FloorToInt((float)(item.item_count + count) / 100);

				if (newLevel > oldLevel) {
					// On a level-up the count is set to the new level boundary, so in the 180 + 50
					// case the result is 200 and the extra 30 is not kept; one reward is added per
					// call even when the addition spans more than one level.
					item.item_count = newLevel * 100;

					int heroId = HeroConfiguration.HeroReputationToHeroId(itemId);

					// Hero 1 leaving level 0 always receives a type 1 reward instead of a
					// generated one.
					if (heroId == 1 && oldLevel == 0) {
						heroRewards.add(new UserHeroRewards() {
							hero_id = HeroConfiguration.HeroReputationToHeroId(itemId),
							hero_reward_type = 1,
							is_taken = 0
						});
					} else {
						// The generator is told whether every configured letter for this hero was
						// already received; only its reward type and, for other types, its item
						// and count are used.
						UserHeroRewards reward = HeroRewardGenerator.GenerateReward(this.AllLettersTaken(heroId), false);
					
						if (reward.hero_reward_type == 1) {
							// Type 1 rewards are the ones GetLettersCount counts, so this raises
							// that hero's letter total by one.
							heroRewards.add(new UserHeroRewards() {
								hero_id = HeroConfiguration.HeroReputationToHeroId(itemId),
								hero_reward_type = 1,
								is_taken = 0
							});
						} else {
							heroRewards.add(new UserHeroRewards() {
								hero_id = HeroConfiguration.HeroReputationToHeroId(itemId),
								hero_reward_type = 2,
								item_id = reward.item_id,
								item_count = reward.item_count,
								is_taken = 0
							});
						}
									
					}

					AnalyticsProcessor.TrackHeroLevelUp(HeroConfiguration.HeroReputationToHeroId(itemId), newLevel);
				} else {
					// Below the next boundary the addition is applied in full.
					item.item_count += count;
				}
			} else {
				item.item_count += count;
			}
				
		} else {
			// A brand-new record receives the count directly, so the reputation level-up logic
			// above does not run for an item not yet in inventory.
			UserItem newItem = new UserItem(itemId, count);
			if (meVisitingFriend) {
				GameManager.instance.myGameStateAtFriend.itemsHolder.add (newItem);
			} else {
				itemsHolder.add (newItem);
			}

			item = newItem;
		}

		if (itemId == ItemConfiguration.ITEM_MONEY) {
			SoundPlayer.instance.PlayMoney();
		}

		// Money and diamond changes re-evaluate the 25 action, as decreaseWarehouse also does.
		if (itemId == ItemConfiguration.ITEM_MONEY || itemId == ItemConfiguration.ITEM_DIAMONDS) {
			GameManager.instance.Evaluate25Action(false);
		}
			
		// Three events fire for each add: one carrying the item id, one general, and one carrying
		// the item type, so listeners can subscribe at any of those levels.
		EventManager.TriggerEvent(
			"EventManager.ItemCountChanged." + itemId);
		EventManager.TriggerEvent(
			"EventManager.ItemCountChanged");

		// The item must exist in GameConfiguration, because its item_type is read for the
		// type-specific event.
		ItemConfiguration itemConfiguration = GameConfiguration.GetItem (itemId);
		EventManager.TriggerEvent("EventManager.ItemCountChangedtype" + itemConfiguration.item_type);

        // The tutorial engine is processed after every add, so tutorial steps waiting on item
        // counts can advance.
        GameManager.instance.TutorialEngine.Process ();
	}

	/// <summary>
	/// Adds count - 1 type 1 rewards, where count is the absolute gap between letters held and
	/// configured reward strings; 2 held of 5 configured gives a gap of 3 and adds 2.
	/// </summary>
	private void AddAllLetters(int heroId, int itemId) {
		int lettersReceived = GetLettersCount (heroId);
		int totalLetters = GameConfiguration.GetRewardStringsCount (heroId);

		int count = Math.Abs (GetLettersCount (heroId) - GameConfiguration.GetRewardStringsCount (heroId));

		for (int i = 0; i < count - 1; i++) {
			heroRewards.add (new UserHeroRewards () {
				hero_id = HeroConfiguration.HeroReputationToHeroId (itemId),
				hero_reward_type = 1,
				is_taken = 0
			});
		}

	}

	/// <summary>
	/// Removes count units only when enough are held; otherwise the inventory and events are
	/// untouched and the method returns silently.
	/// </summary>
	public void decreaseWarehouse(int itemId, int count, bool meVisitingFriend = false) {
		UserItem item;

		if (meVisitingFriend) {
			GameManager.instance.myGameStateAtFriend.itemsHolder.dict.TryGetValue (itemId, out item);
		} else {
			itemsHolder.dict.TryGetValue (itemId, out item);
		}

		// All or nothing: with 3 held and 5 requested nothing is removed, unlike a partial take.
		if (item != null && item.item_id == itemId && item.item_count >= count) {
			item.item_count -= count;

			// Decrease events fire before the change events, each as an id-specific and a general
			// pair.
			EventManager.TriggerEvent("EventManager.ItemCountDecreased." + itemId);
			EventManager.TriggerEvent("EventManager.ItemCountDecreased");
			EventManager.TriggerEvent("EventManager.ItemCountChanged." + itemId);
			EventManager.TriggerEvent("EventManager.ItemCountChanged");

			// Spending totals grow only after a successful decrease.
			SpentBalance (itemId, count);
		} 

		// Runs even when the decrease was refused above.
		if (itemId == ItemConfiguration.ITEM_MONEY || itemId == ItemConfiguration.ITEM_DIAMONDS) {
			GameManager.instance.Evaluate25Action(false);
		}
	}

	/// <summary>
	/// Only money and diamonds feed the lifetime GoldSpent and CrystalsSpent totals; other items
	/// are ignored.
	/// </summary>
	private void SpentBalance(int itemId, int count) {
		switch(itemId) {
		case ItemConfiguration.ITEM_MONEY:
			this.GoldSpent += count;
			Debug.LogFormat("__Spent Gold: {0}, total spent: {1}", count, GoldSpent);
			break;
		case ItemConfiguration.ITEM_DIAMONDS:
			this.CrystalsSpent += count;
			Debug.LogFormat("__Spent Crystals: {0}, total spent: {1}", count, CrystalsSpent);
			break;
		}
	}

	/// <summary>
	/// Returns false at the first item whose held count is below the required value; an empty
	/// dictionary yields true.
	/// </summary>
	public bool HasItems(Dictionary<int, int> items, bool meVisitingFriend = false) {
		foreach(KeyValuePair<int, int> keyValuePair in items) {
			if (getItemCount (keyValuePair.Key, meVisitingFriend) < keyValuePair.Value) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Each element's runtime type must declare public fields named item_id and item_count, read by
	/// reflection and converted with Convert.ToInt32, so cost, result and plain item classes can
	/// all be checked here; an empty list yields true.
	/// </summary>
	public bool HasItems<T>(List<T> items, bool meVisitingFriend = false) {

		for(int i = 0; i < items.Count; i++) {			
			Type type = items[i].GetType();
			FieldInfo itemId = type.GetField("item_id");
			FieldInfo itemCount = type.GetField("item_count");
			int id = Convert.ToInt32(itemId.GetValue(items[i]));
			int count = Convert.ToInt32(itemCount.GetValue(items[i]));

			if (getItemCount (id, meVisitingFriend) < count) {
				return false;
			}
		}			

		return true;
	}

	/// <summary>
	/// Adds each listed item through addWarehouse, in list order, then updates achievements and
	/// analytics for it.
	/// </summary>
	public void AddItems<T>(List<T> items, string source = "Unknown", int sourceId = 0, bool meVisitingFriend = false) {

		for(int i = 0; i < items.Count; i++) {			
			Type type = items[i].GetType();
			FieldInfo itemId = type.GetField("item_id");
			FieldInfo itemCount = type.GetField("item_count");
			int id = Convert.ToInt32(itemId.GetValue(items[i]));
			int count = Convert.ToInt32(itemCount.GetValue(items[i]));
			addWarehouse (id, count, meVisitingFriend, source);

			// Money counts toward achievement 4 unless it came from "Bank" or a source starting
			// with "BuyWindow", so purchased coins are left out of that total.
			if (source != "Bank" && source != "BuyWindow" && !source.StartsWith("BuyWindow") && id == ItemConfiguration.ITEM_MONEY) {
				
				// These increments go to the counter of GameManager.instance.gameState, not
				// necessarily this instance.
				GameManager.instance.gameState.achievementCounter.IncrementAchievement (4, count);
			}

			ItemConfiguration itemConfiguration = GameConfiguration.GetItem (id);
			// Every collection-type item adds its count toward achievement 24 whatever the source.
			if (itemConfiguration.item_type == ItemConfiguration.ITEM_TYPE_COLLECTION) {
				GameManager.instance.gameState.achievementCounter.IncrementAchievement (24, count);
			}

			AnalyticsProcessor.TrackResourceIncrease (id, count, source, sourceId);
		}			
	}

	/// <summary>
	/// No up-front check is made: each decreaseWarehouse skips its own shortfall, so a list can be
	/// partly taken, which is why TryToBuy checks HasItems first.
	/// </summary>
	public void DecreaseItems<T>(List<T> items, string source, string sourceId, bool meVisitingFriend = false) {

		for(int i = 0; i < items.Count; i++) {			
			Type type = items[i].GetType();
			FieldInfo itemId = type.GetField("item_id");
			FieldInfo itemCount = type.GetField("item_count");
			int id = Convert.ToInt32(itemId.GetValue(items[i]));
			int count = Convert.ToInt32(itemCount.GetValue(items[i]));
			decreaseWarehouse (id, count, meVisitingFriend);
			AnalyticsProcessor.TrackResourceDecrease (id, count, source, sourceId);
		}			
	}

	/// <summary>
	/// Sums only warehouse items in the list and checks that they fit alongside the current stock;
	/// with capacity 50, 45 stored and 3 warehouse units incoming the total is 48 and the check
	/// passes, while non-warehouse items in the list never count.
	/// </summary>
	public bool CanCollect<T>(List<T> items, bool meVisitingFriend = false) {

		int neededWarehouseItems = 0;
		for(int i = 0; i < items.Count; i++) {
			Type type = items[i].GetType();
			FieldInfo itemId = type.GetField("item_id");
			FieldInfo itemCount = type.GetField("item_count");
			int id = Convert.ToInt32(itemId.GetValue(items[i]));
			int count = Convert.ToInt32(itemCount.GetValue(items[i]));

			if (ItemConfiguration.IsWarehouseItem (id)) {
				neededWarehouseItems += count;
			}
		}

		// Read like WarehouseMaxCapacity, from the first warehouse building in this state.
		float warehouseCapacity = GameConfiguration.GetBuilding (GetBuildingsByType (BuildingConfiguration.BUILDING_TYPE_WAREHOUSE) [0].building_id).specific_1;

		return (neededWarehouseItems + this.GetWarehouseItemsCount ()) <= warehouseCapacity;
	}

	/// <summary>
	/// On success adds the items unless addAfterCollect is false, which leaves adding to the
	/// caller, and then invokes onSuccess.
	/// </summary>
	public void TryToCollect<T>(List<T> items, string source, int sourceId = 0, Action onSuccess = null, bool addAfterCollect = true, bool meVisitingFriend = false) {
		if (CanCollect (items, meVisitingFriend)) {
			if (addAfterCollect) {
				AddItems (items, source, sourceId, meVisitingFriend);
			}
			onSuccess ();
		} else {
			// When capacity is short, the items are not added and onSuccess is not called; instead
			// the finalize window offers an upgrade, which raises building_id by one and refreshes
			// the placed building so the new capacity applies.
			GameManager.instance.GUI.showWindow ("FinalizeWindow", null, () => {
				// The warehouse building is looked up again inside the callbacks, so they act on
				// whichever building is first when they run.
				GameManager.instance.GUI.GetWindow ("FinalizeWindow").GetComponent<FinalizeWindow> ().Init (GetBuildingsByType (BuildingConfiguration.BUILDING_TYPE_WAREHOUSE) [0], () => {

					GetBuildingsByType (BuildingConfiguration.BUILDING_TYPE_WAREHOUSE) [0].building_id++;

					GameManager.instance.location.PlacedBuildings[GetBuildingsByType (BuildingConfiguration.BUILDING_TYPE_WAREHOUSE) [0]].UpdateState ();
				});
			});
		}
	}

	/// <summary>
	/// Pays the cost and runs callback when everything is held; otherwise opens a window chosen by
	/// the first absent item so the player can get the rest.
	/// </summary>
	public void TryToBuy<T>(List<T> items, string source, string sourceId, Action callback, bool decreaseAfterBuy = true, bool meVisitingFriend = false, bool forbidBuyForAd = false, string placement = "rewardedVideo") {
		if (HasItems(items, meVisitingFriend)) {
			if (decreaseAfterBuy) {
				DecreaseItems(items, source, sourceId.ToString(), meVisitingFriend);
			}

			callback();
		} else {
			// Shortfalls are rounded up to whole packs by GetAbsentItems before any window is
			// chosen.
			List<UserItem> absentItems = GetAbsentItems (items, meVisitingFriend);

			if (absentItems.Count > 0) {
				// Only the first absent item decides the window, so a cost short of both diamonds
				// and money opens the crystal bank alone.
				if (absentItems [0].item_id == ItemConfiguration.ITEM_DIAMONDS) {
					GameManager.instance.GUI.ShowBankWithCrystals ();
				} else if (absentItems [0].item_id == ItemConfiguration.ITEM_ENERGY) {
					// The energy window receives the current amount and the amount after buying
					// the shortfall; holding 3, needing 10 with pack_count 5 rounds the 7 missing
					// up to 10 and passes [3, 13].
					int energy = getItemCount (ItemConfiguration.ITEM_ENERGY);

					List<int> energyAmount = new List<int>();
					energyAmount.Add (energy);
					energyAmount.Add (energy + absentItems[0].item_count);

					GameManager.instance.GUI.ShowEnergyWindow (energyAmount);
				} else {
					// The buy window gets the absent list and, once the purchase completes, takes
					// the full original cost and then runs callback.
					GameManager.instance.GUI.showWindow ("BuyWindow", new BuyWindow.BuyOptions (GetAbsentItems (items, meVisitingFriend), placement, forbidBuyForAd, source), () => {
						if (decreaseAfterBuy) {
							DecreaseItems (items, source, sourceId, meVisitingFriend);
						}

						callback ();
					});

					// Analytics records a gold shortage whenever the cost contains money, even
					// when another item is what was missing.
					if (Helpers.GetItemWithCount (items, ItemConfiguration.ITEM_MONEY) != null) {
						AnalyticsProcessor.TrackNotEnoughGold (sourceId);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns one entry per item held short, with the shortfall rounded up to whole packs when
	/// pack_count is above 1; needing 12 with 5 held and pack_count 5 gives a diff of 7, so 2 packs
	/// and 10 units.
	/// </summary>
	public List<UserItem> GetAbsentItems<T>(List<T> items, bool meVisitingFriend = false) {

        List<UserItem> absentItems = new List<UserItem>();

		for(int i = 0; i < items.Count; i++) {

			Type type = items[i].GetType();
			FieldInfo itemId = type.GetField("item_id");
			FieldInfo itemCount = type.GetField("item_count");
			int id = Convert.ToInt32(itemId.GetValue(items[i]));
			int count = Convert.ToInt32(itemCount.GetValue(items[i]));


			int diff = count - getItemCount (id, meVisitingFriend);
			if (diff > 0) {
				ItemConfiguration itemConfiguration = GameConfiguration.GetItem (id);

				if (itemConfiguration.pack_count > 1) {
					var packs = Mathf.CeilToInt ((float)diff / (float)itemConfiguration.pack_count);
					diff = packs * itemConfiguration.pack_count;
				}

				absentItems.Add (new UserItem(id, diff));
			}
		}


		return absentItems;
	}

	/// <summary>
	/// True when a pay restriction with condition_type 5 exists for this pack and the player's
	/// PaySum does not exceed its condition_value; with no such restriction it returns false.
	/// </summary>
	public bool CheckSamePayGroup(ItemPackConfiguration itemPackConfiguration) {
		
		// get action (pack) restriction configurations
		ActionRestrictionConfiguration actionRestrictionConfiguration = GameConfiguration.actionRestrictionConfiguration.list.SingleOrDefault(actionRestriction => {
			return actionRestriction.action_id == itemPackConfiguration.id && actionRestriction.condition_type == 5;
		});

		if (actionRestrictionConfiguration != null) {
			return GameManager.instance.gameState.PaySum <= actionRestrictionConfiguration.condition_value;
		}

		return false;
	}

	public void PickAnyStartingAction() {
		PickAnyActionByType(2);
	}

	public void PickAnyLoopingAction() {
		PickAnyActionByType(4);
	}

	/// <summary>
	/// Takes packs of the given action_type with positive priority in configuration list order and
	/// adds the first that passes GameConfiguration.CheckActionRestrictions; when none passes,
	/// nothing is added.
	/// </summary>
	private void PickAnyActionByType(int actionType) {
		
		// get all action (pack) configurations
		List<ItemPackConfiguration> itemPackConfigurations = GameConfiguration.itemPackConfiguration.list.Where (itemPack => {
			return itemPack.priority > 0 && itemPack.action_type == actionType;
		}).ToList();

		foreach(ItemPackConfiguration itemPack in itemPackConfigurations) {
			if (GameConfiguration.CheckActionRestrictions (itemPack)) {
				AddAction (itemPack);
				break;
			}
		}
	}

	/// <summary>
	/// The local startTime hides the startTime field, which this method leaves unchanged.
	/// </summary>
	public void AddAction(ItemPackConfiguration itemPackConfiguration) {

		int startTime = Helpers.GetCurrentTime();

		Debug.LogFormat("__Action added new. ID: {0}, Start: {1:HH:mm:ss}, Finish: {2}, NewFinish: {3}", itemPackConfiguration.id, DateTime.Now, itemPackConfiguration.duration / 60, (itemPackConfiguration.duration + itemPackConfiguration.cooldown) / 60);

		// Times are offsets from now: with start 1000, duration 3600 and cooldown 7200,
		// finish_time is 4600 and new_finish_time 11800.
		actionsHolder.add (new UserAction () {
			action_id = itemPackConfiguration.id,
			start_time = startTime,
			finish_time = startTime + itemPackConfiguration.duration,
			get = 0,
			new_finish_time = startTime + itemPackConfiguration.duration + itemPackConfiguration.cooldown,
			user_level = getUserLevel()
		});
	}

	/// <summary>
	/// Pays the order's cost through TryToBuy; only after payment are the hero reputation results
	/// added, with the remaining rewards granted later by GetOrderReward.
	/// </summary>
	public void SendOrder(UserOrder order, Action onSend, string placement = "rewardedVideo") {
		
		TryToBuy(order.cost, "Order", order.pattern.ToString(), () => {
			// Only reputation results are added here; GetOrderReward filters them out so they are
			// not granted twice.
			List<UserOrderResult> specialResults = order.result.Where(result => ItemConfiguration.IsHeroReputation(result.item_id)).ToList();

			AddItems(specialResults, "Order", order.pattern);

			if (GameManager.instance.TutorialEngine.IsQuestCompleted("Tutorial_09")) {
				FlyingIcon.AnimateIcons(specialResults, GameManager.instance.GUI.normalMode.transform);
			}

			// finish = -1 marks the order as sent, which GetReadyOrdersCount uses to skip it.
			order.finish = -1;
			onSend ();

			OrdersCompleteCount++;

			AnalyticsProcessor.TrackOrderSend (order.pattern, order.index);

		}, true, false, false, placement);
	}

	/// <summary>
	/// Grants an order's non-reputation rewards, removes the order, lets the generator refill, and
	/// announces a super order if the refill produced a new one.
	/// </summary>
	public void GetOrderReward (UserOrder order, Transform transform)
	{
		// Normal orders move lastStartOrderId forward only when larger; special and super orders
		// are recorded in completedHeroOrders instead.
		if (order.IsNormal && order.start_order_id > lastStartOrderId) {
			lastStartOrderId = order.start_order_id;
		} else if (order.IsSpecial || order.IsSuper) {
			completedHeroOrders.Add (order.start_order_id);
		}

		if (order.IsNormal) {
			// Normal orders may gain one collection item for the order's region, added to
			// order.result itself before rewards are read.
			CollectionItemGenerator collectionItemGenerator = new CollectionItemGenerator (this, 5);

			if (collectionItemGenerator.ShouldGenerateItem (getUserLevel (), order.RegionId)) {
				int resultItem = collectionItemGenerator.GenerateItem (order.RegionId);

				UserOrderResult rewardWithCollectableItem = new UserOrderResult () {
					item_id = resultItem,
					item_count = 1
				};

				order.result.Add (rewardWithCollectableItem);
			}
		}

		// Reputation results are excluded because SendOrder already granted them.
		List<UserOrderResult> orderResults = order.ResultWithBonuses
			.Where (result => !ItemConfiguration.IsHeroReputation (result.item_id)).ToList ();

		// An active suitcase superdeal adds its crystals as an extra reward line through
		// TakeCrystals.
		if (suitcaseSuperdeal.IsActive) {
			int bonusCrystals = suitcaseSuperdeal.TakeCrystals ();

			orderResults.Add (new UserOrderResult () {
				item_id = ItemConfiguration.ITEM_SUITCASE_DIAMONDS,
				item_count = bonusCrystals
			});
		}

		AddItems (orderResults, "Order", order.pattern);

		FlyingIcon.AnimateIcons (orderResults, transform);

		// The super order count is compared before deletion and after OrdersGenerator.CheckCount;
		// a higher count means a super order was just generated.
		int superOrdersBeforeDelete = ordersHolder.list.Count (userOrder => userOrder.IsSuper);

		ordersHolder.delete (order);

		OrdersGenerator.CheckCount ();

		if (ordersHolder.list.Count (userOrder => userOrder.IsSuper) > superOrdersBeforeDelete) {
			// The first super order in the list is taken as the new one, and it needs at least one
			// reputation result to identify its hero.
			UserOrder superOrder = ordersHolder.list.Where(userOrder => userOrder.IsSuper).ToList()[0];
			UserOrderResult superOrderReputation = superOrder.result.Where (item => ItemConfiguration.IsHeroReputation (item.item_id)).ToList () [0];
			int heroId = HeroConfiguration.HeroReputationToHeroId (superOrderReputation.item_id);

			// The count passed is the result count of the order just completed, not of the super
			// order.
			GameManager.instance.GUI.normalMode.superHeroIndicator.AnimateEntrance (heroId, order.result.Count);
	
		}
		// Achievement 25 is set to the current number of unlocked regions rather than incremented.
		achievementCounter.SetCount (25, OrdersGenerator.GetUnlockedRegions(false).Count);
        GameManager.instance.TutorialEngine.Process ();
    }

	/// <summary>
	/// Starts the cancel countdown rather than removing the order; CheckCanceledOrders deletes it
	/// once cancel_finish_time passes.
	/// </summary>
	public void CancelOrder(UserOrder order) {

		int startTime = Helpers.GetCurrentTime ();
		order.cancel_start_time = startTime;
		// The level's cancel time is multiplied by 60, so 30 gives cancel_finish_time = now +
		// 1800.
		order.cancel_finish_time = startTime + LevelConfiguration.getCurrentLevelConfiguration ().orders_cancel_time * 60;


		// A new list replaces the previous one, keeping only this order's cost item ids.
		CanceledOrderItems = new List<int> ();
		foreach (UserOrderCost cost in order.cost) {
			CanceledOrderItems.Add (cost.item_id);
		}

		OrdersCanceledCount++;
		AnalyticsProcessor.TrackOrderCanceled (order.pattern, order.index);

        EventManager.TriggerEvent("EventManager.OrdersUpdated");
    }

	/// <summary>
	/// Deletes at most one expired cancelled order per call and stops right after, so
	/// additionalAction runs once per removal and the loop never continues over the changed list.
	/// </summary>
	public void CheckCanceledOrders(Action additionalAction) {

		int curTime = Helpers.GetCurrentTime ();
		for(int i = 0; i < ordersHolder.list.Count; i++) {
			
			UserOrder userOrder = ordersHolder.list [i];

			if (userOrder.cancel_finish_time > 0) {
				if (curTime >= userOrder.cancel_finish_time) {
					ordersHolder.deleteById (userOrder.id);
					OrdersGenerator.CheckCount ();
					
					additionalAction ();

					break;
				}
			}

		}
	}

	/// <summary>
	/// Returns a new list of orders with the given pattern, empty when none match.
	/// </summary>
	public List<UserOrder> getOrdersByPattern(int pattern) {
		List<UserOrder> orders = new List<UserOrder> ();

		for (int i = 0; i < ordersHolder.list.Count; i++) {
			if (ordersHolder.list [i].pattern == pattern) {
				orders.Add (ordersHolder.list [i]);
			}
		}

		return orders;
	}
		
	/// <summary>
	/// Lists held warehouse items with a positive count, filtered by tab: 2 for plant and tree
	/// items, 3 for factory, animal and trash items, 4 for all other building types, and any other
	/// index, including the default 1, for everything.
	/// </summary>
	public List<UserItem> GetWarehouseItems(int warehouseTabIndex = 1)
	{
		List<UserItem> warehouseItems = new List<UserItem>();
				
		for(int i = 0; i < itemsHolder.list.Count; i++) {
			ItemConfiguration itemConfiguration = GameConfiguration.GetItem (itemsHolder.list [i].item_id);

			// The IsWarehouseItem and IsWarehouseType checks match GetWarehouseItemsCount, so the
			// tabs and the capacity total agree on which items count.
			if(ItemConfiguration.IsWarehouseItem (itemConfiguration.id)
				&& ItemConfiguration.IsWarehouseType (itemConfiguration.item_type)
				&& itemsHolder.list [i].item_count > 0) {

				switch (warehouseTabIndex) {
				case 2:
					if (itemConfiguration.item_building_type == ItemConfiguration.ITEM_BUILDING_TYPE_PLANT
					    || itemConfiguration.item_building_type == ItemConfiguration.ITEM_BUILDING_TYPE_TREE) {
						warehouseItems.Add (itemsHolder.list [i]);
					}
					break;

				case 4:
					if (itemConfiguration.item_building_type != ItemConfiguration.ITEM_BUILDING_TYPE_PLANT
					    && itemConfiguration.item_building_type != ItemConfiguration.ITEM_BUILDING_TYPE_TREE
					    && itemConfiguration.item_building_type != ItemConfiguration.ITEM_BUILDING_TYPE_FACTORY
					    && itemConfiguration.item_building_type != ItemConfiguration.ITEM_BUILDING_TYPE_ANIMAL
					    && itemConfiguration.item_building_type != ItemConfiguration.ITEM_BUILDING_TYPE_TRASH) {

						warehouseItems.Add (itemsHolder.list [i]);
					}
					break;

				case 3:
					if (    itemConfiguration.item_building_type == ItemConfiguration.ITEM_BUILDING_TYPE_FACTORY
					    || itemConfiguration.item_building_type == ItemConfiguration.ITEM_BUILDING_TYPE_ANIMAL
					    || itemConfiguration.item_building_type == ItemConfiguration.ITEM_BUILDING_TYPE_TRASH) {

						warehouseItems.Add (itemsHolder.list [i]);
					}
					break;
					
				default:
					warehouseItems.Add (itemsHolder.list [i]);
					break;
				}
			}
		}

		return warehouseItems;
	}

	/// <summary>
	/// Turns each generated mine reward id into a separate entry of count 1, so a repeated id
	/// yields repeated entries.
	/// </summary>
	public void UseMineTool(ItemConfiguration toolConfiguration) {

		List<int> reward = GameConfiguration.GenerateMineRewards (toolConfiguration);
        bool shouldDouble = false;        
        // The double bonus is decided once per tool use and applies to every reward from it; the
        // cooldown resets only when it is used.
        if (RockPlantBonus.CanUseDoubleBonus)
        {
            shouldDouble = true;
            RockPlantBonus.ResetCooldown();
        }

		foreach (int item in reward) {
			mineRewardHolder.add (new UserMineReward () {
				item_id = item,
				item_count = 1,
                shouldDouble = shouldDouble
			});
		}
	}

	/// <summary>
	/// Current warehouse load used by CanCollect; items failing IsWarehouseItem or IsWarehouseType
	/// contribute 0.
	/// </summary>
	public int GetWarehouseItemsCount() {
		return this.itemsHolder.list.Sum (userItem => (!ItemConfiguration.IsWarehouseItem (userItem.item_id) || !ItemConfiguration.IsWarehouseType (userItem.Configuration.item_type) ? 0 : userItem.item_count));
	}

	// BUILDINGS
	public UserSeed getUserSeed(int buildingId) {
		foreach (UserSeed seed in seedsHolder.list) {
			if (seed.userBuildingId == buildingId) {
				return seed;
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the unfinished seed with the smallest finishTime; ties keep the earlier list entry and
	/// null means every seed is ready.
	/// </summary>
	public UserSeed GetEarliestSeed() {

		UserSeed earliestSeed = null;
		foreach (var seed in seedsHolder.list) {
			if (seed.IsReady) {
				continue;
			}

			if (earliestSeed == null || seed.finishTime < earliestSeed.finishTime) {
				earliestSeed = seed;
			}
		}

		return earliestSeed;
	}

	public List<UserAnimal> getUserAnimals(int buildingId) {
		List<UserAnimal> animalsFound = new List<UserAnimal> ();

		foreach (UserAnimal animal in animalsHolder.list) {
			if (animal.city_building_id == buildingId) {
				animalsFound.Add (animal);
			}
		}

		return animalsFound;
	}

	public List<UserAnimal> getUserAnimalsByType(int animalId) {
		List<UserAnimal> animalsFound = new List<UserAnimal> ();

		foreach (UserAnimal animal in animalsHolder.list) {
			if (animal.animal_id == animalId) {
				animalsFound.Add (animal);
			}
		}

		return animalsFound;
	}

	/// <summary>
	/// Only eating animals are considered, and the smallest finish_time wins.
	/// </summary>
	public UserAnimal GetEarliestAnimal() {

		UserAnimal earliestAnimal = null;
		foreach (var animal in animalsHolder.list) {
			if (!animal.isEating) {
				continue;
			}

			if (earliestAnimal == null || animal.finish_time < earliestAnimal.finish_time) {
				earliestAnimal = animal;
							}
		}

		return earliestAnimal;
	}

	/// <summary>
	/// Returns a new list, empty when no building has the type; callers that index [0], such as the
	/// warehouse lookups here, need at least one match.
	/// </summary>
	public List<UserBuilding> GetBuildingsByType(int type) {
		List<UserBuilding> buildingsFound = new List<UserBuilding> ();

		foreach (UserBuilding userBuilding in buildingsHolder.list) {
			if (userBuilding.configuration.type == type) {
				buildingsFound.Add (userBuilding);
			}
		}

		return buildingsFound;
	}

	public UserBuilding GetBuildingByType(int type) {

		foreach (UserBuilding userBuilding in buildingsHolder.list) {
			if (userBuilding.configuration.type == type) {
				return userBuilding;
			}
		}

		return null;
	}

	public int GetBuildingCountWithType(int buildingType) {
		int count = 0;

		foreach (UserBuilding userBuilding in buildingsHolder.list) {
			if (userBuilding.configuration.type == buildingType) {
				count++;
			}
		}

		return count;
	}

	public List<UserBuilding> GetBuildingsByGroupType(int groupType) {
		List<UserBuilding> buildingsFound = new List<UserBuilding> ();

		foreach (UserBuilding userBuilding in buildingsHolder.list) {
			if (userBuilding.configuration.group_type == groupType) {
				buildingsFound.Add (userBuilding);
			}
		}

		return buildingsFound;
	}

	public List<UserBuilding> GetBuildingsBySubType(int subType) {
		List<UserBuilding> buildingsFound = new List<UserBuilding> ();

		foreach (UserBuilding userBuilding in buildingsHolder.list) {
			if (userBuilding.configuration.sub_type == subType) {
				buildingsFound.Add (userBuilding);
			}
		}

		return buildingsFound;
	}

	/// <summary>
	/// Counts buildings of the group type whose InStorage flag is set.
	/// </summary>
	public int GetBuildingStorageCount(int groupType) {
		int storageBuildings = 0;

		foreach (UserBuilding building in buildingsHolder.list) {
			if (building.configuration.group_type == groupType && building.InStorage) {
				storageBuildings++;
			}
		}
		return storageBuildings;
	}

	public UserBuilding GetStorageBuilding(int groupType) {

		foreach (UserBuilding building in buildingsHolder.list) {
			if (building.configuration.group_type == groupType && building.InStorage) {
				return building;
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the unfinalized building with the smallest finish_time, or null when all are
	/// finalized.
	/// </summary>
	public UserBuilding GetEarliestBuilding() {

		UserBuilding earliestBuilding = null;
		foreach (UserBuilding building in buildingsHolder.list) {
			if (building.Finalized) {
				continue;
			}

			if (earliestBuilding == null || building.finish_time < earliestBuilding.finish_time) {
				earliestBuilding = building;
			}
		}

		return earliestBuilding;
	}

	/// <summary>
	/// Compares each finalized building's earliest craft, keeping that craft's finish time in a
	/// separate variable because the result is the building, not the craft.
	/// </summary>
	public UserBuilding GetEarliestBuildingCraft() {

		UserBuilding earliestBuilding = null;
		int earliestFinishCraftTime = Int32.MaxValue;
		foreach (UserBuilding building in buildingsHolder.list) {
			if (!building.Finalized) {
				continue;
			}
						
			UserCraft nextBuildingCraft = building.GetEarliestCraft();

			if (nextBuildingCraft == null) {
				continue;
			}

			if (earliestBuilding == null || nextBuildingCraft.finish_time < earliestFinishCraftTime) {
				earliestBuilding = building;
				earliestFinishCraftTime = nextBuildingCraft.finish_time;
			}
		}

		return earliestBuilding;
	}

	// EXTENSION

	public UserExtension GetUserExtension(int extensionId) {

		foreach (UserExtension userExtension in extensionsHolder.list) {
			if (userExtension.extensionId == extensionId) {
				return userExtension;
			}
		}

		return null;
	}

	/// <summary>
	/// Only extensions still building are compared, by finishTime.
	/// </summary>
	public UserExtension GetEarliestExtension() {
		

		UserExtension earliestExtension = null;
		foreach (UserExtension extension in extensionsHolder.list) {

			if (!extension.isBuilding) {
				continue;
			}

			if (earliestExtension == null || extension.finishTime < earliestExtension.finishTime) {
				earliestExtension = extension;
			}
		}

		return earliestExtension;
	}

	/// <summary>
	/// An extension counts as started when it is ready, building or waiting to be finalized.
	/// </summary>
	public int GetStartedExtensionsCount() {
		int startedExtensions = 0;

		foreach (UserExtension extension in extensionsHolder.list) {
			if (extension.isReady || extension.isBuilding || extension.needFinalize) {
				startedExtensions++;
			}
		}

		return startedExtensions;
	}

	public int GetUserExtensionsReadyCount() {
		int readyCount = 0;
		foreach (UserExtension extension in extensionsHolder.list) {
			readyCount += extension.isReady ? 1 : 0;
		}

		return readyCount;
	}

	// TREE

	public UserTree GetUserTree(int buildingId) {
		foreach (UserTree tree in treesHolder.list) {
			if (tree.userBuildingId == buildingId) {
				return tree;
			}
		}

		return null;
	}

	/// <summary>
	/// Skips trees with no reward for their current growCount, then picks the smallest finishTime;
	/// every tree's userBuildingId must be a key of buildingsHolder.dict, since the indexer throws
	/// on a missing key.
	/// </summary>
	public UserTree GetEarliestTree() {
		
		UserTree earliestTree = null;
		foreach (var tree in treesHolder.list) {
			List<UserItem> userItems = GameConfiguration.GetTreeReward (buildingsHolder.dict [tree.userBuildingId].building_id, tree.growCount);
 
			if (userItems.Count == 0) {
				continue;
			}

			if (earliestTree == null || tree.finishTime < earliestTree.finishTime) {
				earliestTree = tree;
            }
        }

		return earliestTree;
	}

	// COLLECTION

	public UserRoom GetUserRoom(int roomId) {
		// Null when no room with this id is held.
		UserRoom userRoom;
		roomsHolder.dict.TryGetValue (roomId, out userRoom);

		return userRoom;
	}

	/// <summary>
	/// Returns one entry per item configured for the room, including items held 0 times, which
	/// GetCollectionCount relies on.
	/// </summary>
	public List<UserItem> GetRoomItems(int roomId) {
		List<UserItem> userItems = new List<UserItem>();
		List<ItemConfiguration> itemConfigurations = GameConfiguration.GetRoomItems (roomId);


		foreach (ItemConfiguration itemConfiguration in itemConfigurations) {
			int itemCount = getItemCount (itemConfiguration.id);
			userItems.Add (new UserItem (itemConfiguration.id, itemCount));
		}

		return userItems;
	}

	/// <summary>
	/// Ensures every configured room has a UserRoom, so rooms added to configuration appear in
	/// older saves; existing rooms are left as they are.
	/// </summary>
	private void AddAbsentRooms() {

		foreach (RoomConfiguration roomConfiguration in GameConfiguration.roomConfiguration.list) {
			if (!roomsHolder.dict.ContainsKey (roomConfiguration.id)) {
				UserRoom userRoom = new UserRoom (roomConfiguration.id);
				roomsHolder.add (userRoom);
			}
		}
	}

	public List<UserRoom> GetOpenedRoomsForRegion(int regionId) {

		List<UserRoom> openedRoomsForRegion = new List<UserRoom>();

		foreach (UserRoom userRoom in roomsHolder.list) {
			if (userRoom.Configuration.Region == regionId && userRoom.IsOpened) {
				openedRoomsForRegion.Add (userRoom);
			}
		}

		return openedRoomsForRegion;
	}

	public bool HasOpenedRoomsWithRegion(int regionId) {
		
		foreach (UserRoom userRoom in roomsHolder.list) {
			if (userRoom.Configuration.Region == regionId && userRoom.IsOpened) {
				return true;
			}
		}

		return false;
	}

	public bool HasActiveEvent {
		get {
			return this.GetCurrentEvent () != null;
		}
	}

	/// <summary>
	/// Picks the event with the latest start_time, keeping the first on ties, and returns it only
	/// while open-ended (end_time -1) or not yet past its end_time.
	/// </summary>
	public UserEvent GetCurrentEvent() {

		UserEvent currentEvent = null;
		int lastStartTime = 0;
		foreach (UserEvent userEvent in userEvents.list) {
			if (userEvent.start_time > lastStartTime) {
				currentEvent = userEvent;
				lastStartTime = userEvent.start_time;
			}
		}

		if (currentEvent != null) {
			int curTime = Helpers.GetCurrentTime();
			if (currentEvent.end_time == -1 || (currentEvent.end_time != -1 && curTime <= currentEvent.end_time)) {
				return currentEvent;
			}
		}

		return null;
	}

	/// <summary>
	/// Among UFOs whose window from start_time to cooldown_end_time contains now, returns the one
	/// with the latest cooldown_end_time, or null.
	/// </summary>
	public UserUfo GetCurrentUfo(UserEvent userEvent) {

		int curTime = Helpers.GetCurrentTime ();
		UserUfo currentUfo = null;
		int lastStartTime = 0;

		foreach(UserUfo userUfo in userEvent.ufos) {
			if (curTime >= userUfo.start_time && curTime <= userUfo.cooldown_end_time && userUfo.cooldown_end_time > lastStartTime) {
				currentUfo = userUfo;
				lastStartTime = userUfo.cooldown_end_time;
			}
		}

		return currentUfo;
	}

	public bool HasCollectionReward(int rewardId) {

		foreach (UserCollectionReward collectionReward in collectionRewards.list) {
			if (collectionReward.rewardId == rewardId) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Highest reward_number taken for the room, 0 when none is taken.
	/// </summary>
	public int MaxCollectionRewardNumber(int roomId) {

		int max = 0;
		foreach (UserCollectionReward collectionReward in collectionRewards.list) {
			if (collectionReward.Configuration.room_id == roomId && collectionReward.Configuration.reward_number > max) {
				max = collectionReward.Configuration.reward_number;
			}
		}

		return max;
	}

	public void SetRewardTaken(int rewardId) {
		UserCollectionReward userCollectionReward = new UserCollectionReward(rewardId);
		collectionRewards.add(userCollectionReward);
	}

	// STORAGE

	public UserBuilding AddBuildingToStorage(int buildingId) {

		BuildingConfiguration buildingConfiguration = GameConfiguration.GetBuilding(buildingId);

		UserBuilding newBuilding = new UserBuilding(buildingConfiguration, 0, 0);
		newBuilding.status = 1;
		newBuilding.position = 1;

		buildingsHolder.add(newBuilding);

		return newBuilding;
	}

	public UserRoom GetOpenedRoom() {
		foreach (UserRoom room in roomsHolder.list) {
			if (room.IsOpened) {
				return room;
			}
		}

		return null;
	}

	/// <summary>
	/// Rooms count as open when they are either opened or empty.
	/// </summary>
	public int GetOpenRoomCount() {
		int openRoomCount = 0;

		foreach (UserRoom room in roomsHolder.list) {
			if (room.IsOpened || room.IsEmpty) {
				openRoomCount++;
			}
		}

		return openRoomCount;
	}

	public UserRoom GetEmptyRoom() {
		foreach (UserRoom room in roomsHolder.list) {
			if (room.IsEmpty) {
				return room;
			}
		}

		return null;
	}

	// ORDER & ACTION

	public UserOrder GetSuperOrder() {
		foreach (UserOrder userOrder in ordersHolder.list) {
			if (userOrder.IsSuper) {
				return userOrder;
			}
		}

		return null;
	}

	/// <summary>
	/// An order is ready when its cost is held and it is neither sent (finish -1), being cancelled,
	/// nor of the ignored pattern; 0 ignores no pattern, and the cost check uses
	/// GameManager.instance.gameState.
	/// </summary>
	public int GetReadyOrdersCount(int ignorePattern = 0) {
		int readyOrders = 0;

		foreach (UserOrder userOrder in ordersHolder.list) {

			if ((ignorePattern != 0 && userOrder.pattern == ignorePattern)
			    || !GameManager.instance.gameState.HasItems (userOrder.cost)
			    || userOrder.finish == -1
			    || userOrder.cancel_finish_time > 0
			    ) {
				continue;
			}

			readyOrders++;
		}

		return readyOrders;
	}

	/// <summary>
	/// The first action still before its finish_time and not yet collected (get == 0), in list
	/// order.
	/// </summary>
	public UserAction GetActiveUserAction() {
		int curTime = Helpers.GetCurrentTime ();
		foreach (UserAction userAction in actionsHolder.list) {
			if (curTime < userAction.finish_time && userAction.get == 0) {
				return userAction;
			}
		}

		return null;
	}

	/// <summary>
	/// Sums, over all configured rooms, completed sets minus the highest reward number already
	/// taken; a room with 3 complete sets and rewards taken up to number 1 adds 2.
	/// </summary>
	public int GetCollectionNotTakenRewards() {
		int notTakenRewards = 0;

		foreach(RoomConfiguration roomConfiguration in GameConfiguration.roomConfiguration.list) {
			int maxNumber = MaxCollectionRewardNumber(roomConfiguration.id);
			int collectionCount = GetCollectionCount(roomConfiguration.id);
			notTakenRewards += collectionCount - maxNumber;
		}

		return notTakenRewards;
	}

	/// <summary>
	/// Complete sets equal the lowest count among the room's items, so counts 3, 1 and 2 give 1;
	/// the starting value 999 caps the result, and a room with no configured items gives 0.
	/// </summary>
	public int GetCollectionCount(int roomId) {
		int collectionCount = 999;

		List<UserItem> roomItems = GetRoomItems(roomId);

		if (roomItems.Count == 0) {
			return 0;
		}

		foreach (UserItem userItem in roomItems) {
			if (userItem.item_count < collectionCount) {
				collectionCount = userItem.item_count;
			}
		}

		return collectionCount;
	}
	/// <summary>
	/// False both for a new game and for a save that failed to load.
	/// </summary>
	public bool IsNormal {
		get {
			return !isEmpty && !isCorrupted;
		}
	}

	/// <summary>
	/// Subscriptions are matched through their configuration, by string id, Google id or Apple id.
	/// </summary>
	public UserSubscription GetSubscription(string subscriptionName) {
		
		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.configuration.stringId == subscriptionName) {
				return userSubscription;
			}	
		}

		return null;
	}

	public UserSubscription GetSubscriptionByGoogleId(string subscriptionGoogleId) {

		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.configuration.google_id == subscriptionGoogleId) {
				return userSubscription;
			}	
		}

		return null;
	}

	public UserSubscription GetSubscriptionByAppleId(string subscriptionAppleId) {
		
		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.configuration.apple_id == subscriptionAppleId) {
				return userSubscription;
			}	
		}

		return null;
	}

	public bool SubscriptionIsActive(int subscriptionId) {
		
		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.subscriptionId == subscriptionId && userSubscription.isAcitve) {
				return true;
			}	
		}

		return false;
	}

	/// <summary>
	/// Unknown store ids are logged and ignored; known ones go through ActivateSubscription by
	/// name.
	/// </summary>
	public void ActivateSubscriptionByGoogleId(string subscriptionGoogleId) {
		Debug.Log ("_PURCHASE Activate subscription by googleId " + subscriptionGoogleId);

		SubscriptionConfiguration subscriptionConfiguration = GameConfiguration.GetSubscriptionByGoogleId (subscriptionGoogleId);

		if (subscriptionConfiguration == null) {
			return;
		}

		ActivateSubscription (subscriptionConfiguration.stringId);
	}

	public void ActivateSubscriptionByAppleId(string subscriptionAppleId) {
		Debug.Log ("_PURCHASE Activate subscription by appleId " + subscriptionAppleId);

		SubscriptionConfiguration subscriptionConfiguration = GameConfiguration.GetSubscriptionByAppleId (subscriptionAppleId);

		if (subscriptionConfiguration == null) {
			return;
		}

		ActivateSubscription (subscriptionConfiguration.stringId);
	}

	/// <summary>
	/// Only clears the active flag, keeping the record for later lookups.
	/// </summary>
	public void DeactivateSubscriptionByGoogleId(string subscriptionGoogleId) {

		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.configuration.google_id == subscriptionGoogleId) {
				userSubscription.isAcitve = false;
			}	
		}
	}

	public void DeactivateSubscriptionByAppleId(string subscriptionAppleId) {

		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.configuration.apple_id == subscriptionAppleId) {
				userSubscription.isAcitve = false;
			}	
		}
	}

	/// <summary>
	/// Removes every subscription record, active or not.
	/// </summary>
	public void DeactivateAllSubscriptions() {
		userSubscriptions.clear ();
	}

	/// <summary>
	/// Does nothing when this subscription is already active; otherwise all records are cleared and
	/// one new active record is added with the current time, so at most one subscription remains
	/// afterwards.
	/// </summary>
	public void ActivateSubscription(string subscriptionName) {
		Debug.Log ("_PURCHASE Activate subscription " + subscriptionName);

		SubscriptionConfiguration subscriptionConfiguration = GameConfiguration.GetSubscriptionByName (subscriptionName);

		if (SubscriptionIsActive (subscriptionConfiguration.id)) {
			return;
		}

		DeactivateAllSubscriptions ();
		Debug.Log ("_PURCHASE HAS SUBSCRIPTION");

		UserSubscription userSubscription = new UserSubscription () {
			subscriptionId = subscriptionConfiguration.id,
			isAcitve = true,
			startDate = Helpers.GetCurrentTime()
		};

		userSubscriptions.add(userSubscription);
	}

	public bool HasActiveSubscriptions() {
		foreach(UserSubscription userSubscription in userSubscriptions.list) {
			if (userSubscription.isAcitve) {
				return true;
			}	
		}

		return false;
	}

	/// <summary>
	/// Scans from the end so the most recently added active record wins.
	/// </summary>
	public UserSubscription GetActiveSubscription() {

		for(int i = userSubscriptions.list.Count - 1; i >= 0; i--) {
			UserSubscription userSubscription = userSubscriptions.list [i];

			if (userSubscription.isAcitve) {
				return userSubscription;
			}
		}

		return null;
	}

	/// <summary>
	/// Counts this hero's type 1 rewards, which addWarehouse adds on reputation level-ups.
	/// </summary>
	public int GetLettersCount(int heroId) {
		int lettersCount = 0;
		foreach (UserHeroRewards heroReward in heroRewards.list) {
			if (heroReward.hero_id == heroId && heroReward.hero_reward_type == 1) {
				lettersCount++;
			}
		}

		return lettersCount;
	}

	public UserAchievement GetAchievement(int achievementId) {
		foreach(UserAchievement userAchievement in userAchievements.list) {
			if (userAchievement.achievementId == achievementId) {
				return userAchievement;
			}	
		}

		return null;
	}

	/// <summary>
	/// True once the received letters reach the number of configured reward strings for the hero.
	/// </summary>
	public bool AllLettersTaken(int heroId) {
			
		return GetLettersCount (heroId) >= GameConfiguration.GetRewardStringsCount (heroId);
	}

	/// <summary>
	/// Only boats that are going are compared, by finish_time.
	/// </summary>
	public UserBoat GetEarliestBoat() {

		UserBoat earliestBoat = null;
		foreach (var boat in boatsHolder.list) {
			if (!boat.IsGoing) {
				continue;
			}

			if (earliestBoat == null || boat.finish_time < earliestBoat.finish_time) {
				earliestBoat = boat;
			}
		}

		return earliestBoat;
	}

	#region Helpers

	/// <summary>
	/// Copies a deserialized state into this instance or, for null, builds a new game; both paths
	/// end by wrapping achievementsCounts in a fresh AchievementCounter.
	/// </summary>
	void FillGameState(GameState savedState) 
	{
		
		if (savedState != null) 
		{
			Debug.Log ("Load from save");
			newGame = false;

			// Missing saved holders are rebuilt; only items and buildings fall back to the start
			// configuration, the rest to empty holders.
			itemsHolder = savedState.itemsHolder != null ? savedState.itemsHolder : new StateHolder<UserItem>(getStartItems());
			buildingsHolder = savedState.buildingsHolder != null ? savedState.buildingsHolder : new StateHolder<UserBuilding>(getStartBuildings());
			ordersHolder = savedState.ordersHolder != null ? savedState.ordersHolder : new StateHolder<UserOrder> (new List<UserOrder>());
			seedsHolder = savedState.seedsHolder != null ? savedState.seedsHolder : new StateHolder<UserSeed>(new List<UserSeed>());
			animalsHolder = savedState.animalsHolder != null ? savedState.animalsHolder : new StateHolder<UserAnimal>(new List<UserAnimal>());
			boatsHolder = savedState.boatsHolder != null ? savedState.boatsHolder : new StateHolder<UserBoat>(new List<UserBoat>());
			boatCostsHolder = savedState.boatCostsHolder != null ? savedState.boatCostsHolder : new StateHolder<UserBoatCost>(new List<UserBoatCost>());
			boatRewardsHolder = savedState.boatRewardsHolder != null ? savedState.boatRewardsHolder : new StateHolder<UserBoatReward>(new List<UserBoatReward>());
			extensionsHolder = savedState.extensionsHolder != null ? savedState.extensionsHolder : new StateHolder<UserExtension>(new List<UserExtension>());
			treesHolder = savedState.treesHolder != null ? savedState.treesHolder : new StateHolder<UserTree>(new List<UserTree>());
			mineRewardHolder = savedState.mineRewardHolder != null ? savedState.mineRewardHolder : new StateHolder<UserMineReward>(new List<UserMineReward>());
			actionsHolder = savedState.actionsHolder != null ? savedState.actionsHolder : new StateHolder<UserAction>(new List<UserAction>());
			heroQuests = savedState.heroQuests != null ? savedState.heroQuests : new StateHolder<UserHeroQuest>(new List<UserHeroQuest>());
			heroRewards = savedState.heroRewards != null ? savedState.heroRewards : new StateHolder<UserHeroRewards>(new List<UserHeroRewards>());
			heroChests = savedState.heroChests != null ? savedState.heroChests : new StateHolder<UserChest>(new List<UserChest>());
			roomsHolder = savedState.roomsHolder != null ? savedState.roomsHolder : new StateHolder<UserRoom>(new List<UserRoom>());
			userEvents = savedState.userEvents != null ? savedState.userEvents : new StateHolder<UserEvent>(new List<UserEvent>());
			collectionRewards = savedState.collectionRewards != null ? savedState.collectionRewards : new StateHolder<UserCollectionReward>(new List<UserCollectionReward>());
			userAchievements = savedState.userAchievements != null ? savedState.userAchievements : new StateHolder<UserAchievement>(new List<UserAchievement>());
			achievementsCounts = savedState.achievementsCounts != null ? savedState.achievementsCounts : new StateHolder<AchievementCount>(new List<AchievementCount>());
			userSubscriptions = savedState.userSubscriptions != null ? savedState.userSubscriptions : new StateHolder<UserSubscription>(new List<UserSubscription>());
			userNotifications = savedState.userNotifications != null ? savedState.userNotifications : new StateHolder<UserNotification>(new List<UserNotification>());
			
			lastGeneratedOrderId = savedState.lastGeneratedOrderId;
			typhoonTimer = savedState.typhoonTimer;
			lastStartOrderId = savedState.lastStartOrderId;
			completedHeroOrders = savedState.completedHeroOrders;
			LastBoatCost = savedState.LastBoatCost;
			CompletedTutorials = savedState.CompletedTutorials;
			RememberedTutorialsSteps = savedState.RememberedTutorialsSteps;
			LastSessionStart = savedState.LastSessionStart;
			NextDailyBonusAt = savedState.NextDailyBonusAt;
			CurrentDailyDay = savedState.CurrentDailyDay;
			DaysInGame = savedState.DaysInGame;
			MusicEnabled = savedState.MusicEnabled;
			SoundsEnabled = savedState.SoundsEnabled;
			BoughtBoats = savedState.BoughtBoats;
			BoatsWithoutExtensionMaterials = savedState.BoatsWithoutExtensionMaterials;
			LastGeneratedBoatId = savedState.LastGeneratedBoatId;
			GoldSpent = savedState.GoldSpent;
			CrystalsSpent = savedState.CrystalsSpent;
			PaySum = savedState.PaySum;
			PayCount = savedState.PayCount;
			UnwatchedBuildingGroupTypes = savedState.UnwatchedBuildingGroupTypes;
			LastChestDay = savedState.LastChestDay;
			LastOpenedChestDay = savedState.LastOpenedChestDay;
			LastChestTime = savedState.LastChestTime;
			FacebookIdIsSet = savedState.FacebookIdIsSet;
			FacebookIdEverSet = savedState.FacebookIdEverSet;
			LotteryPayed = savedState.LotteryPayed;
			LotteryChests = savedState.LotteryChests;
			RateMeCanceledTimes = savedState.RateMeCanceledTimes;
			RateMeDontShow = savedState.RateMeDontShow;
			RateMeLastTime = savedState.RateMeLastTime;
			AdsLastDay = savedState.AdsLastDay;
			AdsDailyCount = savedState.AdsDailyCount;
			AdsLastHour = savedState.AdsLastHour;
			AdsHourlyCount = savedState.AdsHourlyCount;
			OrdersCompleteCount = savedState.OrdersCompleteCount;
			OrdersCanceledCount = savedState.OrdersCanceledCount;
			BoatsSendCount = savedState.BoatsSendCount;
			OrdersFromLevelUp = savedState.OrdersFromLevelUp;
			CanceledOrderItems = savedState.CanceledOrderItems;
			TutorialNeighbourHelped = savedState.TutorialNeighbourHelped;
			TutorialNeighbourRewardTaken = savedState.TutorialNeighbourRewardTaken;
			UFOsSent = savedState.UFOsSent;
			UFOsSkipped = savedState.UFOsSkipped;
			UFOsProlonged = savedState.UFOsProlonged;
			SessionNum = savedState.SessionNum;
			startTime = savedState.startTime;
			FirstSession = savedState.FirstSession;
			buyForAdCount = savedState.buyForAdCount;
			firstBuyForAdTime = savedState.firstBuyForAdTime;
			chestsForAdCount = savedState.chestsForAdCount; 
			adVideoNumber = savedState.adVideoNumber;
			specialOfferGenerateTime = savedState.specialOfferGenerateTime;
			specialOffers = savedState.specialOffers != null ? savedState.specialOffers : new List<ItemPackConfiguration>();
			boughtSpecialOffers = savedState.boughtSpecialOffers != null ? savedState.boughtSpecialOffers : new List<int> ();
			craftForAdCount = savedState.craftForAdCount;
			craftForAdTime = savedState.craftForAdTime;
			specialOfferShown = savedState.specialOfferShown;
			achievementQueueToSend = savedState.achievementQueueToSend != null ? savedState.achievementQueueToSend : new List<KeyValuePair<string, float>> ();
			nextWorkshopItem = savedState.nextWorkshopItem;
			nextWorkshopTime = savedState.nextWorkshopTime;
			nextRockPlantCooldown = savedState.nextRockPlantCooldown;

			// A stored 0 is read as -1, the value a new game uses for these timers.
			action25CrystalsStartTime = savedState.action25CrystalsStartTime == 0 ? -1 : savedState.action25CrystalsStartTime;
			action25CrystalsFinishTime = savedState.action25CrystalsFinishTime == 0 ? -1 : savedState.action25CrystalsFinishTime;
			action25CoinsStartTime = savedState.action25CoinsStartTime == 0 ? -1 : savedState.action25CoinsStartTime;
			action25CoinsFinishTime = savedState.action25CoinsFinishTime == 0 ? -1 : savedState.action25CoinsFinishTime;
			// A missing saved superdeal is replaced by a new one so suitcaseSuperdeal is never
			// null after loading.
			suitcaseSuperdeal = savedState.suitcaseSuperdeal ?? new SuitcaseSuperdeal();
		} 
		else 
		{	
			Debug.Log ("New user");
			newGame = true;

			itemsHolder = new StateHolder<UserItem>(getStartItems());
			buildingsHolder = new StateHolder<UserBuilding>(getStartBuildings());
			ordersHolder = new StateHolder<UserOrder>(new List<UserOrder>());
			seedsHolder = new StateHolder<UserSeed>(new List<UserSeed>());
			animalsHolder = new StateHolder<UserAnimal>(new List<UserAnimal>());
			boatsHolder = new StateHolder<UserBoat>(new List<UserBoat>());
			boatCostsHolder = new StateHolder<UserBoatCost>(new List<UserBoatCost>());
			boatRewardsHolder = new StateHolder<UserBoatReward>(new List<UserBoatReward>());
			extensionsHolder = new StateHolder<UserExtension>(new List<UserExtension>());
			treesHolder = new StateHolder<UserTree>(new List<UserTree>());
			mineRewardHolder = new StateHolder<UserMineReward>(new List<UserMineReward>());	
			actionsHolder = new StateHolder<UserAction>(new List<UserAction>());	
			heroQuests = new StateHolder<UserHeroQuest>(new List<UserHeroQuest>());
			heroRewards = new StateHolder<UserHeroRewards>(new List<UserHeroRewards>());
			heroChests = new StateHolder<UserChest>(new List<UserChest>());	
			roomsHolder = new StateHolder<UserRoom>(new List<UserRoom>());	
			userEvents = new StateHolder<UserEvent>(new List<UserEvent>());	
			collectionRewards = new StateHolder<UserCollectionReward>(new List<UserCollectionReward>());
			userAchievements = new StateHolder<UserAchievement>(new List<UserAchievement>());	
			achievementsCounts = new StateHolder<AchievementCount>(new List<AchievementCount>());	
			userSubscriptions = new StateHolder<UserSubscription>(new List<UserSubscription>());	
			userNotifications = new StateHolder<UserNotification>(new List<UserNotification>());	
			// A new game starts with building group type 1 marked as unwatched.
			UnwatchedBuildingGroupTypes = new List<int> {1};
			LastSessionStart = Helpers.GetCurrentTime();
			NextDailyBonusAt = Helpers.GetCurrentTime();
			// The digits of this number read year, month and day of the first session.
			FirstSession = DateTime.Now.Year*10000 + DateTime.Now.Month*100 + DateTime.Now.Day;
			boughtSpecialOffers = new List<int> ();
			achievementQueueToSend = new List<KeyValuePair<string, float>> ();

			action25CrystalsStartTime = -1;
			action25CrystalsFinishTime = -1;
			action25CoinsStartTime = -1;
			action25CoinsFinishTime = -1;
			suitcaseSuperdeal = new SuitcaseSuperdeal();
		}

		// Must come after achievementsCounts is assigned in either branch, because the counter
		// works on that holder.
		achievementCounter = new AchievementCounter (achievementsCounts);
	}

	/// <summary>
	/// Finishes setup after construction: may generate a flying chest, adds rooms missing from the
	/// save and marks the state loaded.
	/// </summary>
	public void DoAfterCreate() {

		List<UserChest> chestsFree = heroChests.list.Where (chest => !chest.is_taken && !chest.is_skipped).ToList ();

		int todayUnixTime = Helpers.GetTodayUnixTime ();
		int curUnixTime = Helpers.GetCurrentTime ();
		if (!GameManager.instance.atFriendsFarm) {
			if (chestsFree.Count == 0) {
				// A chest is generated only outside a friend's farm, with no untaken unskipped
				// chest, and when the day changed or 24 hours have passed since LastChestTime;
				// with LastChestTime 1000 the time must reach 87400.
				if (todayUnixTime != LastChestDay || (todayUnixTime == LastChestDay && curUnixTime >= LastChestTime + 24 * 3600)) {
					heroChests.add (FlyingChest.Generate ());
				}
			}
		}

		AddAbsentRooms ();
		isLoaded = true;
	}

	/// <summary>
	/// Builds one UserBuilding per configured start building, in configuration order.
	/// </summary>
	List<UserBuilding> getStartBuildings() 
	{		
		List<UserBuilding> startBuildings = new List<UserBuilding>();

		foreach (StartBuildingConfiguration startBuilding in GameConfiguration.startBuildings.list) 
		{

			UserBuilding building = new UserBuilding(startBuilding);

			startBuildings.Add(building);

		}

		return startBuildings;
	}

	/// <summary>
	/// Builds one UserItem per configured start inventory entry with its configured count.
	/// </summary>
	List<UserItem> getStartItems() 
	{		
		List<UserItem> startItems = new List<UserItem>();

		foreach (StartInventoryConfiguration startItem in GameConfiguration.startInventoryConfiguration.list) 
		{

			UserItem item = new UserItem(startItem.item_id, startItem.item_count);

			startItems.Add(item);

		}

		return startItems;
	}

	/// <summary>
	/// Writes the local save and then uploads the same serialized form, ignoring the server's
	/// response.
	/// </summary>
	public void saveGameState() {
		DataSaver.Save(this, GameState.SAVE_NAME, false);
		GameManager.instance.ServerActions.SendSaveToServer(GetSerialized(), downloadHandler => { });
	}

	/// <summary>
	/// Exports the current buildings as start-building JSON wrapped in a RECORDS array and passes
	/// it to DataSaver.saveStartLocation.
	/// </summary>
	public void saveToStartBuildings()
	{
		List<StartBuildingConfiguration> startBuildings = new List<StartBuildingConfiguration>();

		string output = "{\n\"RECORDS\":[\n";

		for (int i = 0; i < buildingsHolder.list.Count; i++) 
		{
			StartBuildingConfiguration building = new StartBuildingConfiguration (buildingsHolder.list [i]);
			// Ids are renumbered from 1 in list order rather than kept from the save.
			building.id = i + 1;

			startBuildings.Add (building);

			output += JsonUtility.ToJson (building, true);
			// A comma separates entries, and the last entry gets a newline instead, so the array
			// stays valid JSON.
			output += i == buildingsHolder.list.Count - 1 ? "\n" : ",\n";

		}

		output += "\n]\n}";

		DataSaver.saveStartLocation (output);

	}

	/// <summary>
	/// The same DataSaver serialization that the constructor reads back.
	/// </summary>
	public string GetSerialized() {
		return DataSaver.SerializeData(this);
	}

	public void IncrementUFOsProlonged() {
		UFOsProlonged++;
	}

	public void ResetUFOsProlonged() {
		UFOsProlonged = 0;
	}
	#endregion
}
