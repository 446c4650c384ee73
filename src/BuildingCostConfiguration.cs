/*
 * Building cost row: an ItemWithCount item and amount tied to a building.
 */
using System;

[Serializable]
public class BuildingCostConfiguration: ItemWithCount
{
	///<summary>Айди постройки</summary>
	public int building_id; 
}
