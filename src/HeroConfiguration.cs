/*
 * Hero configuration row with hero id constants, plus two functions that map a hero id to its
 * reputation item id and back.
 */
using System;

[Serializable]
public class HeroConfiguration : BaseIdClass
{
	public const int HERO_STEEL = 1;
	public const int HERO_TYPHOON = 2;
	public const int HERO_SCRIPT = 3;
	public const int HERO_WINDBREAK = 4;
	public const int HERO_WILDIVY = 5;
	public const int HERO_SENSEI = 6;
	public const int HERO_HOROLOGIST = 7;
	public const int HERO_QUARTZ = 8;
    public const int HERO_STORM = 9;
	
	public string name;
	public string image;
	public int user_level;
	public int item_id;
	public string greeting_title;
	public string greeting_text;
	public string greeting_social;
	public string hint;

	/// <summary>
	/// Hero ids start at 1 and reputation items at ITEM_MIN_HERO_ID (10), so hero 1 maps to item 10
	/// and hero 9 to item 18. HeroReputationToHeroId reverses this.
	/// </summary>
	public static int HeroIdToHeroReputation(int heroId)
	{
		return  heroId - 1 + ItemConfiguration.ITEM_MIN_HERO_ID;
	}
	
	public static int HeroReputationToHeroId(int itemId)
	{
		return itemId - ItemConfiguration.ITEM_MIN_HERO_ID + 1;
	}
}
