/// <summary>
/// Holds string constants in three nested static classes, General, NotEnoughMaterials and
/// Accelerations, so callers pass a named constant instead of a literal; WorkshopWindow passes
/// General.DEFAULT_PLACEMENT as the last argument of gameState.TryToBuy. Because these are const,
/// their values are compiled into the calling code, so editing a value changes what callers send,
/// and every caller must be rebuilt to pick it up.
/// </summary>
public static class AdsPlacements
{
    public static class General
    {
        /// <summary>
        /// WorkshopWindow passes this key to TryToBuy when the player pays to finish the workshop
        /// timer.
        /// </summary>
        public const string DEFAULT_PLACEMENT = "rewardedVideo";

        public const string BANK_PLUS_ONE_KRISTAL = "bankPlusOneKristal";

        public const string VIDEO_ON_BALLS = "videoOnBalls";

        public const string FOUR_FIRST_TERRITORIES = "fourFirstTerritories";

        public const string FIRST_CRAFTING_SLOTS = "firstCraftingSlots";

        public const string FIRST_WAREHOUSE_EXTENSION = "firstWarehouseExtension";

        public const string FLYING_CHEST = "flyingChest";

        public const string DAILY_BONUS = "dailyBonus";

        public const string ACHIEVEMENT_HOME = "achievementHome";
    }

    public static class NotEnoughMaterials
    {
        public const string ORDER_CENTER = "orderCenter";

        public const string COMPLETION_OF_CONSTRUCTION = "completionOfConstruction";

        public const string BOAT_LOADING = "boatLoading";

        public const string START_CRAFT = "startCraft";

        public const string FEEDING_ANIMALS = "feedingAnimals";

        public const string WAREHOUSE_EXTENSION = "warehouseExtension";

        public const string UNLOCK_TERRITORY = "unlockTerritory";

        public const string GARBAGE_COLLECTION = "garbageCollection";

        public const string MINING_IN_THE_MINE = "miningInTheMine";

        public const string TICKET_TO_THE_LOTTERY = "ticketToTheLottery";

        public const string DOWNLOAD_UFO = "downloadUfo";
    }

    /// <summary>
    /// Each value here is its key in camel case with an Acceleration suffix; for example, CRAFT
    /// maps to craftAcceleration. No two strings across the three classes are equal.
    /// </summary>
    public static class Accelerations
    {
        public const string CRAFT = "craftAcceleration";

        public const string BOAT = "boatAcceleration";

        public const string RESTORE_ORDER = "restoreOrderAcceleration";

        public const string BUILDING = "buildingAcceleration";

        public const string BED = "bedAcceleration";

        public const string ANIMALS = "animalsAcceleration";

        public const string TREE = "treeAcceleration";

        public const string UFO = "ufoAcceleration";

        public const string EXTENSION_OF_TERRITORY = "extensionOfTerritoryAcceleration";
    }
}
