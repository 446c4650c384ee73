/*
 * Per-level limits and coefficients. getCurrentLevelConfiguration returns the row for the player's
 * current level, which MaxBuildingCountByLevel uses for bed limits.
 */
using System;

[Serializable]
public class LevelConfiguration: BaseIdClass
{
	public int exp;
	public int max_beds;
	public int box_help_max_count;
	public int max_extensions;
	public int orders_max;
	public int regions_max;
	public int orders_cancel_time;
	public int boat_count;
	public int boat_time;
	public int boat_send_time;
	public float sc_coef;
	public int money_at_hour;
	public float hc_to_sc;
	public float order_need_xp;
	public float order_xp_mp;
	public float collection_coef;

	public static LevelConfiguration getCurrentLevelConfiguration()
	{
		// The lookup uses the level number itself as the key, so levels.dict needs an entry for
		// every level a player can reach.
		return GameConfiguration.levels.dict [GameManager.instance.gameState.getUserLevel ()];
	}
}
