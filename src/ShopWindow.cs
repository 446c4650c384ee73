/*
 * Builds the building shop: five tabs each list one card per building subtype, drawn from the game
 * configuration and the player's state, and clicking a buyable card pays for it or takes it from
 * storage, then hands the building to the editor. Init picks the tab (an int payload, otherwise
 * the last tab used) and redraws the cards and money counters; SwitchTab restyles the tabs,
 * redraws and restores that tab's saved scroll offset. Cards whose building group is still in the
 * game state's unwatched set get a new label and are tracked; once one has scrolled fully into
 * view, its group is removed from that set and the tab badges are recounted. Tab numbers 1 to 5
 * index the tab and scroll lists at number minus one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SmartLocalization;

public class ShopWindow : Window
{

	/// <summary>
	/// Tab numbers start at 1; each is used minus one as an index into tabs and
	/// rememberedScrollPositions, and GetBuildingsSubTypeList maps each to the building types it
	/// shows.
	/// </summary>
	public const int TabIndexYard = 1;
	public const int TabIndexFactories = 2;
	public const int TabIndexTrees = 3;
	public const int TabIndexSpecial = 4;
	public const int TabIndexDecorations = 5;

	/// <summary>
	/// Read from the first and second tab buttons in Awake, so the prefab's starting tab art
	/// decides which sprite means selected.
	/// </summary>
	private Sprite selectedTabSprite;
	private Sprite deselectedTabSprite;

	private GameObject coinsCounter;
	private GameObject crystalsCounter;

	private GameObject scrollView;
	private GameObject itemsContainer;
	private GameObject itemsContainerScrollBar;

	/// <summary>
	/// Card templates; Awake replaces these with hidden children of the content panel, and
	/// RedrawBuildings clones them.
	/// </summary>
	[SerializeField]
	private ShopCard shopCardNormal;
	[SerializeField]
	private ShopCard shopCardNoMoney;
	[SerializeField]
	private ShopCardRestricted shopCardRestricted;
	[SerializeField]
	private ShopCardLocked shopCardLocked;

	/// <summary>
	/// Building types that GetBuildingsSubTypeList matches for the yard, special and decorations
	/// tabs; the factories and trees tabs match a single type constant instead.
	/// </summary>
	private List<int> yardTypes = new List<int>{1,5};
	private List<int> specialTypes = new List<int>{18,23,24};
	private List<int> decorTypes = new List<int>{13,14,15,12};
	/// <summary>
	/// Building types whose cards show the info panel with a translated description.
	/// </summary>
	private List<int> buildingsWithInfo = new List<int>{3,5,18,23,24};

	private List<Button> tabs = new List<Button>();
	/// <summary>
	/// Stays -1 until the first Init sets it to the yard tab.
	/// </summary>
	private int currentlySelectedTab = -1;

	/// <summary>
	/// One horizontal normalized scroll offset per tab, saved when leaving a tab or closing and
	/// reapplied when returning.
	/// </summary>
	private List<float> rememberedScrollPositions = new List<float>();
	/// <summary>
	/// Parallel lists holding the object and group type of each new-labelled card not yet seen in
	/// full; both are rebuilt on every redraw.
	/// </summary>
	private List<GameObject> newItemsToCheck = new List<GameObject>();
	private List<int> newItemsGroupTypes = new List<int>();

	void Awake()
	{
		coinsCounter = transform.Find("MoneyCounters/CoinsCounter/Text").gameObject;
		crystalsCounter = transform.Find("MoneyCounters/CrystalsCounter/Text").gameObject;

		scrollView = transform.Find("ScrollView").gameObject;
		itemsContainer = transform.Find("ScrollView/Viewport/Content").gameObject;
		itemsContainerScrollBar = transform.Find("ScrollView/ScrollbarHorizontal").gameObject;
		// Horizontal scrolling stays off until WindowOpened and is turned off again in
		// closeWindow.
		scrollView.GetComponent<ScrollRect>().horizontal = false;
		scrollView.GetComponent<ScrollRect>().inertia = false;

		shopCardNormal = transform.Find("ScrollView/Viewport/Content/ItemPanelNormal").GetComponent<ShopCard>();
		shopCardNormal.gameObject.SetActive(false);
		shopCardNoMoney = transform.Find("ScrollView/Viewport/Content/ItemPanelNormalNoMoney").GetComponent<ShopCard>();
		shopCardNoMoney.gameObject.SetActive(false);
		shopCardRestricted = transform.Find("ScrollView/Viewport/Content/ItemPanelRestricted").GetComponent<ShopCardRestricted>();
		shopCardRestricted.gameObject.SetActive(false);
		shopCardLocked = transform.Find("ScrollView/Viewport/Content/ItemPanelLocked").GetComponent<ShopCardLocked>();
		shopCardLocked.gameObject.SetActive(false);

		// Every scroll movement rechecks which new cards are fully visible.
		scrollView.GetComponent<ScrollRect>().onValueChanged.AddListener(CheckItemsPositions);

		for(int i = 1; i < 6; ++i)
		{
			Button tab = transform.Find("ShopTab" + i).GetComponent<Button> ();
			tabs.Add (tab);
			if (i == 1) {
				selectedTabSprite     = tab.image.sprite;
			} else if (i == 2) {
				deselectedTabSprite   = tab.image.sprite;
			}
			// Copies the loop variable so each listener switches to its own tab rather than
			// sharing the final value of i.
			int _i = i;
			tab.onClick.AddListener (() =>
			{ 
				SwitchTab(_i);
				GameManager.instance.TutorialEngine.Process();
				});
			// One saved scroll slot per tab, starting at the left edge.
			rememberedScrollPositions.Add (0f);
		}
	}

	void Update() {
		// While the opening transition runs, pins the scroll view to the current tab's saved
		// offset every frame.
		if (IsOpening) {
			scrollView.GetComponent<ScrollRect> ().horizontalNormalizedPosition = rememberedScrollPositions [currentlySelectedTab - 1];
		}
	}

	public override void Init(object payload, System.Action callback)
	{
		base.Init(payload, callback);
		GameManager.instance.AdviceManager.TakeAdvice (Adviser.AdviceType.BuildBed);
		if (this.currentlySelectedTab == -1) this.currentlySelectedTab = ShopWindow.TabIndexYard;
		// A non-int payload, or the tab already shown, only redraws; a different int tab goes
		// through SwitchTab, which also redraws.
		if (payload is int && (int)payload != this.currentlySelectedTab)
		{
			this.SwitchTab((int)payload);
		}
		else
		{
			RedrawBuildings();
		}
		this.RedrawTabIndicators();
		// Coins show the FISH item count and crystals the STAR count; the rebuilds then run from
		// the texts up to their shared parent so the counter frames fit the new text widths.
		this.coinsCounter.GetComponent<Text>().text = GameManager.instance.gameState.getItemCount((int) Item.Type.FISH).ToString();
		this.crystalsCounter.GetComponent<Text>().text = GameManager.instance.gameState.getItemCount((int) Item.Type.STAR).ToString();
		LayoutRebuilder.ForceRebuildLayoutImmediate(coinsCounter.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(crystalsCounter.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(coinsCounter.transform.parent as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(crystalsCounter.transform.parent as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(crystalsCounter.transform.parent.parent as RectTransform);
	}

	private void CheckItemsPositions(Vector2 newPosition) {
		var screenSpaceCorners = new Vector3[4];
		scrollView.GetComponent<RectTransform> ().GetWorldCorners (screenSpaceCorners);
		// Unity returns world corners as bottom-left, top-left, top-right, bottom-right, so the
		// screen rectangle takes x and y from the bottom-left, width from top-left to top-right
		// and height from bottom-left to top-left.
		var screenBounds = new Rect (Camera.main.WorldToScreenPoint (screenSpaceCorners [0]).x, Camera.main.WorldToScreenPoint (screenSpaceCorners [0]).y, Vector2.Distance(Camera.main.WorldToScreenPoint (screenSpaceCorners [1]), Camera.main.WorldToScreenPoint (screenSpaceCorners [2])), Vector2.Distance(Camera.main.WorldToScreenPoint (screenSpaceCorners [0]), Camera.main.WorldToScreenPoint (screenSpaceCorners [1])));
		var mustRedraw = false;

		for (int i = 0; i < newItemsToCheck.Count; i++) {
			var item = newItemsToCheck [i];
			var corners = new Vector3[4];
			item.GetComponent<RectTransform> ().GetWorldCorners (corners);
			// Counts how many of the card's four corners fall inside that rectangle; a partly
			// clipped card scores below 4 and stays tracked.
			var visibleCorners = corners.Select(t => 
				{
					return Camera.main.WorldToScreenPoint(t);
				}
			).Count(
				tempScreenSpaceCorner => 
				{
					return screenBounds.Contains(tempScreenSpaceCorner);
				}
			); 
			// Group type 1 is never cleared here. Removing at i and stepping i back keeps the next
			// card from being skipped: removing index 2 moves index 3 to 2, which the next pass
			// then reads.
			if (visibleCorners == 4 && newItemsGroupTypes [i] != 1) {
				GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Remove (newItemsGroupTypes [i]);
				newItemsToCheck.RemoveAt (i);
				newItemsGroupTypes.RemoveAt(i);
				i--;
				mustRedraw = true;
			}
		}
		if (mustRedraw) {
			this.RedrawTabIndicators ();
		}
	}

	/// <summary>
	/// For each tab, counts the unwatched group types that at least one configured building in that
	/// tab's subtypes has, and shows the count on the tab's Indicator, hiding it at zero; unwatched
	/// groups A and B where only A belongs to a tab-3 subtype give tab 3 a badge of 1.
	/// </summary>
	private void RedrawTabIndicators() {
		for (int i = 1; i < 6; i++) {
			var selectedSubTypes = GetBuildingsSubTypeList (i);
			var newItemsCount = GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Count (
				groupType => 
				{
					return GameConfiguration.buildings.list.Any(building => building.group_type == groupType && selectedSubTypes.Contains(building.sub_type));
				}
			);
			if (newItemsCount > 0) {
				tabs [i - 1].transform.Find ("Indicator").GetComponent<ButtonIndicator> ().setState (0, 2, newItemsCount);
				tabs [i - 1].transform.Find ("Indicator").gameObject.SetActive (true);
			} else {
				tabs [i - 1].transform.Find ("Indicator").gameObject.SetActive (false);
			}
		}
	}

	private void RedrawBuildings() {
		// Fresh tracking lists, since the cards they pointed at are replaced by this redraw.
		newItemsToCheck = new List<GameObject> ();
		newItemsGroupTypes = new List<int>();
		Helpers.RemoveAllInactiveChildren(this.itemsContainer);

		// Cards appear in the order GetBuildingsSubTypeList returns subtypes, one card per
		// subtype.
		List<int> subTypeListToUse = GetBuildingsSubTypeList ();
		foreach (int buildingsSubType in subTypeListToUse) {
			List<UserBuilding> buildingsOfCurrentSubtype = GameManager.instance.gameState.GetBuildingsBySubType (buildingsSubType);
			List<int> builtGroupTypes = new List<int> ();
			buildingsOfCurrentSubtype.ForEach (userBuilding => 
				{
					builtGroupTypes.Add(GameConfiguration.GetBuilding(userBuilding.building_id).group_type);
				}
			);
			// Prefers a building of this subtype whose group type the player has not built; if
			// that lookup gives null, it repeats with no exclusion. With groups A and B and A
			// built, the card shows B.
			var building = BuildingConfiguration.GetFirstAvailableBuildingBySubTypeExcludingList (buildingsSubType, builtGroupTypes) 
				?? BuildingConfiguration.GetFirstAvailableBuildingBySubTypeExcludingList (buildingsSubType, new List<int> ());
			int builtCount = buildingsOfCurrentSubtype.Count;
			int maxBuildingCount = building.MaxBuildingCountByLevel;
			int maxBuildingCountTotal = building.MaxBuildingCountTotal;
			bool isAvailable = building.IsAvailable;
			bool isDecoration = BuildingConfiguration.IsDecoration(building.type);

			// Tutorial mode shows buyable cards even for unavailable buildings.
			if (isAvailable || GameManager.instance.GUI.currentGameMode == GUIManager.MODE_TUTORIAL) {
				List<BuildingCostConfiguration> buildingCost = GameConfiguration.GetBuildingCost(building.id);
				int inStorageCount = GameManager.instance.gameState.GetBuildingStorageCount(building.group_type);

				bool enough = GameManager.instance.gameState.HasItems<BuildingCostConfiguration>(buildingCost, false);
				ShopCard newShopCard;
				// Stored copies count as affordable, since placing them goes through no purchase.
				if (enough || inStorageCount > 0) {
					newShopCard = Instantiate (this.shopCardNormal, this.itemsContainer.transform);
				} else {
					newShopCard = Instantiate (this.shopCardNoMoney, this.itemsContainer.transform);
				}
				if (this.buildingsWithInfo.Contains (building.type)) {
					newShopCard.infoContainer.SetActive (true);
					newShopCard.infoCard.SetDescription (GameConfiguration.GetTranslation (building.description));
				} else {
					newShopCard.infoContainer.SetActive (false);
				}
				newShopCard.name = building.IconName;
				newShopCard.gameObject.SetActive (true);
				newShopCard.buildingName.text = GameConfiguration.GetTranslation(building.name);
				newShopCard.image.sprite = GameManager.instance.GetImage(building.IconName);
				// New-labelled cards are tracked so CheckItemsPositions can clear their group once
				// seen.
				if (GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Contains (building.group_type)) {
					newShopCard.labelNew.SetActive (true);
					newItemsToCheck.Add (newShopCard.gameObject);
					newItemsGroupTypes.Add (building.group_type);
				}
				// Price area: a stored count wins, then the first cost entry when its count is
				// nonzero, otherwise the free label; only buildingCost[0] is shown even if more
				// entries exist.
				if (inStorageCount > 0) {
					newShopCard.price.gameObject.SetActive(false);
					newShopCard.priceIcon.gameObject.SetActive(false);
					newShopCard.stored.gameObject.SetActive(true);
					newShopCard.stored.text = LanguageManager.Instance.GetTextValue("stored_colon") + inStorageCount;
				} else if (buildingCost.Count > 0 && buildingCost[0].item_count != 0) {
					newShopCard.price.gameObject.SetActive(true);
					newShopCard.priceIcon.gameObject.SetActive(true);
					newShopCard.price.text = buildingCost[0].item_count.ToString();
					newShopCard.priceIcon.sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(buildingCost[0].item_id).IconName);
				} else {
					newShopCard.price.gameObject.SetActive(false);
					newShopCard.priceIcon.gameObject.SetActive(false);
					newShopCard.forFree.gameObject.SetActive (true);
				}

				// Two built of a per-level maximum of 3 shows 2/3; decorations and buildings with
				// a maximum of 1 hide the count.
				if (!isDecoration && maxBuildingCount > 1) {
					newShopCard.buildignCount.gameObject.SetActive (true);
					newShopCard.buildignCount.text = builtCount + "/" + maxBuildingCount;
				} else {
					newShopCard.buildignCount.gameObject.SetActive (false);
				}
				// The listener captures building, buildingCost and inStorageCount as they were at
				// this redraw.
				newShopCard.GetComponent<Button>().onClick.AddListener(() =>
					{
						GameManager.instance.GUI.HideTutorialPopup();
						if (this.IsClosing) return;
						// Closes immediately, hides panels and enters editor mode before handing
						// the building over, then lets the tutorial advance.
						System.Action placeBuilding = () => 
						{
							this.closeWindow(true);
							GameManager.instance.GUI.HideAllPanels(false,false);
							GameManager.instance.GUI.setMode(GUIManager.MODE_EDITOR, true);
							if (inStorageCount > 0) {
								GameManager.instance.PlaceFromStorage(building);
							} else {
								GameManager.instance.CreateNewBuilding(building);
							}
							GameManager.instance.TutorialEngine.Process();
						};

						// Stored copies skip payment; otherwise placeBuilding runs only as
						// TryToBuy's callback.
						if (inStorageCount > 0) {
							placeBuilding();
						} else {
							GameManager.instance.gameState.TryToBuy<BuildingCostConfiguration>(buildingCost, Analytic.BUILDING, building.id.ToString(), placeBuilding, false, false, false, AdManager.CONSUME_ADS_BONUS_TYPE);
						}
					}
				);
			}
			else
			{
				var newShopCard = Instantiate (this.shopCardRestricted, this.itemsContainer.transform);
				newShopCard.name = building.IconName;
				newShopCard.gameObject.SetActive (true);
				newShopCard.buildingName.text = GameConfiguration.GetTranslation (building.name);
				newShopCard.image.sprite = GameManager.instance.GetImage(building.IconName);
				if (this.buildingsWithInfo.Contains (building.type)) {
					newShopCard.infoContainer.SetActive (true);
					newShopCard.infoCard.SetDescription (GameConfiguration.GetTranslation (building.description));
				} else {
					newShopCard.infoContainer.SetActive (false);
				}
				if (GameManager.instance.gameState.UnwatchedBuildingGroupTypes.Contains (building.group_type)) {
					newShopCard.labelNew.SetActive (true);
					newItemsToCheck.Add (newShopCard.gameObject);
					newItemsGroupTypes.Add (building.group_type);
				}
				// Shows a requirement while nothing is built, or while fewer than the total
				// maximum exist and that total differs from the per-level maximum; otherwise the
				// card says the building is already built.
				if (builtCount == 0 || ((builtCount < maxBuildingCountTotal) && (maxBuildingCountTotal != maxBuildingCount))) {
					if (building.type == BuildingConfiguration.TYPE_HOME_FIVE_CAT_PLACE) {
						newShopCard.restriction.text = LanguageManager.Instance.GetTextValue("mine_combine_shop_restriction");
					} else if (building.type != BuildingConfiguration.RARE_CAT_HOUSE){
						newShopCard.restriction.text = string.Format(LanguageManager.Instance.GetTextValue("shop_available_at"), building.user_level); 
					} else {
						// For this type the level shown is the first one, by id, above the current
						// level whose max_beds exceeds the current max_beds: current level 4 with
						// 3 beds, level 5 with 3 and level 6 with 4 gives 6. If none qualifies,
						// the text is left as it was.
						var levelsConfigList = GameConfiguration.levels.list.OrderBy(level => {return level.id;}).ToList();
						LevelConfiguration currentLevel = LevelConfiguration.getCurrentLevelConfiguration();
						foreach (LevelConfiguration doingLevel in levelsConfigList) {
							if (doingLevel.id > currentLevel.id && doingLevel.max_beds > currentLevel.max_beds) {
								newShopCard.restriction.text = string.Format(LanguageManager.Instance.GetTextValue("shop_available_at"), doingLevel.id); 
								break;
							}
						}
					}

					if (builtCount > 0) {
						newShopCard.buildignCount.gameObject.SetActive (true);
						newShopCard.buildignCount.text = builtCount + "/" + maxBuildingCount;
					}
				} else {
					newShopCard.restriction.text = building.type == BuildingConfiguration.TREE_HOME ? 
						LanguageManager.Instance.GetTextValue("shop_already_built_tree") :
							LanguageManager.Instance.GetTextValue("shop_already_built");
				}
			}
		}
		// Clears any new cards already fully visible without waiting for a scroll.
		this.CheckItemsPositions (Vector2.zero);
	}

	public override void WindowOpened() {
		base.WindowOpened();
		// Reattaches the scroll bar and turns on scrolling and inertia, which closeWindow turns
		// off, then jumps to this tab's saved offset.
		this.scrollView.GetComponent<ScrollRect> ().horizontalScrollbar = this.itemsContainerScrollBar.GetComponent<Scrollbar>();
		this.scrollView.GetComponent<ScrollRect> ().horizontal = true;
		this.scrollView.GetComponent<ScrollRect> ().inertia = true;
		this.scrollView.GetComponent<ScrollRect> ().horizontalNormalizedPosition = this.rememberedScrollPositions [this.currentlySelectedTab - 1];
	}

	public override void closeWindow(bool immediately = false)
    {
	    // A non-immediate close is dropped while CanBeClosed is false; otherwise the tab's offset
	    // is saved and the bar, scrolling and any momentum are stopped before the base close.
	    if (!immediately && !CanBeClosed) return;
		this.rememberedScrollPositions [this.currentlySelectedTab - 1] = this.scrollView.GetComponent<ScrollRect> ().horizontalNormalizedPosition;
		this.scrollView.GetComponent<ScrollRect> ().horizontalScrollbar = null;
		this.scrollView.GetComponent<ScrollRect> ().horizontal = false;
		this.scrollView.GetComponent<ScrollRect> ().inertia = false;
		this.scrollView.GetComponent<ScrollRect> ().StopMovement ();
		GameManager.instance.GUI.HideTutorialPopup();
		base.closeWindow(immediately);
    }

	private void SwitchTab(int tabIndex) {
		// Saves the outgoing tab's offset first; only the new and the old tab are restyled, the
		// others keep their look.
		if (this.currentlySelectedTab == tabIndex) return;
		this.rememberedScrollPositions [this.currentlySelectedTab - 1] = this.scrollView.GetComponent<ScrollRect> ().horizontalNormalizedPosition;
		int i = 1;
		foreach (Button tab in tabs) {
			if (i == tabIndex) {
				SpriteState spriteState = tab.spriteState;
				tab.image.sprite = this.selectedTabSprite;
				spriteState.pressedSprite = this.deselectedTabSprite;
				tab.spriteState = spriteState;
				tab.transform.Find ("Image").GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f);
				tab.transform.Find ("Text").gameObject.SetActive (true);
			} else if (this.currentlySelectedTab == i) {
				SpriteState spriteState = tab.spriteState;
				tab.image.sprite = this.deselectedTabSprite;
				spriteState.pressedSprite = this.selectedTabSprite;
				tab.spriteState = spriteState;
				tab.transform.Find ("Image").GetComponent<Image> ().color = new Color (1f, 1f, 1f, 0.68f);
				tab.transform.Find ("Text").gameObject.SetActive (false);
			}
			i++;
		}
		// The tab must be set before RedrawBuildings, which reads it to choose subtypes; the
		// content is then rebuilt inside out so the scroll view has its new size before the offset
		// is restored.
		this.currentlySelectedTab = tabIndex;
		this.RedrawBuildings();
		LayoutRebuilder.ForceRebuildLayoutImmediate (this.scrollView.transform.Find ("Viewport/Content") as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate (this.scrollView.transform.Find ("Viewport") as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate (this.scrollView.transform as RectTransform);
		StartCoroutine (this.RestoreScrollPosition ());
		GameManager.instance.GUI.HideTutorialPopup();
	}

	/// <summary>
	/// Applies the saved offset now and again at the end of the frame, so it holds after the new
	/// cards' layout settles.
	/// </summary>
	private System.Collections.IEnumerator RestoreScrollPosition() {
		this.scrollView.GetComponent<ScrollRect> ().horizontalNormalizedPosition = this.rememberedScrollPositions [this.currentlySelectedTab - 1];
		yield return new WaitForEndOfFrame ();
		this.scrollView.GetComponent<ScrollRect> ().horizontalNormalizedPosition = this.rememberedScrollPositions [this.currentlySelectedTab - 1];
	}

	public int GetActiveTabNumber() {
		return this.currentlySelectedTab;
	}

	/// <summary>
	/// Only changes the field, with no restyle or redraw; a later Init with the same int payload
	/// then takes the redraw path rather than SwitchTab.
	/// </summary>
	public void SetActiveTabNumber(int tabNumber) {
		this.currentlySelectedTab = tabNumber;
	}

    public void OpenMoneyBank()
    {
        // Opens the Bank window with payload 0 here and 1 for crystals.
        GameManager.instance.GUI.showWindow("Bank", 0, () => { });
    }

    public void OpenCrystalsBank()
    {
        GameManager.instance.GUI.showWindow("Bank", 1, () => { });
    }
		
	/// <summary>
	/// With no argument, uses the current tab. Skips buildings above level 1, subtypes already
	/// listed and those with in_shop 0, so each subtype appears once, in configuration order,
	/// matched by its first such building's type.
	/// </summary>
	private List<int> GetBuildingsSubTypeList(int selectedTab = -1) {
		var actualtab = selectedTab != -1 ? selectedTab : currentlySelectedTab;
		List<int> result = new List<int> ();
		foreach (BuildingConfiguration building in GameConfiguration.buildings.list) {
			if (building.level > 1) continue;
			if (result.Contains (building.sub_type)) continue;
			if (building.in_shop == 0) continue;
			if (actualtab == ShopWindow.TabIndexYard && this.yardTypes.IndexOf (building.type) != -1) {
				result.Add (building.sub_type);
			} else if (actualtab == ShopWindow.TabIndexFactories && building.type == BuildingConfiguration.BUILDING_TYPE_FACTORY) {
				result.Add (building.sub_type);
			} else if (actualtab == ShopWindow.TabIndexTrees && building.type == BuildingConfiguration.BUILDING_TYPE_TREE) {
				result.Add (building.sub_type);
			} else if (actualtab == ShopWindow.TabIndexSpecial && this.specialTypes.IndexOf (building.type) != -1) {
				result.Add (building.sub_type);
			} else if (actualtab == ShopWindow.TabIndexDecorations && this.decorTypes.IndexOf (building.type) != -1) {
				result.Add (building.sub_type);
			}
		}
		return result;
	}

}
