using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The map of the farm: at start it puts a view of every building of gameState.buildingsHolder that
/// is not in storage on its cell, made from the prefab GameManager.buildings holds under the
/// configuration's PrefabName. A view is named PrefabName + "_" + the user building's id. Each
/// extension that is not ready lies on its land as "extension_" + its name.
/// </summary>
public class LocationController : MonoBehaviour
{
	public Dictionary<UserBuilding, Building> PlacedBuildings = new Dictionary<UserBuilding, Building>();
	public List<Extension> Extensions = new List<Extension>();

	void Awake()
	{
		GameManager.instance.location = this;
	}

	void Start()
	{
		foreach (UserBuilding userBuilding in GameManager.instance.gameState.buildingsHolder.list.ToList())
		{
			if (userBuilding.InStorage) continue;
			Building building = CreateBuilding(userBuilding);
			AddPlacedBuilding(building);
			building.updateBuilding(true);
		}

		foreach (ExtensionConfiguration configuration in GameConfiguration.extensionConfiguration.list)
		{
			UserExtension userExtension = GameManager.instance.gameState.GetUserExtension(configuration.name);
			if (userExtension == null || !userExtension.isReady)
			{
				Extensions.Add(CreateExtension(configuration, userExtension));
			}
		}

		GameManager.instance.background.IsReady = true;
		GameManager.instance.CheckReady();
	}

	/// <summary>
	/// Makes a view of the building on the given cell; it is not on the map until it is placed.
	/// </summary>
	public Building PlaceNewBuilding(UserBuilding userBuilding, Vector2 cell)
	{
		userBuilding.coords_x = (int)cell.x;
		userBuilding.coords_y = (int)cell.y;
		Building building = CreateBuilding(userBuilding);
		building.updateBuilding(true);
		return building;
	}

	/// <summary>
	/// Puts a view whose building is in the save on the map.
	/// </summary>
	public void AddPlacedBuilding(Building building)
	{
		building.name = building.userBuilding.configuration.PrefabName + "_" + building.userBuilding.id;
		PlacedBuildings.Add(building.userBuilding, building);
		building.OnCreateBuilding();
	}

	private Building CreateBuilding(UserBuilding userBuilding)
	{
		string prefabName = userBuilding.configuration.PrefabName;
		GameObject buildingObject = Instantiate(GameManager.instance.buildings[prefabName], transform);
		buildingObject.name = prefabName + "_" + userBuilding.id;
		Building building = buildingObject.GetComponent<Building>();
		building.userBuilding = userBuilding;
		building.SetBuildingIndicator(false);
		return building;
	}

	private Extension CreateExtension(ExtensionConfiguration configuration, UserExtension userExtension)
	{
		Extension extension = new GameObject("extension_" + configuration.name).AddComponent<Extension>();
		extension.transform.SetParent(transform, false);
		extension.configuration = configuration;
		extension.userExtension = userExtension;
		Vector3 position = Grid.isoToScr(new Vector3(extension.coordsX, extension.coordsY, 0));
		extension.transform.localPosition = new Vector3(position.x, position.y, -position.y);
		return extension;
	}

	/// <summary>
	/// The land of an extension that is not ready holds no building.
	/// </summary>
	public bool IsLocked(int x, int y)
	{
		return Extensions.Exists(extension => extension.Covers(x, y));
	}

	public Building GetBuildingByType(int type)
	{
		return PlacedBuildings.Values.FirstOrDefault(building => building.userBuilding.configuration.type == type);
	}

	/// <summary>
	/// The building whose footprint covers the cell, among those with the given position (0 on the map).
	/// </summary>
	public Building GetBuildingOnPosition(int x, int y, int position)
	{
		return PlacedBuildings.Values.FirstOrDefault(building =>
		{
			UserBuilding userBuilding = building.userBuilding;
			BuildingConfiguration configuration = userBuilding.configuration;
			return userBuilding.position == position
				&& x >= userBuilding.coords_x && x < userBuilding.coords_x + configuration.width
				&& y >= userBuilding.coords_y && y < userBuilding.coords_y + configuration.height;
		});
	}

	public Building GetBuildingWithUserBuilding(UserBuilding userBuilding)
	{
		Building building;
		PlacedBuildings.TryGetValue(userBuilding, out building);
		return building;
	}

	/// <summary>
	/// The GUI indicators that float over buildings are hidden while the map is edited.
	/// </summary>
	public void SetMapForEditMode(bool isNormalMode)
	{
		GameManager.instance.GUI.timerIndicators.SetActive(isNormalMode);
	}
}
