using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A UFO visit of an event: loadable from start_time to finish_time, the next one comes after
/// cooldown_end_time.
/// </summary>
[Serializable]
public class UserUfo
{
	public int start_time;
	public int finish_time;
	public int cooldown_end_time;
	public bool can_finish_increased;
	public bool prolonged;
	public bool reward_taken;
	public List<UserUfoCost> cost = new List<UserUfoCost>();
	public List<UserUfoReward> result = new List<UserUfoReward>();

	public string ToString(int number)
	{
		string cost = string.Join(", ", this.cost.Select(item => item.index + ":" + item.item_id + "x" + item.item_count).ToArray());
		string result = string.Join(", ", this.result.Select(item => item.index + ":" + item.item_id + "x" + item.item_count).ToArray());
		return string.Format("{0}UFO time {1}-{2} cooldown {3}: {4} -> {5}", number >= 0 ? number + ". " : "", start_time, finish_time, cooldown_end_time, cost, result);
	}
}
