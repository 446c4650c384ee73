using System;

/// <summary>
/// Reward for one room of a collection. reward_type decides whether reward_id refers to an item or
/// a building.
/// </summary>
[Serializable]
public class CollectionRewardConfiguration : BaseIdClass
{
	///<summary>Константа предмета</summary>
	public const int TYPE_ITEM = 1;
	///<summary>константа постройки</summary>
	public const int TYPE_BUILDING = 2;
	///<summary>Айди комнаты (№ улика коллекции)</summary>
	public int room_id;
	///<summary>Количество для награды</summary>
	public int reward_number;
	///<summary>Тип награды 1 - предмет 2 - постройка</summary>
	public int reward_type;
	///<summary>Айди постройки, предмета для награды</summary>
	public int reward_id;
	///<summary>Награда за заполнение коллекции</summary>
	public int reward_count;
}
