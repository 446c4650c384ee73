using System;

/// <summary>
/// One item and amount a new player starts with.
/// </summary>
[Serializable]
public class StartInventoryConfiguration : ItemWithCount
{
}
