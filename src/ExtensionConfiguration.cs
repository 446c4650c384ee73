using System;

/// <summary>
/// A purchasable extension of the play area, unlocked by user level.
/// </summary>
[Serializable]
public class ExtensionConfiguration : BaseIdClass
{
	public const int EXTENSION_SIZE = 7;
	public int name;
	///<summary>level пользователя на котором доступны</summary>
	public int user_level;
	///<summary>Время постройки</summary>
	public int time;
}
