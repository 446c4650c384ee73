using System;

/// <summary>
/// A jewelry order offered between min_level and max_level.
/// </summary>
[Serializable]
public class JewelryOrderConfiguration : BaseIdClass
{
	///<summary>Минимальный левел для заказа</summary>
	public int min_level;
	///<summary>Максимальный левел для заказа</summary>
	public int max_level;
}
