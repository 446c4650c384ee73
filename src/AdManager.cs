/// <summary>
/// The ad placement a purchase may offer a video bonus on, as the shop names it.
/// </summary>
public static class AdManager
{
	public const string CONSUME_ADS_BONUS_TYPE = "rewardedVideo";
}
