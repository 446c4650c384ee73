using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// An order on the map: pattern 0 is a normal order, 1 a special (hero) order and 2 a super order.
/// region is 0-based; finish -1 marks an order that was sent, cancel_finish_time above 0 one that
/// is waiting out its cancellation.
/// </summary>
[Serializable]
public class UserOrder: BaseIdClass
{
	public const int TYPE_NORMAL = 0;
	public const int TYPE_SPECIAL = 1;
	public const int TYPE_SUPER = 2;

	public int index;
	public int pattern;
	public int region;
	public int pin;
	public int start_order_id;
	public int finish;
	public int cancel_start_time;
	public int cancel_finish_time;
	public List<UserOrderCost> cost = new List<UserOrderCost>();
	public List<UserOrderResult> result = new List<UserOrderResult>();

	public bool IsNormal
	{
		get { return pattern == TYPE_NORMAL; }
	}

	public bool IsSpecial
	{
		get { return pattern == TYPE_SPECIAL; }
	}

	public bool IsSuper
	{
		get { return pattern == TYPE_SUPER; }
	}

	/// <summary>
	/// The region id as the configuration numbers regions, from 1.
	/// </summary>
	public int RegionId
	{
		get { return region + 1; }
	}

	/// <summary>
	/// The result with the money (item 2) raised by the active subscription's sc_coef.
	/// </summary>
	public List<UserOrderResult> ResultWithBonuses
	{
		get
		{
			UserSubscription subscription = GameManager.instance.gameState.GetActiveSubscription();
			float coef = subscription != null && subscription.configuration.sc_coef > 0 ? subscription.configuration.sc_coef : 1;

			return result.Select(item => new UserOrderResult() {
				item_id = item.item_id,
				item_count = item.item_id == ItemConfiguration.ITEM_MONEY ? (int)Math.Round(item.item_count * coef) : item.item_count
			}).ToList();
		}
	}

	public string ToString(int number)
	{
		string cost = string.Join(", ", this.cost.Select(item => item.item_id + "x" + item.item_count).ToArray());
		string result = string.Join(", ", this.result.Select(item => item.item_id + "x" + item.item_count).ToArray());
		return string.Format("{0}Order {1} pattern {2} region {3} pin {4} start {5}: {6} -> {7}", number >= 0 ? number + ". " : "", id, pattern, region, pin, start_order_id, cost, result);
	}
}
