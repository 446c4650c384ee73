/*
 * Records one seed planted on a bed; its finish time is computed once at planting, so a
 * subscription bought or ended later does not change a seed already growing.
 */
using System;

/// <summary>
/// A seed growing on a bed, from startTime to finishTime.
/// </summary>
[Serializable]
public class UserSeed: BaseIdClass
{
	public int userBuildingId;
	public int seedId;
	public int startTime;
	public int finishTime;

	public UserSeed(int userBuildingId, SeedConfiguration seed, int startTime)
	{
		this.userBuildingId = userBuildingId;
		seedId = seed.id;
		this.startTime = startTime;
		int growTime = seed.time;
		if (GameManager.instance.gameState.HasActiveSubscriptions())
		{
			growTime = SubscriptionConfiguration.SpeedUpProduction(growTime);
		}
		finishTime = startTime + growTime;
	}

	/// <summary>
	/// Ready from finishTime itself on, not only after it.
	/// </summary>
	public bool IsReady
	{
		get { return Helpers.GetCurrentTime() >= finishTime; }
	}
}
