/*
 * Plain row with text, a required user_level, exp_percent and crystal_count.
 */
using System;

[Serializable]
public class FriendsOrderConfiguration : BaseIdClass
{
	public string text;
	public int user_level;
	public int exp_percent;
	public int crystal_count;
}
