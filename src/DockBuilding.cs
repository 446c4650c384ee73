using UnityEngine;

/// <summary>
/// The dock: a boat view "Boats/Boat" + index per boat of the save, shown while that boat is at the
/// dock and hidden while it is away. A click opens the dock window.
/// </summary>
public class DockBuilding : Building
{
	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		base.OnClick(fromSwype, swypeType, swypeItemId);
		if (fromSwype) return;
		GameManager.instance.GUI.showWindow(MainGUI.WINDOW_DOCK);
	}

	public override void UpdateState()
	{
		base.UpdateState();
		RedrawBoats();
	}

	public void RedrawBoats()
	{
		foreach (UserBoat userBoat in GameManager.instance.gameState.boatsHolder.list)
		{
			ChangeBoatState(userBoat.index);
		}
	}

	public void ChangeBoatState(int index)
	{
		UserBoat userBoat = GameManager.instance.gameState.boatsHolder.list.Find(boat => boat.index == index);
		transform.Find("Boats/Boat" + index).gameObject.SetActive(userBoat != null && !userBoat.IsGoing);
	}
}
