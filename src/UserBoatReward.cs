using System;

/// <summary>
/// An item a boat brings back.
/// </summary>
[Serializable]
public class UserBoatReward: ItemWithCount
{
}
