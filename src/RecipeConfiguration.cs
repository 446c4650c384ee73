using System;

/// <summary>
/// A craft recipe; its id is also the id of the item it makes.
/// </summary>
[Serializable]
public class RecipeConfiguration : BaseIdClass
{
	public int user_level;
	public int time;

	/// <summary>
	/// The craft time, shortened while a subscription is active.
	/// </summary>
	public int TimeWithBonuses
	{
		get
		{
			return GameManager.instance.gameState.HasActiveSubscriptions() ? SubscriptionConfiguration.SpeedUpProduction(time) : time;
		}
	}
}
