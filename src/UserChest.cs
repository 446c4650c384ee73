using System;

/// <summary>
/// A flying chest with its reward; hard_paid when opening it costs crystals.
/// </summary>
[Serializable]
public class UserChest: ItemWithCount
{
	public bool hard_paid;
	public bool is_taken;
	public bool is_skipped;
	public int time_created;
	public int time_opened;
}
