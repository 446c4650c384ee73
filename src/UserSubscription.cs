using System;

/// <summary>
/// A subscription the player bought, from startDate.
/// </summary>
[Serializable]
public class UserSubscription: BaseIdClass
{
	public int subscriptionId;
	public bool isAcitve;
	public int startDate;

	public SubscriptionConfiguration configuration
	{
		get { return GameConfiguration.subscriptionConfiguration.dict[subscriptionId]; }
	}
}
