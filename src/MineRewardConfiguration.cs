/*
 * Mine reward row: the item given for a cost_item_id, with prob, exp and f integers.
 */
using System;

[Serializable]
public class MineRewardConfiguration: BaseIdClass
{
	public int cost_item_id;
	public int item_id;
	public int prob;
	public int exp;
	public int f;
}
