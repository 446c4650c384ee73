using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dungeon scene's map: one view per room of gameState.roomsHolder, named "Room" + id, that
/// shows the room's name and is hidden while the room is empty.
/// </summary>
public class Dungeon : MonoBehaviour
{
	public bool IsReady { get; private set; }

	void Awake()
	{
		GameManager.instance.dungeon = this;
	}

	void Start()
	{
		UpdateRooms();
		IsReady = true;
		GameManager.instance.CheckReady();
	}

	/// <summary>
	/// Also called when the language changes, to rewrite the room names.
	/// </summary>
	public void UpdateRooms()
	{
		foreach (UserRoom room in GameManager.instance.gameState.roomsHolder.list)
		{
			Transform view = transform.Find("Room" + room.id);
			if (view == null)
			{
				view = new GameObject("Room" + room.id).transform;
				view.SetParent(transform, false);
				view.gameObject.AddComponent<Text>();
			}
			view.GetComponent<Text>().text = GameConfiguration.GetTranslation(room.Configuration.name);
			view.gameObject.SetActive(!room.IsEmpty);
		}
	}
}
