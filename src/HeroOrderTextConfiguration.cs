/*
 * Plain row linking an order text to a hero_id.
 */
using System;

[Serializable]
public class HeroOrderTextConfiguration : BaseIdClass
{
	public int hero_id;
	public string text;
}
