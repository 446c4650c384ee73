using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An animal house with its animals, ANIMALS_COUNT of the kind its sub_type keeps. A tap offers the
/// feed while any animal is hungry or the collecting tool while any is full; an item swiped over the
/// house goes to each animal.
/// </summary>
public class AnimalBuilding : Building
{
	public const int ANIMALS_COUNT = 3;
	/// <summary>
	/// Animals keep at least this distance from each other when they pick where to walk.
	/// </summary>
	public const float NEAR_DISTANCE = 0.3f;

	private List<Animal> _animals = new List<Animal>();

	public override string SpeedUpPlacement
	{
		get { return "animalsAcceleration"; }
	}

	private AnimalConfiguration Configuration
	{
		get { return GameConfiguration.GetAnimal(AnimalConfiguration.buildingAnimal[userBuilding.configuration.sub_type]); }
	}

	/// <summary>
	/// A new house gets its animals in the save; then every animal of the save gets its view.
	/// </summary>
	public override void OnCreateBuilding()
	{
		base.OnCreateBuilding();
		List<UserAnimal> userAnimals = GameManager.instance.gameState.getUserAnimals(userBuilding.id);
		if (userAnimals.Count == 0)
		{
			for (int i = 0; i < ANIMALS_COUNT; i++)
			{
				UserAnimal userAnimal = new UserAnimal() { animal_id = Configuration.id, city_building_id = userBuilding.id };
				GameManager.instance.gameState.animalsHolder.add(userAnimal);
				userAnimals.Add(userAnimal);
			}
		}

		foreach (UserAnimal userAnimal in userAnimals)
		{
			AnimalConfiguration animalConfiguration = GameConfiguration.GetAnimal(userAnimal.animal_id);
			GameObject animalObject = Instantiate(GameManager.instance.animals[animalConfiguration.image], transform);
			animalObject.name = animalConfiguration.image + "_" + userAnimal.id;
			Animal animal = animalObject.GetComponent<Animal>();
			animal.building = this;
			animal.userAnimal = userAnimal;
			_animals.Add(animal);
		}
	}

	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		base.OnClick(fromSwype, swypeType, swypeItemId);
		if (fromSwype)
		{
			foreach (Animal animal in _animals.ToArray())
			{
				animal.OnClick(true, swypeType);
			}
			return;
		}

		string toolName;
		if (_animals.Exists(animal => animal.userAnimal.isFat))
		{
			toolName = Configuration.SwypeIconName;
		}
		else if (_animals.Exists(animal => animal.userAnimal.isHungry))
		{
			toolName = Configuration.image;
		}
		else
		{
			return;
		}

		PulseThisBuilding();
		GameManager.instance.GUI.ShowBottomPanelForCropsAndAnimals(this, toolName, () =>
		{
			GameManager.instance.GUI.HideAllPanels();
		});
	}

	public bool HasAnimalNearPosition(Vector2 position)
	{
		return _animals.Exists(animal => Vector2.Distance(animal.transform.localPosition, position) < NEAR_DISTANCE);
	}

	public override void RemoveBuilding()
	{
		foreach (Animal animal in _animals)
		{
			GameManager.instance.gameState.animalsHolder.delete(animal.userAnimal);
		}
		base.RemoveBuilding();
	}
}
