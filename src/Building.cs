using System.Collections;
using UnityEngine;

/// <summary>
/// A building on the map: the view of one UserBuilding. A tap or a swipe of an item over it comes
/// in through ProcessTouch, which selects it in edit mode, offers finishing while it is under
/// construction and otherwise hands the touch to OnClick.
/// </summary>
public class Building : MonoBehaviour
{
	public const int WAREHOUSE = BuildingConfiguration.BUILDING_TYPE_WAREHOUSE;
	/// <summary>
	/// The level from which the elevator takes the player down to the dungeon.
	/// </summary>
	public const int DUNGEON_LEVEL = 8;

	public static Building CurrentlyPulsingBuilding;

	public UserBuilding userBuilding;
	public GameObject topCornerPosition;
	public GameObject tutorialArrowPosition;
	public Indicator indicator;
	public int indicatorType = Indicator.READY_INDICATOR;

	public virtual string SpeedUpPlacement
	{
		get { return "buildingAcceleration"; }
	}

	/// <summary>
	/// The height of the footprint in cells; the view is about sizeY * 0.36 high.
	/// </summary>
	public float sizeY
	{
		get { return userBuilding.configuration.height; }
	}

	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		UpdateState();
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Called once the building has its UserBuilding, when the map is built and when it is placed.
	/// </summary>
	public virtual void OnCreateBuilding()
	{
	}

	/// <summary>
	/// Puts the view on the cell its UserBuilding names; cells lower on the screen come nearer.
	/// </summary>
	public virtual void updateBuilding(bool onCreate = false)
	{
		Vector3 position = Grid.isoToScr(new Vector3(userBuilding.coords_x, userBuilding.coords_y, 0));
		transform.localPosition = new Vector3(position.x, position.y, -position.y);
	}

	/// <summary>
	/// Shows the construction site while the building is not finalized.
	/// </summary>
	public virtual void UpdateState()
	{
		Transform construction = transform.Find("Construction");
		if (construction != null)
		{
			construction.gameObject.SetActive(!userBuilding.Finalized);
		}
	}

	public virtual void ProcessTouch(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		if (GameManager.instance.TutorialEngine.EverythingIsBlocked) return;
		if (!GameManager.instance.TutorialEngine.CanClick(gameObject)) return;

		if (GameManager.instance.GUI.currentGameMode != MainGUI.MODE_NORMAL)
		{
			if (!fromSwype)
			{
				GameManager.instance.background.SelectedBuilding(this);
			}
			return;
		}

		// The flying chests are map objects with no building record: a tap opens their window.
		if (userBuilding == null)
		{
			OnClick(fromSwype, swypeType, swypeItemId);
			return;
		}

		// On a friend's farm only the dock answers, for the friend's boat requests.
		if (GameManager.instance.atFriendsFarm && userBuilding.configuration.type != BuildingConfiguration.TYPE_DOCK) return;

		AnalyticsProcessor.TrackBuildingClick(userBuilding.building_id);

		if (!userBuilding.Finalized)
		{
			if (fromSwype) return;
			if (userBuilding.CanFinalize)
			{
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_FINALIZE, userBuilding, () =>
				{
					userBuilding.status = UserBuilding.STATUS_FINALIZED;
					UpdateState();
				});
			}
			else
			{
				PulseThisBuilding();
				GameManager.instance.GUI.ShowSpeedUpPanel(this);
			}
			return;
		}

