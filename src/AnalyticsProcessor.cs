/*
 * Every public method fixes an event name and the order of its values, then hands them to Track,
 * which builds one log line from them. Nothing is kept between calls, so the methods can be called
 * in any order.
 */
using UnityEngine;

/// <summary>
/// The game's analytics events. No analytics service is reached here: each event is written to
/// the debug log as its name and values.
/// </summary>
public static class AnalyticsProcessor
{
	/// <summary>
	/// Values are joined with single spaces after the name; for example, TrackOrderSend(2, 5) logs
	/// "Analytics: OrderSend 2 5". With no values, as in TrackWarehouseCapacityIncrease, the line
	/// ends in a trailing space.
	/// </summary>
	private static void Track(string name, params object[] values)
	{
		Debug.Log("Analytics: " + name + " " + string.Join(" ", values));
	}

	public static void TrackAchievement(string achievementId, float progress)
	{
		Track("Achievement", achievementId, progress);
	}

	public static void TrackAnimalClick(int animalId)
	{
		Track("AnimalClick", animalId);
	}

	public static void TrackAppLoadTime()
	{
		// The time is the number of real seconds since the app started, taken at the moment of
		// this call.
		Track("AppLoadTime", Time.realtimeSinceStartup);
	}

	public static void TrackBoatSend(int wasHelp)
	{
		Track("BoatSend", wasHelp);
	}

	public static void TrackBuildingClick(int buildingId)
	{
		Track("BuildingClick", buildingId);
	}

	public static void TrackBuildingStart(int groupType)
	{
		Track("BuildingStart", groupType);
	}

	public static void TrackBuildingUpgrade(int groupType, int level)
	{
		Track("BuildingUpgrade", groupType, level);
	}

	public static void TrackGUIElementClick(string path)
	{
		Track("GUIElementClick", path);
	}

	public static void TrackHeroLevelUp(int heroId, int level)
	{
		Track("HeroLevelUp", heroId, level);
	}

	public static void TrackLevelUp()
	{
		// The level is read when this is called, so a call made before the level rises logs the
		// old level.
		Track("LevelUp", GameManager.instance.gameState.getUserLevel());
	}

	public static void TrackNotEnoughGold(string sourceId)
	{
		Track("NotEnoughGold", sourceId);
	}

	public static void TrackOrderCanceled(int pattern, int index)
	{
		Track("OrderCanceled", pattern, index);
	}

	public static void TrackOrderSend(int pattern, int index)
	{
		Track("OrderSend", pattern, index);
	}

	/// <summary>
	/// The decimal price is turned into text by ToString, so its decimal separator follows the
	/// current culture.
	/// </summary>
	public static void TrackPurchase(string currency, decimal price, int receipt, string itemName, string actionType, string productId)
	{
		Track("Purchase", currency, price, receipt, itemName, actionType, productId);
	}

	public static void TrackResourceDecrease(int itemId, int count, string source, string sourceId)
	{
		Track("ResourceDecrease", itemId, count, source, sourceId);
	}

	public static void TrackResourceIncrease(int itemId, int count, string source, int sourceId)
	{
		Track("ResourceIncrease", itemId, count, source, sourceId);
	}

	public static void TrackSocialLogin(string network)
	{
		Track("SocialLogin", network);
	}

	public static void TrackSuitcase(int crystals)
	{
		Track("Suitcase", crystals);
	}

	public static void TrackWarehouseCapacityIncrease()
	{
		Track("WarehouseCapacityIncrease");
	}

	public static void TrackWindowClose(string windowName)
	{
		Track("WindowClose", windowName);
	}

	public static void TrackWindowOpen(string windowName, string tag)
	{
		Track("WindowOpen", windowName, tag);
	}
}
