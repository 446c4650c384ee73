using System;

/// <summary>
/// An item a UFO gives for loading its line index.
/// </summary>
[Serializable]
public class UserUfoReward: ItemWithCount
{
	public int index;
}
