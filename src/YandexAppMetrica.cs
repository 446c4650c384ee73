/*
 * Declares a delegate type for handlers that take a YandexAppMetricaConfig, and a static class of
 * 88 string constants named for achievements. The constants form 22 families, each with tiers 1 to
 * 4, but the lines are not sorted: seven families are split across the list. Find a constant by
 * its name, not by its position.
 */
using UnityEngine;

/// <summary>
/// Any void method with a single YandexAppMetricaConfig parameter can be assigned. Since handlers
/// return nothing, a multicast chain gives its caller no result back.
/// </summary>
public delegate void ConfigUpdateHandler(YandexAppMetricaConfig config);

/// <summary>
/// Names follow achievement_family_tier. As const values they are compiled into every reader, so
/// assemblies that use them must be rebuilt after a value changes. There is no array or lookup
/// table, so code has to name each constant it needs.
/// </summary>
public static class GPGSIds
{
    /// <summary>
    /// Miner tiers 1 to 4 are contiguous and in order. So are the tiers of ardent_farmer, orchard,
    /// manufacturer, superpigs, entrepreneur, landscape_designer, endless_stock, superchickens,
    /// supercows, landowner, sea_dog, major_supplier, jeweler and gardener.
    /// </summary>
    public const string achievement_miner_1 = "<achievement_miner_1_id>";
    public const string achievement_miner_2 = "<achievement_miner_2_id>";
    public const string achievement_miner_3 = "<achievement_miner_3_id>";
    public const string achievement_miner_4 = "<achievement_miner_4_id>";
    /// <summary>
    /// enormous_field is split: tier 4 is here, tier 3 follows manufacturer_4, and tiers 1 and 2
    /// follow helping_hand_2.
    /// </summary>
    public const string achievement_enormous_field_4 = "<achievement_enormous_field_4_id>";
    public const string achievement_ardent_farmer_1 = "<achievement_ardent_farmer_1_id>";
    public const string achievement_ardent_farmer_2 = "<achievement_ardent_farmer_2_id>";
    public const string achievement_ardent_farmer_3 = "<achievement_ardent_farmer_3_id>";
    public const string achievement_ardent_farmer_4 = "<achievement_ardent_farmer_4_id>";
    /// <summary>
    /// dedication tier 1 is here; tiers 2 to 4 follow wide_connections_4.
    /// </summary>
    public const string achievement_dedication_1 = "<achievement_dedication_1_id>";
    public const string achievement_orchard_1 = "<achievement_orchard_1_id>";
    public const string achievement_orchard_2 = "<achievement_orchard_2_id>";
    public const string achievement_orchard_3 = "<achievement_orchard_3_id>";
    public const string achievement_orchard_4 = "<achievement_orchard_4_id>";
    /// <summary>
    /// wide_connections tiers 2 to 4 start here; tier 1 sits between superchickens_4 and
    /// supercows_1.
    /// </summary>
    public const string achievement_wide_connections_2 = "<achievement_wide_connections_2_id>";
    public const string achievement_wide_connections_3 = "<achievement_wide_connections_3_id>";
    public const string achievement_wide_connections_4 = "<achievement_wide_connections_4_id>";
    public const string achievement_dedication_2 = "<achievement_dedication_2_id>";
    public const string achievement_dedication_3 = "<achievement_dedication_3_id>";
    public const string achievement_dedication_4 = "<achievement_dedication_4_id>";
    /// <summary>
    /// helping_hand runs backwards through the list: tiers 3 and 4 are here, tier 2 follows
    /// entrepreneur_4, and tier 1 follows sea_dog_4.
    /// </summary>
    public const string achievement_helping_hand_3 = "<achievement_helping_hand_3_id>";
    public const string achievement_helping_hand_4 = "<achievement_helping_hand_4_id>";
    public const string achievement_manufacturer_1 = "<achievement_manufacturer_1_id>";
    public const string achievement_manufacturer_2 = "<achievement_manufacturer_2_id>";
    public const string achievement_manufacturer_3 = "<achievement_manufacturer_3_id>";
    public const string achievement_manufacturer_4 = "<achievement_manufacturer_4_id>";
    public const string achievement_enormous_field_3 = "<achievement_enormous_field_3_id>";
    public const string achievement_superpigs_1 = "<achievement_superpigs_1_id>";
    public const string achievement_superpigs_2 = "<achievement_superpigs_2_id>";
    public const string achievement_superpigs_3 = "<achievement_superpigs_3_id>";
    public const string achievement_superpigs_4 = "<achievement_superpigs_4_id>";
    public const string achievement_entrepreneur_1 = "<achievement_entrepreneur_1_id>";
    public const string achievement_entrepreneur_2 = "<achievement_entrepreneur_2_id>";
    public const string achievement_entrepreneur_3 = "<achievement_entrepreneur_3_id>";
    public const string achievement_entrepreneur_4 = "<achievement_entrepreneur_4_id>";
    public const string achievement_helping_hand_2 = "<achievement_helping_hand_2_id>";
    public const string achievement_enormous_field_1 = "<achievement_enormous_field_1_id>";
    public const string achievement_enormous_field_2 = "<achievement_enormous_field_2_id>";
    public const string achievement_landscape_designer_1 = "<achievement_landscape_designer_1_id>";
    public const string achievement_landscape_designer_2 = "<achievement_landscape_designer_2_id>";
    public const string achievement_landscape_designer_3 = "<achievement_landscape_designer_3_id>";
    public const string achievement_landscape_designer_4 = "<achievement_landscape_designer_4_id>";
    /// <summary>
    /// supersheep tier 1 is here; tiers 2 to 4 follow lucky_devil_4.
    /// </summary>
    public const string achievement_supersheep_1 = "<achievement_supersheep_1_id>";
    public const string achievement_endless_stock_1 = "<achievement_endless_stock_1_id>";
    public const string achievement_endless_stock_2 = "<achievement_endless_stock_2_id>";
    public const string achievement_endless_stock_3 = "<achievement_endless_stock_3_id>";
    public const string achievement_endless_stock_4 = "<achievement_endless_stock_4_id>";
    /// <summary>
    /// lucky_devil is split three ways: tier 1 is here, tier 2 follows order_centre_4, and tiers 3
    /// and 4 follow jeweler_4.
    /// </summary>
    public const string achievement_lucky_devil_1 = "<achievement_lucky_devil_1_id>";
    public const string achievement_superchickens_1 = "<achievement_superchickens_1_id>";
    public const string achievement_superchickens_2 = "<achievement_superchickens_2_id>";
    public const string achievement_superchickens_3 = "<achievement_superchickens_3_id>";
    public const string achievement_superchickens_4 = "<achievement_superchickens_4_id>";
    public const string achievement_wide_connections_1 = "<achievement_wide_connections_1_id>";
    public const string achievement_supercows_1 = "<achievement_supercows_1_id>";
    public const string achievement_supercows_2 = "<achievement_supercows_2_id>";
    public const string achievement_supercows_3 = "<achievement_supercows_3_id>";
    public const string achievement_supercows_4 = "<achievement_supercows_4_id>";
    public const string achievement_landowner_1 = "<achievement_landowner_1_id>";
    public const string achievement_landowner_2 = "<achievement_landowner_2_id>";
    public const string achievement_landowner_3 = "<achievement_landowner_3_id>";
    public const string achievement_landowner_4 = "<achievement_landowner_4_id>";
    /// <summary>
    /// order_centre tiers 3 and 4 come first; tiers 1 and 2 follow lucky_devil_2.
    /// </summary>
    public const string achievement_order_centre_3 = "<achievement_order_centre_3_id>";
    public const string achievement_order_centre_4 = "<achievement_order_centre_4_id>";
    public const string achievement_lucky_devil_2 = "<achievement_lucky_devil_2_id>";
    public const string achievement_order_centre_1 = "<achievement_order_centre_1_id>";
    public const string achievement_order_centre_2 = "<achievement_order_centre_2_id>";
    public const string achievement_sea_dog_1 = "<achievement_sea_dog_1_id>";
    public const string achievement_sea_dog_2 = "<achievement_sea_dog_2_id>";
    public const string achievement_sea_dog_3 = "<achievement_sea_dog_3_id>";
    public const string achievement_sea_dog_4 = "<achievement_sea_dog_4_id>";
    public const string achievement_helping_hand_1 = "<achievement_helping_hand_1_id>";
    public const string achievement_major_supplier_1 = "<achievement_major_supplier_1_id>";
    public const string achievement_major_supplier_2 = "<achievement_major_supplier_2_id>";
    public const string achievement_major_supplier_3 = "<achievement_major_supplier_3_id>";
    public const string achievement_major_supplier_4 = "<achievement_major_supplier_4_id>";
    public const string achievement_jeweler_1 = "<achievement_jeweler_1_id>";
    public const string achievement_jeweler_2 = "<achievement_jeweler_2_id>";
    public const string achievement_jeweler_3 = "<achievement_jeweler_3_id>";
    public const string achievement_jeweler_4 = "<achievement_jeweler_4_id>";
    public const string achievement_lucky_devil_3 = "<achievement_lucky_devil_3_id>";
    public const string achievement_lucky_devil_4 = "<achievement_lucky_devil_4_id>";
    public const string achievement_supersheep_2 = "<achievement_supersheep_2_id>";
    public const string achievement_supersheep_3 = "<achievement_supersheep_3_id>";
    public const string achievement_supersheep_4 = "<achievement_supersheep_4_id>";
    public const string achievement_gardener_1 = "<achievement_gardener_1_id>";
    public const string achievement_gardener_2 = "<achievement_gardener_2_id>";
    public const string achievement_gardener_3 = "<achievement_gardener_3_id>";
    public const string achievement_gardener_4 = "<achievement_gardener_4_id>";
}
