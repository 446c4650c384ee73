using System;

/// <summary>
/// One item and amount a recipe makes.
/// </summary>
[Serializable]
public class RecipeResultConfiguration : ItemWithCount
{
	public int recipe_id;
}
