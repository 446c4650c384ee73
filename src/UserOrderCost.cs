using System;

/// <summary>
/// An item an order asks for.
/// </summary>
[Serializable]
public class UserOrderCost: ItemWithCount
{
}
