using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Events of UfoCount UFO visits. A new event starts event_cooldown_time after the last one
/// ended; each visit stays UfoStayTime, flies away for UfoFlyTime, and the next visit is
/// scheduled once the current one is over. A UFO asks for three lines of items (for_ufo); each
/// box pays its ufo_money and ufo_exp when loaded, and each loaded line pays the line's coins
/// again and energy (the window's reward tiers). Once an event is over, the finish window offers
/// what its visits still owe, then its summary.
/// </summary>
public static class UFOGenerator
{
	// No configuration row names these; plain short values.
	public const int UfoCount = 3;
	public const float UfoStayTime = 1800f;
	public const float UfoFlyTime = 600f;
	private const int LINES = 3;
	private const int BOXES_PER_LINE = 2;

	public static void CheckEvents()
	{
		if (GameManager.instance.atFriendsFarm)
		{
			return;
		}
		GameState state = GameManager.instance.gameState;
		int now = Helpers.GetCurrentTime();
		UserEvent current = state.GetCurrentEvent();
		if (current == null)
		{
			UserEvent last = state.userEvents.list.OrderBy(e => e.start_time).LastOrDefault();
			if (last != null && !last.all_rewards_taken && !GameManager.instance.GUI.IsWindowQueuedOrShown(MainGUI.WINDOW_EVENT_FINISH))
			{
				GameManager.instance.GUI.QueueWindow(MainGUI.WINDOW_EVENT_FINISH, new KeyValuePair<List<ItemWithCount>, UserEvent>(GetNotTakenRewards(), last));
			}
			if (last == null || now >= last.end_time + Convert.ToInt32(GameConfiguration.GetCustomVariable("event_cooldown_time")))
			{
				UserUfo first = GenerateUFO();
				Schedule(first, now);
				state.userEvents.add(new UserEvent
				{
					id = state.userEvents.list.Count + 1,
					start_time = now,
					end_time = -1,
					ufos = new List<UserUfo> { first },
					total_earned = new List<ItemWithCount>()
				});
			}
			return;
		}
		UserUfo lastUfo = current.ufos.Last();
		if (current.ufos.Count < UfoCount && lastUfo.finish_time <= now)
		{
			UserUfo next = GenerateUFO();
			Schedule(next, lastUfo.cooldown_end_time);
			current.ufos.Add(next);
			if (current.ufos.Count >= UfoCount)
			{
				current.end_time = next.finish_time;
			}
		}
	}

	private static void Schedule(UserUfo ufo, int startTime)
	{
		ufo.start_time = startTime;
		ufo.finish_time = startTime + (int)UfoStayTime;
		ufo.cooldown_end_time = ufo.finish_time + (int)UfoFlyTime;
	}

	public static UserUfo GenerateUFO()
	{
		int level = GameManager.instance.gameState.getUserLevel();
		List<ItemConfiguration> items = GameConfiguration.items.list.Where(item => item.for_ufo == 1 && item.level <= level).ToList();
		var ufo = new UserUfo { can_finish_increased = true, cost = new List<UserUfoCost>(), result = new List<UserUfoReward>() };
		for (int line = 0; line < LINES && items.Count > 0; line++)
		{
			int coins = 0;
			for (int box = 0; box < BOXES_PER_LINE; box++)
			{
				ItemConfiguration item = items[UnityEngine.Random.Range(0, items.Count)];
				int count = UnityEngine.Random.Range(1, 4) * (line + 1);
				ufo.cost.Add(new UserUfoCost { index = line, item_id = item.id, item_count = count, item_count_loaded = 0 });
				coins += item.ufo_money * count;
			}
			ufo.result.Add(new UserUfoReward { index = line, item_id = ItemConfiguration.ITEM_MONEY, item_count = coins });
			ufo.result.Add(new UserUfoReward { index = line, item_id = ItemConfiguration.ITEM_ENERGY, item_count = line + 1 });
		}
		return ufo;
	}

	/// <summary>The bonus for loading every line: one to three energy.</summary>
	public static List<UserUfoReward> GenerateRandomReward()
	{
		return new List<UserUfoReward> { new UserUfoReward { item_id = ItemConfiguration.ITEM_ENERGY, item_count = UnityEngine.Random.Range(1, 4) } };
	}

	/// <summary>
	/// What the finished events' visits owe that left without the event window paying them: each
	/// loaded line's tier, as the window pays on sending, summed by item.
	/// </summary>
	public static List<ItemWithCount> GetNotTakenRewards()
	{
		var rewards = new List<UserUfoReward>();
		foreach (UserUfo ufo in FinishedEventsUfos().Where(ufo => !ufo.reward_taken))
		{
			int loadedLines = Enumerable.Range(0, LINES).Count(line => ufo.cost.Where(cost => cost.index == line).All(cost => cost.item_count_loaded == cost.item_count));
			for (int tier = 0; tier < loadedLines; tier++)
			{
				rewards.AddRange(ufo.result.Where(result => result.index == tier));
				if (tier == LINES - 1)
				{
					rewards.AddRange(GenerateRandomReward());
				}
			}
		}
		return rewards.GroupBy(reward => reward.item_id).Select(group => new ItemWithCount { item_id = group.Key, item_count = group.Sum(reward => reward.item_count) }).ToList();
	}

	/// <summary>Marks the finished events' visits as paid.</summary>
	public static void MarkAllRewardsTaken()
	{
		foreach (UserUfo ufo in FinishedEventsUfos())
		{
			ufo.reward_taken = true;
		}
	}

	private static IEnumerable<UserUfo> FinishedEventsUfos()
	{
		int now = Helpers.GetCurrentTime();
		return GameManager.instance.gameState.userEvents.list.Where(e => e.end_time != -1 && e.end_time < now).SelectMany(e => e.ufos);
	}
}
