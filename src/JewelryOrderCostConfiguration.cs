/*
 * Jewelry order cost row: an ItemWithCount item and amount for one order_id.
 */
using System;

[Serializable]
public class JewelryOrderCostConfiguration: ItemWithCount
{
	public int order_id;
}
