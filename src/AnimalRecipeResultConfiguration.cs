using System;

/// <summary>
/// One item and amount an animal gives when it is collected.
/// </summary>
[Serializable]
public class AnimalRecipeResultConfiguration : ItemWithCount
{
	public int animal_id;
}
