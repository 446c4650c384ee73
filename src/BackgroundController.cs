using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// The ground the map stands on: it is panned and zoomed to show a place, and in edit mode it holds
/// the building being placed or moved (currentlySelected), which a finger pressed on it drags from
/// cell to cell. A building from the shop or from storage starts on the first free cell; placing it
/// puts it in the save and on the map, back on the cell it had before the drag if another building
/// holds the new one.
/// </summary>
public class BackgroundController : MonoBehaviour
{
	public float minZoomCraft = 2.5f;
	public Girl girl;

	/// <summary>
	/// Set by the location once the buildings stand on the map.
	/// </summary>
	[HideInInspector]
	public bool IsReady;

	[HideInInspector]
	public Building currentlySelected;

	private bool _selectedIsNew;
	private int _selectedFromX;
	private int _selectedFromY;
	private bool _dragging;
	private int _grabX;
	private int _grabY;
	private bool _mapTouched;
	private Vector2 _pressPosition;

	void Awake()
	{
		GameManager.instance.background = this;
	}

	public bool isEditMode
	{
		get { return GameManager.instance.GUI.currentGameMode == MainGUI.MODE_EDIT; }
	}

	/// <summary>
	/// In edit mode one finger pressed on the selected building (on another one, it is selected
	/// first) moves it with the pointer, snapped to the cell under the pointer. Otherwise the map
	/// takes the taps that do not land on the GUI.
	/// </summary>
	void Update()
	{
		if (Input.touchCount != 1) return;
		Touch touch = Input.GetTouch(0);
		if (!isEditMode)
		{
			TakeTap(touch);
			return;
		}
		Vector3 cell = Grid.scrToIso((Vector3)touch.position - GameManager.instance.location.transform.position);
		int x = (int)cell.x, y = (int)cell.y;
		if (touch.phase == TouchPhase.Began)
		{
			Building touched = GameManager.instance.location.GetBuildingOnPosition(x, y, UserBuilding.POSITION_MAP);
			if (currentlySelected == null && touched != null) touched.ProcessTouch();
			if (currentlySelected == null) return;
			UserBuilding selected = currentlySelected.userBuilding;
			_grabX = x - selected.coords_x;
			_grabY = y - selected.coords_y;
			_dragging = _grabX >= 0 && _grabX < selected.configuration.width && _grabY >= 0 && _grabY < selected.configuration.height;
		}
		else if (touch.phase == TouchPhase.Moved && _dragging)
		{
			currentlySelected.userBuilding.coords_x = x - _grabX;
			currentlySelected.userBuilding.coords_y = y - _grabY;
			currentlySelected.updateBuilding(false);
		}
		else
		{
			_dragging = false;
		}
	}

	/// <summary>
	/// A touch pressed on the map (a building, an animal, a land extension or the ground) notes
	/// whether a panel was open; released where it was pressed, it hides the panels when the GUI
	/// says they can go for what was touched, then the touched object answers the tap.
	/// </summary>
	private void TakeTap(Touch touch)
	{
		if (touch.phase != TouchPhase.Began && touch.phase != TouchPhase.Ended) return;
		MainGUI gui = GameManager.instance.GUI;
		GameObject over = ObjectUnder(touch.position);
		if (touch.phase == TouchPhase.Began)
		{
			// The GUI and, while a window is shown, its overlay lie over the map.
			_mapTouched = !gui.backgroundOverlay.activeInHierarchy && (over == null || over.GetComponentInParent<MainGUI>() == null);
			_pressPosition = touch.position;
			if (_mapTouched) gui.AnyPanelIsActiveOnTouchDown = gui.AnyPanelIsVisible();
			return;
		}
		if (!_mapTouched) return;
		_mapTouched = false;
		if (touch.position != _pressPosition) return;

		Animal animal = over != null ? over.GetComponentInParent<Animal>() : null;
		Building building = over != null && animal == null ? over.GetComponentInParent<Building>() : null;
		Extension extension = over != null ? over.GetComponentInParent<Extension>() : null;
		if (gui.CanHidePanels(building, animal)) gui.HideAllPanels();
		if (animal != null) animal.OnClick();
		else if (building != null) building.ProcessTouch();
		else if (extension != null) extension.OnClick();
	}

