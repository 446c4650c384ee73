using System;

/// <summary>
/// An item id paired with an amount; it serves as the base for the cost and reward records.
/// </summary>
[Serializable]
public class ItemWithCount: BaseIdClass
{
	///<summary>Айди предмета</summary>
	public int item_id;
	///<summary>Необходимое количество предметов для финализации</summary>
	public int item_count;
}
