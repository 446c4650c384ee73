using System;
using System.Collections.Generic;

/// <summary>
/// An animal: what it eats, how long it takes to produce, and its images.
/// </summary>
[Serializable]
public class AnimalConfiguration : BaseIdClass
{
	/// <summary>
	/// Building sub_type of an animal house to the animal living in it.
	/// </summary>
	public static Dictionary<int, int> buildingAnimal = new Dictionary<int, int>
	{
		{ BuildingConfiguration.BUILDING_SUBTYPE_COWSHED, 1 },
		{ BuildingConfiguration.BUILDING_SUBTYPE_COOP, 2 },
		{ BuildingConfiguration.BUILDING_SUBTYPE_FOLD, 3 },
		{ BuildingConfiguration.BUILDING_SUBTYPE_PIGSTY, 4 }
	};

	/// <summary>
	/// Animal id to the achievement type counted when it is collected.
	/// </summary>
	public static Dictionary<int, int> animalAchievement = new Dictionary<int, int>
	{
		{ 1, (int)AchievementConfiguration.Action.CollectMilk },
		{ 2, (int)AchievementConfiguration.Action.CollectEggs },
		{ 3, (int)AchievementConfiguration.Action.CollectWool },
		{ 4, (int)AchievementConfiguration.Action.CollectBacon }
	};

	public string name;
	public string image;
	public int time;
	public int eat_item_id;
	public int eat_item_count;
	public int notification;

	public string IconName
	{
		get
		{
			return image + "_i";
		}
	}

	/// <summary>
	/// The icon swiped over a full animal to collect it.
	/// </summary>
	public string SwypeIconName
	{
		get
		{
			return image + "_c_i";
		}
	}
}
