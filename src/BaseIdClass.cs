using System;

/// <summary>
/// Base of every configuration row and saved record: the id it is stored and looked up by.
/// </summary>
[Serializable]
public class BaseIdClass
{
	public int id;
}
