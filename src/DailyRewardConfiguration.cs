/*
 * Daily reward item row, with group_id, daily_id and an integer prob field.
 */
using System;

[Serializable]
public class DailyRewardConfiguration : ItemWithCount
{
	public int group_id;
	public int daily_id;
	public int prob;
}
