using System;

/// <summary>
/// Links a recipe to the building group that crafts it.
/// </summary>
[Serializable]
public class RecipeBuildingConfiguration : BaseIdClass
{
	public int recipe_id;
	public int building_group_type;
}