		OnClick(fromSwype, swypeType, swypeItemId);
	}

	/// <summary>
	/// The buildings without a class of their own open the window of their type.
	/// </summary>
	public virtual void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		if (fromSwype) return;
		SoundPlayer.instance.PlayBuildingSound(userBuilding.configuration);

		if (GetType() != typeof(Building)) return;
		switch (userBuilding.configuration.type)
		{
			case BuildingConfiguration.TYPE_CHIEF_HOUSE:
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_ORDERS);
				break;
			case BuildingConfiguration.TYPE_BANK_BUILDING:
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_BANK);
				break;
			case BuildingConfiguration.BUILDING_TYPE_DESK:
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_ACHIEVEMENTS);
				break;
			case BuildingConfiguration.TYPE_UFO:
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_EVENT);
				break;
			case BuildingConfiguration.BUILDING_TYPE_LOTTERY:
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_LOTTERY);
				break;
			case BuildingConfiguration.BUILDING_TYPE_ROCKPLANT:
				GameManager.instance.GUI.showWindow(MainGUI.WINDOW_ROCKPLANT);
				break;
			case BuildingConfiguration.TYPE_ELEVATOR:
				if (GameManager.instance.gameState.getUserLevel() >= DUNGEON_LEVEL)
				{
					GameManager.instance.GoToDungeon();
				}
				else
				{
					GameManager.instance.GUI.showWindow(MainGUI.WINDOW_TEASER_DUNGEON);
				}
				break;
			case BuildingConfiguration.BUILDING_TYPE_TRASH:
				PulseThisBuilding();
				OfferClearing("Trash");
				break;
		}
	}

	/// <summary>
	/// Trash and dead trees are cleared with the tool of their finalize cost, which pays the
	/// finalize reward.
	/// </summary>
	protected void OfferClearing(string source)
	{
		var cutCost = GameConfiguration.GetBuildingFinalizeCost(userBuilding.building_id);
		// Only the first cost entry's item is shown as the cutting tool; the whole cost list
		// is still charged.
		var finalizeToolId = cutCost[0].item_id;
		GameManager.instance.GUI.ShowBottomPanelForCropsAndAnimals(this, finalizeToolId.ToString(), () =>
		{
			GameManager.instance.gameState.TryToBuy(cutCost, source, userBuilding.building_id.ToString(), () =>
			{
				SoundPlayer.instance.PlayTrashSound(finalizeToolId);

				var reward = GameConfiguration.GetBuildingFinalizeReward(userBuilding.building_id);

				GameManager.instance.gameState.AddItems(reward, source, userBuilding.building_id);
				FlyingIcon.AnimateIcons(reward, transform);

				// A tree's record is deleted from treesHolder before the building goes, so no
				// orphan UserTree stays behind.
				RemoveBuilding();
				GameManager.instance.GUI.HideAllPanels();
			}, true, false, false, "rewardedVideo");
		});
	}

	/// <summary>
	/// Takes the building off the map and out of the save.
	/// </summary>
	public virtual void RemoveBuilding()
	{
		StopPulsingThis();
		GameManager.instance.location.PlacedBuildings.Remove(userBuilding);
		GameManager.instance.gameState.buildingsHolder.delete(userBuilding);
		Destroy(gameObject);
	}

	public void SetBuildingIndicator(bool isShown)
	{
		indicator.type = indicatorType;
		indicator.gameObject.SetActive(isShown);
	}

	/// <summary>
	/// Only one building pulses at a time; the one pulsing before stops.
	/// </summary>
	public void PulseThisBuilding()
	{
		if (CurrentlyPulsingBuilding != null && CurrentlyPulsingBuilding != this)
		{
			CurrentlyPulsingBuilding.PulseWithBlack(false);
		}
		CurrentlyPulsingBuilding = this;
		PulseWithBlack(true);
	}

	public void StopPulsingThis()
	{
		if (CurrentlyPulsingBuilding == this)
		{
			CurrentlyPulsingBuilding = null;
		}
		PulseWithBlack(false);
	}

	/// <summary>
	/// The black pulse is art alone; nothing here shows it.
	/// </summary>
	public void PulseWithBlack(bool isPulsing)
	{
	}

	/// <summary>
	/// A short squeeze of the view.
	/// </summary>
	public void ClickAnimation()
	{
		StartCoroutine(Squeeze());
	}

	private IEnumerator Squeeze()
	{
		Vector3 scale = transform.localScale;
		transform.localScale = new Vector3(scale.x * 1.1f, scale.y * 0.9f, scale.z);
		yield return new WaitForSeconds(0.1f);
		transform.localScale = scale;
	}
}
