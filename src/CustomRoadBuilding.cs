/*
 * Road tile that shows exactly one of sixteen child variants, chosen by which of its four diagonal
 * grid neighbours, two cells away, share its configuration sub_type. updateBuilding first
 * refreshes the neighbours found on the last pass. It then recomputes this tile and refreshes the
 * new neighbours, so tiles around both an old and a new position redraw.
 */
using UnityEngine;

public class CustomRoadBuilding : Building {

	public GameObject All;

	public GameObject NotTR;
	public GameObject NotTL;
	public GameObject NotBR;
	public GameObject NotBL;

	public GameObject TLBR;
	public GameObject TRBL;
	public GameObject TRBR;
	public GameObject TLBL;

	public GameObject TRTL;
	public GameObject BRBL;

	public GameObject TL;
	public GameObject TR;
	public GameObject BL;
	public GameObject BR;

	public GameObject None;

	/// <summary>
	/// Neighbours found by the last UpdateBinds; they may be of any building type, and only road
	/// neighbours get refreshed.
	/// </summary>
	private Building topLeft;
	private Building topRight;
	private Building bottomLeft;
	private Building bottomRight;

	public override void updateBuilding(bool onCreate = false) {
		UpdateNeighbours ();
		UpdateBinds (true);
	}

	/// <summary>
	/// Neighbours redraw with updateNeighbours left false, so the refresh stops one step out and
	/// does not chain across the map.
	/// </summary>
	private void UpdateNeighbours() {
		if (topLeft != null && topLeft is CustomRoadBuilding) {
			(topLeft as CustomRoadBuilding).UpdateBinds();
		}
		if (topRight != null && topRight is CustomRoadBuilding) {
			(topRight as CustomRoadBuilding).UpdateBinds();
		}
		if (bottomLeft != null && bottomLeft is CustomRoadBuilding) {
			(bottomLeft as CustomRoadBuilding).UpdateBinds();
		}
		if (bottomRight != null && bottomRight is CustomRoadBuilding) {
			(bottomRight as CustomRoadBuilding).UpdateBinds();
		}
	}

	public void UpdateBinds(bool updateNeighbours  = false){
		// Neighbours sit two map cells away along one axis: x minus 2 is top left, x plus 2 bottom
		// right, y minus 2 bottom left, and y plus 2 top right.
		bottomLeft = GameManager.instance.location.GetBuildingOnPosition (this.userBuilding.coords_x, this.userBuilding.coords_y - 2, UserBuilding.POSITION_MAP);	
		bottomRight = GameManager.instance.location.GetBuildingOnPosition (this.userBuilding.coords_x + 2, this.userBuilding.coords_y, UserBuilding.POSITION_MAP);
		topLeft = GameManager.instance.location.GetBuildingOnPosition (this.userBuilding.coords_x - 2, this.userBuilding.coords_y, UserBuilding.POSITION_MAP);
		topRight = GameManager.instance.location.GetBuildingOnPosition (this.userBuilding.coords_x, this.userBuilding.coords_y + 2, UserBuilding.POSITION_MAP);

		bool hasBL = false;
		bool hasBR = false;
		bool hasTL = false;
		bool hasTR = false;

		if(bottomLeft != null && bottomLeft.userBuilding.configuration.sub_type == this.userBuilding.configuration.sub_type)
			hasBL = true;

		if(bottomRight != null && bottomRight.userBuilding.configuration.sub_type == this.userBuilding.configuration.sub_type)
			hasBR = true;

		if(topLeft != null && topLeft.userBuilding.configuration.sub_type == this.userBuilding.configuration.sub_type)
			hasTL = true;

		if(topRight != null && topRight.userBuilding.configuration.sub_type == this.userBuilding.configuration.sub_type)
			hasTR = true;

		// Every variant is turned off before one is chosen, so only one stays active.
		All.SetActive(false);

		NotTR.SetActive(false);
		NotTL.SetActive(false);
		NotBR.SetActive(false );
		NotBL.SetActive(false);

		TLBR.SetActive(false);
		TRBL.SetActive(false);
		TRBR.SetActive(false);
		TLBL.SetActive(false);

		TRTL.SetActive(false);
		BRBL.SetActive(false);


		TL.SetActive(false);
		TR.SetActive(false);
		BL.SetActive(false);
		BR.SetActive(false);

		None.SetActive(false);

		// The chain goes from four matches to three, two, one and none, and its sixteen branches
		// cover each combination once. Example: matches at top left and bottom right only select
		// TLBR.
		if (hasTL && hasTR && hasBL && hasBR)
			All.SetActive(true);

		else if(hasBL && hasBR && hasTL)
			NotTR.SetActive(true);

		else if(hasBL && hasBR && hasTR)
			NotTL.SetActive(true);

		else if(hasTL && hasTR && hasBL)
			NotBR.SetActive(true);

		else if(hasTL && hasTR && hasBR)
			NotBL.SetActive(true);

		else if(hasTL && hasBR)
			TLBR.SetActive(true);

		else if(hasTR && hasBL)
			TRBL.SetActive(true);

		else if(hasTR && hasBR)
			TRBR.SetActive(true);

		else if(hasTL && hasBL)
			TLBL.SetActive(true);

		else if(hasTR && hasTL)
			TRTL.SetActive(true);

		else if(hasBR && hasBL)
			BRBL.SetActive(true);

		else if(hasTL)
			TL.SetActive(true);

		else if(hasTR)
			TR.SetActive(true);

		else if(hasBL)
			BL.SetActive(true);

		else if(hasBR)
			BR.SetActive(true);

		else
			None.SetActive(true);

		if (updateNeighbours)
			UpdateNeighbours();
	}
}
