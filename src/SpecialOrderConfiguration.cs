using System;

/// <summary>
/// A story order of a hero, offered from start_level and open once the restricting hero has the
/// given reputation level.
/// </summary>
[Serializable]
public class SpecialOrderConfiguration : BaseIdClass
{
	public int hero_id;
	public int start_level;
	public int restriction_hero_id;
	public int restriction_hero_level;
	public string text;
	public string dialog;
}
