/*
 * Mine cost row pairing an item_id with a reward_count.
 */
using System;

[Serializable]
public class MineCostConfiguration: BaseIdClass
{
	public int item_id;
	public int reward_count;
}
