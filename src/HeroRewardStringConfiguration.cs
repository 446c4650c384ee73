/*
 * Plain row holding a reward text for a hero_id at a given hero_level.
 */
using System;

[Serializable]
public class HeroRewardStringConfiguration : BaseIdClass
{
	public string text;
	public int hero_id;
	public int hero_level;
}
