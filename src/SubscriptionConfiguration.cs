using System;

/// <summary>
/// A VIP subscription: store ids, duration in days and its production (time_coef) and coin
/// (sc_coef) bonuses.
/// </summary>
[Serializable]
public class SubscriptionConfiguration : BaseIdClass
{
	public string stringId;
	public int type;
	public string name;
	public string description;
	public string google_id;
	public string apple_id;
	public int duration;
	public float time_coef;
	public float sc_coef;

	/// <summary>
	/// Production time divided by the active subscription's time_coef, e.g. 60 s with 1.25 gives
	/// 48 s.
	/// </summary>
	public static int SpeedUpProduction(int time)
	{
		UserSubscription subscription = GameManager.instance.gameState.GetActiveSubscription();
		if (subscription == null || subscription.configuration.time_coef <= 0)
		{
			return time;
		}
		return (int)Math.Round(time / subscription.configuration.time_coef);
	}
}
