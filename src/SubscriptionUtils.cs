/// <summary>
/// The subscription tiers; the values are SubscriptionConfiguration.type.
/// </summary>
public class SubscriptionUtils
{
	public enum ESubscriptionType
	{
		Silver = 1,
		Gold = 2
	}
}
