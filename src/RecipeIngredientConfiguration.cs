using System;

/// <summary>
/// One item and amount a recipe uses.
/// </summary>
[Serializable]
public class RecipeIngredientConfiguration : ItemWithCount
{
	public int recipe_id;
}
