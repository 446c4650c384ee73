using System;

/// <summary>
/// The progress of one achievement type; its id is the type.
/// </summary>
[Serializable]
public class AchievementCount: BaseIdClass
{
	public int achievementType;
	public int count;
}
