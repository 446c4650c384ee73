using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dungeon scene's map: one view per room of gameState.roomsHolder, named "Room" + id, that
/// shows the room's name, the room's collection items and its prize, and is hidden while the room
/// is empty. Its "Reward" button takes the room's next collection reward while one is due.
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
				AddButtons(view, room.id);
			}
			view.GetComponent<Text>().text = GameConfiguration.GetTranslation(room.Configuration.name);
			view.Find("Reward").gameObject.SetActive(NextReward(room.id) != null);
			view.gameObject.SetActive(!room.IsEmpty);
		}
	}

	/// <summary>
	/// A button per collection item of the room (named after its image) shows the item; "Prize",
	/// where the room's collection gives a building, shows that building.
	/// </summary>
	private static void AddButtons(Transform view, int roomId)
	{
		foreach (ItemConfiguration item in GameConfiguration.GetRoomItems(roomId))
		{
			NewButton(view, item.image).onClick.AddListener(() => GameManager.instance.GUI.ShowCollectionItemWindow(item));
		}
		CollectionRewardConfiguration prize = GameConfiguration.collectionRewardConfiguration.list.FirstOrDefault(reward => reward.room_id == roomId && reward.reward_type == CollectionRewardConfiguration.TYPE_BUILDING);
		if (prize != null)
		{
			NewButton(view, "Prize").onClick.AddListener(() => GameManager.instance.GUI.ShowCollectionPrizeWindow(prize.reward_id));
		}
		NewButton(view, "Reward").onClick.AddListener(() => GameManager.instance.dungeon.TakeReward(view, roomId));
	}

	/// <summary>
	/// The room's collection_rewards row with the lowest reward_number above those taken, once the
	/// player holds that many complete sets of the room's items; null while none is due.
	/// </summary>
	private static CollectionRewardConfiguration NextReward(int roomId)
	{
		GameState gameState = GameManager.instance.gameState;
		return GameConfiguration.collectionRewardConfiguration.list
			.Where(reward => reward.room_id == roomId && reward.reward_number > gameState.MaxCollectionRewardNumber(roomId))
			.OrderBy(reward => reward.reward_number)
			.FirstOrDefault(reward => reward.reward_number <= gameState.GetCollectionCount(roomId));
	}

	/// <summary>
	/// Records the next reward as taken and grants it: an item goes to the warehouse, a building goes
	/// to the farm to be placed.
	/// </summary>
	private void TakeReward(Transform view, int roomId)
	{
		CollectionRewardConfiguration reward = NextReward(roomId);
		GameState gameState = GameManager.instance.gameState;
		gameState.SetRewardTaken(reward.id);
		if (reward.reward_type == CollectionRewardConfiguration.TYPE_BUILDING)
		{
			GameManager.instance.GoToMainScene(gameState.AddBuildingToStorage(reward.reward_id).id);
		}
		else
		{
			var items = new List<UserItem> { new UserItem(reward.reward_id, reward.reward_count) };
			gameState.AddItems(items, "Collection", reward.id);
			FlyingIcon.AnimateIcons(items, view);
		}
		UpdateRooms();
	}

	private static Button NewButton(Transform parent, string name)
	{
		var button = new GameObject(name).AddComponent<Button>();
		button.transform.SetParent(parent, false);
		return button;
	}
}
