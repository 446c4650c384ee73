/*
 * Holds fixed source tags passed with gameState purchase and collect calls, such as SOURCE_CRAFT,
 * SOURCE_SPEED_UP and SOURCE_UPGRADE in the craft panel, plus a table that maps resource keys to
 * readable labels.
 */
using System.Collections.Generic;


public class CustomGAVariables
{
    /// <summary>
    /// Each value is a plain label string; as compile-time constants, their text is built into the
    /// calling code.
    /// </summary>
    public const string SOURCE_BED = "Bed";
    public const string SOURCE_ANIMAL = "Animal";
    public const string SOURCE_BUILDING = "Building";
    public const string SOURCE_ORDER = "Order";
    public const string SOURCE_BOAT = "Boat";
    public const string SOURCE_SHOP = "Shop";
    public const string SOURCE_CRAFT = "Craft";
    public const string SOURCE_TREE = "Tree";
    public const string SOURCE_BUY_WINDOW = "BuyWindow";
    public const string SOURCE_UPGRADE = "Upgrade";
    public const string SOURCE_UNKNOWN = "Unknown";
    public const string SOURCE_DAILY = "Daily";
    public const string SOURCE_MINE = "Mine";
    public const string SOURCE_BANK = "Bank";
    public const string SOURCE_BANK25BONUS = "Bank25Bonus";
    public const string SOURCE_WAREHOUSE = "Warehouse";
    public const string SOURCE_SPEED_UP = "SpeedUp";
    public const string SOURCE_CHEST = "Chest";
    public const string SOURCE_LOTTERY = "Lottery";
    public const string SOURCE_DUNGEON = "Dungeon";
    public const string SOURCE_EVENT_WINDOW = "EventWindow";
    public const string SOURCE_PROMO_CODE = "PromoCode";
    public const string SOURCE_TRASH = "Trash";
    public const string SOURCE_EXTENSION = "Extension";

    /// <summary>
    /// Keys are item or resource identifiers and values are their labels. The field is public,
    /// static and not read-only, so any code can replace or edit the table, and indexing it with a
    /// missing key throws KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string> ResourceTypes = new Dictionary<string, string> {
        { "level", "Level" },
        { "ic_exp", "Exp" },
        { "ic_gold", "Coins" },
        { "ic_crystal", "Diamonds" },
        { "ic_ticket", "Tickets" },
        // Buildings
        { "brick", "Brick" },
        { "roof-tiles", "RoofTiles" },
        { "bolt", "Bolt" },
        { "angle-iron", "Angles" },
        { "nails", "Nails" },
        { "paint", "Paint" },
        // Tools
        { "gloves", "Gloves" },
        { "sekateors", "Sekateors" },
        { "goggle", "Goggles" },
        { "pickaxe", "Pickaxe" },
        { "petard", "Petard" },
        { "dynamite", "Dynamite" },
    };
}
