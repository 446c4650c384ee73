using System;

/// <summary>
/// A collection reward the player has taken.
/// </summary>
[Serializable]
public class UserCollectionReward: BaseIdClass
{
	public int rewardId;

	public UserCollectionReward(int rewardId)
	{
		this.rewardId = rewardId;
	}

	public CollectionRewardConfiguration Configuration
	{
		get { return GameConfiguration.collectionRewardConfiguration.dict[rewardId]; }
	}
}
