using System;
using System.Collections.Generic;

/// <summary>
/// An event with its UFO visits; end_time -1 means it never ends.
/// </summary>
[Serializable]
public class UserEvent: BaseIdClass
{
	public int start_time;
	public int end_time;
	public List<UserUfo> ufos = new List<UserUfo>();
	public List<ItemWithCount> total_earned = new List<ItemWithCount>();
	public bool all_rewards_taken;
}
