using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A boat at the dock (index is its berth): loaded through its cost boxes, away from start_time to
/// finish_time, then holding its result. was_help is 1 once a friend loaded a box.
/// </summary>
[Serializable]
public class UserBoat: BaseIdClass
{
	public int index;
	public int start_time;
	public int finish_time;
	public int was_help;
	public List<UserBoatCost> cost = new List<UserBoatCost>();
	public List<UserBoatReward> result = new List<UserBoatReward>();

	public bool IsGoing
	{
		get { return start_time > 0 && finish_time > Helpers.GetCurrentTime(); }
	}

	public string ToString(int number)
	{
		string cost = string.Join(", ", this.cost.Select(item => item.item_id + "x" + item.need_item_count).ToArray());
		string result = string.Join(", ", this.result.Select(item => item.item_id + "x" + item.item_count).ToArray());
		return string.Format("{0}Boat {1} index {2} time {3}-{4}: {5} -> {6}", number >= 0 ? number + ". " : "", id, index, start_time, finish_time, cost, result);
	}
}
