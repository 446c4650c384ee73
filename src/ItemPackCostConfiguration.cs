/*
 * Price row: an item_id and a float item_count for one item_pack_id.
 */
using System;

[Serializable]
public class ItemPackCostConfiguration : BaseIdClass
{
	public int item_pack_id;
	public int item_id;
	public float item_count;
}
