/*
 * Jewelry order reward row: an ItemWithCount item and amount for one order_id.
 */
using System;

[Serializable]
public class JewelryOrderRewardConfiguration: ItemWithCount
{
	public int order_id;
}
