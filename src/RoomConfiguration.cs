using System;

/// <summary>
/// A collection room; its items are the collection items whose item_sub_type is its id.
/// </summary>
[Serializable]
public class RoomConfiguration : BaseIdClass
{
	public string name;
	public int region;

	public int Region
	{
		get
		{
			return region;
		}
	}
}