	private static GameObject ObjectUnder(Vector2 position)
	{
		if (EventSystem.current == null) return null;
		var hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = position }, hits);
		return hits.Count > 0 ? hits[0].gameObject : null;
	}

	public void MoveToPosition(Vector3 worldPosition, float zoom)
	{
		Vector3 center = Camera.main.transform.position;
		transform.position += new Vector3(center.x - worldPosition.x, center.y - worldPosition.y, 0);
		Camera.main.orthographicSize = zoom;
	}

	public void MoveToBackgroundPosition(Vector3 localPosition, float zoom)
	{
		transform.localPosition = localPosition;
		Camera.main.orthographicSize = zoom;
	}

	public void SelectNewBuilding(UserBuilding userBuilding)
	{
		Building building = GameManager.instance.location.PlaceNewBuilding(userBuilding, FindFreeCell(userBuilding.configuration, null));
		SelectedBuilding(building);
	}

	/// <summary>
	/// Selects a building for moving; a view not yet on the map is moved to a free cell if its own
	/// is taken. While one is selected, others are not.
	/// </summary>
	public void SelectedBuilding(Building building)
	{
		if (currentlySelected != null) return;

		UserBuilding userBuilding = building.userBuilding;
		_selectedIsNew = !GameManager.instance.location.PlacedBuildings.ContainsKey(userBuilding);
		if (_selectedIsNew && !IsFree(building, userBuilding.coords_x, userBuilding.coords_y))
		{
			Vector2 cell = FindFreeCell(userBuilding.configuration, building);
			userBuilding.coords_x = (int)cell.x;
			userBuilding.coords_y = (int)cell.y;
			building.updateBuilding(false);
		}
		_selectedFromX = userBuilding.coords_x;
		_selectedFromY = userBuilding.coords_y;
		currentlySelected = building;
		GameManager.instance.GUI.editMode.SetEditButtons();
		building.PulseThisBuilding();
	}

	public void placeCurrentBuilding()
	{
		if (currentlySelected == null) return;
		Building building = currentlySelected;
		currentlySelected = null;
		building.StopPulsingThis();

		UserBuilding userBuilding = building.userBuilding;
		if (!IsFree(building, userBuilding.coords_x, userBuilding.coords_y))
		{
			userBuilding.coords_x = _selectedFromX;
			userBuilding.coords_y = _selectedFromY;
		}
		userBuilding.position = UserBuilding.POSITION_MAP;
		if (!GameManager.instance.gameState.buildingsHolder.list.Contains(userBuilding))
		{
			GameManager.instance.gameState.buildingsHolder.add(userBuilding);
		}
		if (_selectedIsNew)
		{
			GameManager.instance.location.AddPlacedBuilding(building);
		}
		building.updateBuilding(false);
		building.UpdateState();
		SoundPlayer.instance.PlayPutSound();
	}

	/// <summary>
	/// A building not yet on the map goes away; a moved one goes back to its cell.
	/// </summary>
	public void discardCurrentBuilding()
	{
		if (currentlySelected == null) return;
		Building building = currentlySelected;
		currentlySelected = null;
		building.StopPulsingThis();

		if (_selectedIsNew)
		{
			Destroy(building.gameObject);
		}
		else
		{
			building.userBuilding.coords_x = _selectedFromX;
			building.userBuilding.coords_y = _selectedFromY;
			building.updateBuilding(false);
		}
	}

	public void deleteCurrentBuilding()
	{
		if (currentlySelected == null) return;
		Building building = currentlySelected;
		currentlySelected = null;

		if (_selectedIsNew)
		{
			building.StopPulsingThis();
			Destroy(building.gameObject);
		}
		else
		{
			building.RemoveBuilding();
		}
	}

	/// <summary>
	/// Mirrors the view; roads, fences and rock plants keep their orientation.
	/// </summary>
	public void rotateCurrentBuilding()
	{
		if (currentlySelected == null) return;
		if (!BuildingConfiguration.CanRotateBuilding(currentlySelected.userBuilding.configuration.type)) return;
		Vector3 scale = currentlySelected.transform.localScale;
		currentlySelected.transform.localScale = new Vector3(-scale.x, scale.y, scale.z);
	}

	public void MoveBuildingToStorage()
	{
		if (currentlySelected == null) return;
		Building building = currentlySelected;
		currentlySelected = null;
		building.StopPulsingThis();

		building.userBuilding.position = UserBuilding.POSITION_STORAGE;
		GameManager.instance.location.PlacedBuildings.Remove(building.userBuilding);
		Destroy(building.gameObject);
	}

	/// <summary>
	/// The first cell, row by row, where the building's footprint is on the grid, covers no other and
	/// no locked land.
	/// </summary>
	private Vector2 FindFreeCell(BuildingConfiguration configuration, Building building)
	{
		for (int y = 1; y < Grid.LOCATION_Y_SIZE; y++)
		{
			for (int x = 1; x < Grid.LOCATION_X_SIZE; x++)
			{
				if (IsFree(configuration, building, x, y))
				{
					return new Vector2(x, y);
				}
			}
		}
		return Vector2.zero;
	}

	private bool IsFree(Building building, int x, int y)
	{
		return IsFree(building.userBuilding.configuration, building, x, y);
	}

	private bool IsFree(BuildingConfiguration configuration, Building building, int x, int y)
	{
		for (int cellX = x; cellX < x + configuration.width; cellX++)
		{
			for (int cellY = y; cellY < y + configuration.height; cellY++)
			{
				if (!Grid.cellOnGrid(cellX, cellY)) return false;
				if (GameManager.instance.location.IsLocked(cellX, cellY)) return false;
				Building other = GameManager.instance.location.GetBuildingOnPosition(cellX, cellY, UserBuilding.POSITION_MAP);
				if (other != null && other != building) return false;
			}
		}
		return true;
	}
}
