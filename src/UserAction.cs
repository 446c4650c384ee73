using System;

/// <summary>
/// A started special offer (item pack): offered until finish_time, repeatable after
/// new_finish_time; get is 1 once bought.
/// </summary>
[Serializable]
public class UserAction: BaseIdClass
{
	public int action_id;
	public int start_time;
	public int finish_time;
	public int new_finish_time;
	public int get;
	public int user_level;
}
