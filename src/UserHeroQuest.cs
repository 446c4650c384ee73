using System;

/// <summary>
/// A hero's visit about a building; is_shown is 1 once its window was shown.
/// </summary>
[Serializable]
public class UserHeroQuest: BaseIdClass
{
	public int hero_id;
	public int building_id;
	public int is_shown;
}
