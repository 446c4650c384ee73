using System;

/// <summary>
/// An item an order gives.
/// </summary>
[Serializable]
public class UserOrderResult: ItemWithCount
{
}
