/*
 * Finalize reward row: an ItemWithCount item and amount granted for a building.
 */
using System;

[Serializable]
public class BuildingFinalizeRewardConfiguration: ItemWithCount
{
	///<summary>Айди постройки</summary>
	public int building_id; 
}
