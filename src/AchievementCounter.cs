/*
 * Tracks per-achievement progress counts in a shared state holder and reports each change to the
 * achievement manager. IncrementAchievement adds to a stored count, and SetCount stores a value
 * only when it is higher than the stored one. Both write through SetNewCount, which updates or
 * creates the entry and then passes the old and new counts to CheckCompletion.
 * SetCalculatableCounts takes several counts from the current game state. Every mutator except
 * SetNewCount returns early while the player is at a friend's farm, so only the player's own farm
 * changes these counts.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class AchievementCounter
{
    StateHolder<AchievementCount> _counts;

    public AchievementCounter(StateHolder<AchievementCount> counts)
    {
        _counts = counts;
    }

    /// <summary>
    /// Increase the count of a specified achievement
    /// </summary>
    public void IncrementAchievement(int achievementType, int count = 1)
    {
        if (GameManager.instance.atFriendsFarm)
        {
            return;
        }
        bool achievementExists = _counts.dict.ContainsKey(achievementType);
        // For example, a stored 3 plus an increment of 2 gives 5, and with no entry the result is
        // just 2. There is no raise-only check here, so a negative count lowers the value.
        int achievementCount = !achievementExists ? count : _counts.dict[achievementType].count + count;

        SetNewCount(achievementType, achievementCount);
    }

    /// <summary>
    /// Gets the achievement count.
    /// </summary>
    public int GetCount(int achievementType)
    {
        if (_counts.dict.ContainsKey(achievementType))
        {
            return _counts.dict[achievementType].count;
        }
        return 0;
    }

    /// <summary>
    /// Sets the specified achievement to the count
    /// </summary>
    public void SetCount(int achievementType, int count)
    {
        if (GameManager.instance.atFriendsFarm)
        {
            return;
        }
        
        bool achievementExists = _counts.dict.ContainsKey(achievementType);

        // For example, with 10 stored, SetCount(type, 7) and SetCount(type, 10) are both ignored
        // and CheckCompletion is not called, while SetCount(type, 12) stores 12.
        if (!achievementExists || count > _counts.dict[achievementType].count)
        {
            SetNewCount(achievementType, count);
        }
    }

    /// <summary>
    /// Sets the new count for a specified achievement
    /// </summary>
    private void SetNewCount(int achievementType, int count)
    {

        bool achievementExists = _counts.dict.ContainsKey(achievementType);
        // For a new entry prevCount stays 0, so CheckCompletion sees a rise from 0 to the first
        // count.
        int prevCount = 0;
        if (achievementExists)
        {
            prevCount = _counts.dict[achievementType].count;
            _counts.dict[achievementType].count = count;
        }
        else
        {
            AchievementCount achievement = new AchievementCount()
            {
                id = achievementType,
                achievementType = achievementType,
                count = count
            };

            _counts.add(achievement);
        }

        GameManager.instance.achievementManager.CheckCompletion(achievementType, prevCount, count);
    }

    /// <summary>
    /// Recomputes counts from the current game state. Because SetCount only raises them, losing
    /// buildings never lowers an achievement. This needs at least one warehouse, or the
    /// [0] index throws.
    /// </summary>
    public void SetCalculatableCounts()
    {
        if (GameManager.instance.atFriendsFarm)
        {
            return;
        }
        // Capacity is taken from the specific_1 field of the first warehouse's building
        // configuration.
        var warehouseCapacity = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id).specific_1;
        GameManager.instance.gameState.achievementCounter.SetCount(AchievementType.WarehouseCapacity,warehouseCapacity);
        GameManager.instance.gameState.achievementCounter.SetCount(2, GameManager.instance.gameState.GetBuildingCountWithType(BuildingConfiguration.BUILDING_TYPE_FACTORY));
        GameManager.instance.gameState.achievementCounter.SetCount(11,GameManager.instance.gameState.GetBuildingCountWithType(BuildingConfiguration.BUILDING_TYPE_PLANT));
        GameManager.instance.gameState.achievementCounter.SetCount(13,GameManager.instance.userFriends.Count);
        GameManager.instance.gameState.achievementCounter.SetCount(14,GameManager.instance.gameState.CurrentDailyDay);
        GameManager.instance.gameState.achievementCounter.SetCount(25, OrdersGenerator.GetUnlockedRegions().Count);
        
    }
}
