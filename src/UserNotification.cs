using System;

/// <summary>
/// A local notification scheduled for callTime.
/// </summary>
[Serializable]
public class UserNotification: BaseIdClass
{
	public string title;
	public string message;
	public int callTime;
}
