using System;

/// <summary>
/// One recipe queued in a craft building, from start_time to finish_time.
/// </summary>
[Serializable]
public class UserCraft
{
	public int recipe_id;
	public int start_time;
	public int finish_time;

	public bool IsReady
	{
		get { return Helpers.GetCurrentTime() >= finish_time; }
	}
}
