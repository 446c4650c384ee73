using System;

/// <summary>
/// A box of a UFO in line index: item_count of item_id asked, item_count_loaded so far.
/// </summary>
[Serializable]
public class UserUfoCost: ItemWithCount
{
	public int index;
	public int item_count_loaded;
}
