/*
 * Boat cost row adding nothing to the item_id and item_count of ItemWithCount.
 */
using System;

[Serializable]
public class NewBoatCostConfiguration: ItemWithCount
{
}
