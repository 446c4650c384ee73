/*
 * Level-up reward row: an ItemWithCount item and amount for one level.
 */
using System;

[Serializable]
public class LevelRewardConfiguration: ItemWithCount
{
	///<summary>Айди левела</summary>
	public int level_id; 
}
