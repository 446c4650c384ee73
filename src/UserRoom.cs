using System;

/// <summary>
/// A collection room of the dungeon, keyed by its room id: status 0 empty, 1 closed, 2 opened.
/// </summary>
[Serializable]
public class UserRoom: BaseIdClass
{
	public const int STATUS_EMPTY = 0;
	public const int STATUS_CLOSED = 1;
	public const int STATUS_OPENED = 2;

	public int status;

	public UserRoom(int roomId)
	{
		id = roomId;
		status = STATUS_CLOSED;
	}

	public RoomConfiguration Configuration
	{
		get { return GameConfiguration.GetRoom(id); }
	}

	public bool IsEmpty
	{
		get { return status == STATUS_EMPTY; }
	}

	public bool IsOpened
	{
		get { return status == STATUS_OPENED; }
	}
}
