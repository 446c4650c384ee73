/*
 * Daily row with an int name and a min_level to max_level range.
 */
using System;

[Serializable]
public class DailyConfiguration : BaseIdClass
{
	public int name;
	public int min_level;
	public int max_level;
}
