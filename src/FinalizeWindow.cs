/*
 * Shows a confirmation window for one of three actions, chosen by the type of its payload:
 * finishing a building whose type is in a fixed list, extending the warehouse, or opening a land
 * extension. Any other payload shows the full-warehouse view. Init stores the payload and callback
 * and calls UpdateWindow, which hides every block with ResetAll and then fills the chosen view,
 * cloning hidden template rows for each resource cost. Each view leaves its cost list in
 * _callbackCost, or null when the action is free or paid by a rewarded video. DoAction later
 * branches on that list's runtime type and charges resources through TryToBuy, whose success
 * action closes the window and invokes the callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;

using DG.Tweening;
public class FinalizeWindow : Window
{
	Image _titleImage;
	Text _titleLabel;

	GameObject _warehouseProgress;
	GameObject _warehouseLabel;

	GameObject _finalizeHeader;
	Text _finalizeHeaderText;
	GameObject _timer;
	Text _timerLabel;

	GameObject _itemsContainer;
	GameObject _exampleItemYes;
	GameObject _exampleItemNo;

	GameObject _everythingIsReadyLabel;

	Text _buttonLabel;
	GameObject _simpleButton;

	Button _adButton;
	Text _adButtonText;
	GameObject _videoAdBlock;

	/// <summary>
	/// Kept as object and tested with is and casts in UpdateWindow, DoAction and CheckUserQuests: a
	/// UserBuilding, an ExtensionConfiguration or anything else, null included, selects the view.
	/// </summary>
	object _payload;
	/// <summary>
	/// Holds one of three typed cost lists (finalize, building or extension) or null; DoAction
	/// dispatches on its runtime type, and a list of any other type matches none of its branches.
	/// </summary>
	object _callbackCost;
	/// <summary>
	/// Passed to TryToBuy for warehouse and extension purchases; Init resets it to false, and the
	/// paid extension view and every warehouse view set it to true.
	/// </summary>
	bool _forbidBuyForAd;
	Action _callback;
	/// <summary>
	/// Ad placement name. Init sets "rewardedVideo", and the extension and warehouse views
	/// overwrite it before checking for a video.
	/// </summary>
	string _placement;

	/// <summary>
	/// Building type ids that get the finalize view; membership is tested with IndexOf, so order
	/// does not matter.
	/// </summary>
	private List<int> finalizableBuildings = new List<int>() { 3, 11, 5, 18, 23, 24 };

	public override string Placement
	{
		get
		{
			return _placement;
		}
	}

	/// <summary>
	/// Caches child widgets by hierarchy path. If a child is renamed, Find returns null and the
	/// chained GetComponent or gameObject access throws.
	/// </summary>
	void Awake()
	{
		// take components
		_titleImage			= transform.Find("Image").GetComponent<Image> ();
		_titleLabel    		= transform.Find("Header").GetComponent<Text> ();
		_warehouseProgress  = transform.Find("StorageProgressBlock").gameObject;
		_warehouseLabel     = transform.Find("StorageUpgradeBlock").gameObject;

		_finalizeHeader     = transform.Find("Subheader").gameObject;
		_finalizeHeaderText = transform.Find("Subheader/Text").GetComponent<Text>();
		_timer				= transform.Find("Timer").gameObject;
		_timerLabel    		= transform.Find("Timer/Text").GetComponent<Text> ();

		_itemsContainer     = transform.Find("ItemsBlock").gameObject;
		_exampleItemYes		= transform.Find("ItemsBlock/ItemYes").gameObject;
		// The templates stay hidden; every visible cost row is an active clone of one of them.
		_exampleItemYes.SetActive(false);
		_exampleItemNo      = transform.Find("ItemsBlock/ItemNo").gameObject;
		_exampleItemNo.SetActive(false);

		_everythingIsReadyLabel = transform.Find("TextBlock").gameObject;

		_buttonLabel        = transform.Find("Buttons/GreenButtonBig/Text").GetComponent<Text>();
		_simpleButton       = transform.Find("Buttons/GreenButtonBig").gameObject;

		_adButton        	= transform.Find("Buttons/VideoAdButton").GetComponent<Button>();
		_adButton.gameObject.SetActive(false);
		_adButtonText       = transform.Find("Buttons/VideoAdButton/Text").GetComponent<Text>();

		_videoAdBlock       = transform.Find("VideoAdBlock").gameObject;
	}

	/// <summary>
	/// Clears _forbidBuyForAd and _callbackCost so nothing from an earlier payload carries into the
	/// new view.
	/// </summary>
	public override void Init(object payload, Action callback)
	{
		base.Init (payload, callback);
		_payload = payload;
		_callback = callback;
		_forbidBuyForAd = false;
		_callbackCost = null;
		_placement = "rewardedVideo";

		UpdateWindow ();
	}

	/// <summary>
	/// Rebuilds the view on resume so held counts and video availability reflect the current state.
	/// </summary>
	protected override void OnResurrectApplication()
	{
		base.OnResurrectApplication ();
		UpdateWindow ();
	}

	/// <summary>
	/// A UserBuilding whose type is in finalizableBuildings gets the finalize view, and a warehouse
	/// UserBuilding gets the upgrade view. An ExtensionConfiguration gets the extension view, and
	/// any other payload gets the full-warehouse view. A UserBuilding of some other type keeps only
	/// what ResetAll set.
	/// </summary>
	public void UpdateWindow()
	{
		ResetAll();
		if (_payload is UserBuilding)
		{
			UserBuilding building = (UserBuilding)_payload;
			if (finalizableBuildings.IndexOf(building.configuration.type) != -1)
			{
				_titleImage.sprite = GameManager.instance.GetImage(building.configuration.IconName);
				_titleLabel.text = GameConfiguration.GetTranslation(building.configuration.name);

                // Collects every finalize-cost row whose building_id equals this building's
                // configuration id; an empty result means finishing costs nothing.
                List<BuildingFinalizeCostConfiguration> allCost = Helpers.GetAllItemsWithFieldValueFromList<BuildingFinalizeCostConfiguration>(GameConfiguration.buildingsFinalizeCost.list, "building_id", building.configuration.id);
				if (allCost.Count > 0)
				{
					// Kept only when non-empty, so DoAction can read element 0 for the building
					// id. With no cost it stays null, and DoAction closes and calls back without a
					// purchase.
					_callbackCost = allCost;
					_finalizeHeader.SetActive(true);
                    _finalizeHeader.transform.Find("Text").GetComponent<Text>().text = LanguageManager.Instance.GetTextValue("finalize_window_resources_needs");
					_itemsContainer.SetActive(true);
					Helpers.RemoveAllInactiveChildren (_itemsContainer);
					foreach (BuildingFinalizeCostConfiguration cost in allCost)
					{
						// first is container
						GameObject itemContainer = null;
						// Uses the yes template when the player holds at least the needed count:
						// holding 5 of a needed 5 gives yes, holding 4 gives no.
						if (GameManager.instance.gameState.getItemCount(cost.item_id) >= cost.item_count)
						{
							itemContainer = Instantiate(_exampleItemYes, _itemsContainer.transform);
						}
						else
						{
							itemContainer = Instantiate(_exampleItemNo, _itemsContainer.transform);
						}
						itemContainer.SetActive(true);

						// second is icon of resource
						itemContainer.transform.Find("Image").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(cost.item_id).IconName);

						// third is amount widget
						itemContainer.transform.Find("ItemCounter/Need").GetComponent<Text> ().text = cost.item_count.ToString ();
						// Have shows the raw held count, which can be larger than Need.
						itemContainer.transform.Find("ItemCounter/Have").GetComponent<Text> ().text = GameManager.instance.gameState.getItemCount(cost.item_id).ToString ();

						itemContainer.GetComponent<ItemWithHint>().Init(GameConfiguration.GetItem(cost.item_id), itemContainer.GetComponent<RectTransform>());
					}

					_everythingIsReadyLabel.SetActive(false);
				}
				else
				{
					_itemsContainer.SetActive(false);
					// No cost rows, so the ready label takes the list's place.
					_everythingIsReadyLabel.SetActive(true);
				}

                _buttonLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_complete");
			}
			else if (building.configuration.type == BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)
			{
				SetWindowForWarehouse (building);
			}
		}
		else if (_payload is ExtensionConfiguration)
		{
			SetWindowForExtension ((ExtensionConfiguration)_payload);
		}
		else
		{
			// Every value in this view comes from the first warehouse the game state returns; with
			// no warehouse, the [0] index throws.
			_titleImage.sprite = GameManager.instance.GetImage(GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id).IconName);
            _titleLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_warehouse_is_full");
			_warehouseProgress.SetActive(true);
			// The warehouse config's specific_1 serves as capacity here.
			float fullCount = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id).specific_1;
			float itemsCount = GameManager.instance.gameState.GetWarehouseItemsCount();
			// Sizes the mask from the left edge to the filled share of the bar width: a 300-wide
			// bar holding 150 of 200 items gives 300 * 150 / 200 = 225.
			_warehouseProgress.transform.Find ("StorageProgress/Mask").GetComponent<RectTransform> ().
			SetInsetAndSizeFromParentEdge (RectTransform.Edge.Left, 0, _warehouseProgress.transform.Find ("StorageProgress").transform.GetComponent<RectTransform> ().rect.width * itemsCount / fullCount);
			// Shows the raw counts, for example "150/200".
			_warehouseProgress.transform.Find ("StorageProgress/Label").GetComponent<Text> ().text = itemsCount + "/" + fullCount;
            _buttonLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_extend");
			// The last level has no next one, so the window offers no upgrade.
			_simpleButton.SetActive(GameConfiguration.GetNextLevelBuilding(GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id)) != null);
		}
	}

	/// <summary>
	/// Hides every optional block, shows the plain button and restores the default subheader text.
	/// It also drops old ad-button listeners, so a rebuilt view does not stack a second PlayVideo
	/// handler on the same button.
	/// </summary>
	void ResetAll()
	{
		_itemsContainer.SetActive(false);
		_everythingIsReadyLabel.SetActive(false);
		_timer.SetActive(false);
		_warehouseProgress.SetActive(false);
		_warehouseLabel.SetActive (false);
		_finalizeHeader.SetActive(false);
		_videoAdBlock.SetActive(false);

        _adButton.gameObject.SetActive(false);
        _adButton.onClick.RemoveAllListeners ();
        _simpleButton.SetActive(true);

        _finalizeHeaderText.text = LanguageManager.Instance.GetTextValue("finalize_window_needed");
    }

	/// <summary>
	/// Offers an ad unlock while a video is ready and fewer than 4 extensions are started.
	/// Otherwise it lists resource costs with the unlock time. Title and button texts are set after
	/// either branch.
	/// </summary>
	void SetWindowForExtension(ExtensionConfiguration extConf)
	{
		// Set before HasVideoToPlay so the check and the later PlayVideo use the same placement.
		_placement = "fourFirstTerritories";

		_finalizeHeader.SetActive (true);
        int startedExtensions = GameManager.instance.gameState.GetStartedExtensionsCount();

        // With 3 started extensions and a video ready, the ad path is shown; with 4 or more, or no
        // video, the paid path is shown.
        if (AdsHelpers.HasVideoToPlay(Placement) && startedExtensions < 4)
        {
            _timer.SetActive(false);
            _videoAdBlock.SetActive(true);
            _adButton.gameObject.SetActive(true);

            _simpleButton.SetActive(false);

            // No cost list is kept for the ad path; the reward comes through the ad button's
            // success action.
            _callbackCost = null;

            _adButtonText.text = LanguageManager.Instance.GetTextValue("extention_window_extend_by_ad");

            _adButton.onClick.AddListener (() => 
            {
                // Only a success action is passed; it closes the window and then runs the stored
                // callback.
                AdsHelpers.PlayVideo(Placement, 
                () => //success
                {
                    closeWindow(true);
                    _callback();
                });
            });
        }
        else
        {
            _forbidBuyForAd = true;
            _timer.SetActive(true);
            _simpleButton.SetActive(true);

            // Cost rows and the timer text are filled only when the extension has at least one
            // cost entry.
            List<ExtensionCostConfiguration> allCost = GameConfiguration.GetExtensionCost (extConf.name);
            if (allCost.Count > 0)
            {
                // extConf.time is in seconds and is shown as an hours, minutes, seconds string.
                _timerLabel.text = Helpers.SecondsToHHMMSS(extConf.time);
                _callbackCost = allCost;
                _itemsContainer.SetActive(true);
                Helpers.RemoveAllInactiveChildren(_itemsContainer);
                foreach (ExtensionCostConfiguration cost in allCost)
                {
                    // first part is container
                    GameObject itemContainer = null;
                    if (GameManager.instance.gameState.getItemCount(cost.item_id) >= cost.item_count)
                    {
                        itemContainer = Instantiate(_exampleItemYes, _itemsContainer.transform);
                    }
                    else
                    {
                        itemContainer = Instantiate(_exampleItemNo, _itemsContainer.transform);
                    }
                    itemContainer.SetActive(true);

                    // second part is icon of resource
                    itemContainer.transform.Find("Image").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(cost.item_id).IconName);

                    // third part is amount widget
                    itemContainer.transform.Find("ItemCounter/Need").GetComponent<Text>().text = cost.item_count.ToString();
                    itemContainer.transform.Find("ItemCounter/Have").GetComponent<Text>().text = GameManager.instance.gameState.getItemCount(cost.item_id).ToString();

                    itemContainer.GetComponent<ItemWithHint>().Init(GameConfiguration.GetItem(cost.item_id), itemContainer.GetComponent<RectTransform>());
                }
            }
        }

		_titleImage.sprite = GameManager.instance.GetImage ("9x9_i");
        _titleLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_extension_buy");

        _buttonLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_open");
	}

	/// <summary>
	/// Shows current and next warehouse capacity, then picks one of three offers. A level-2
	/// warehouse gets a rewarded video when one is ready; otherwise a level-2 paying user gets the
	/// upgrade with no listed cost. Everyone else pays the next level's building cost.
	/// </summary>
	void SetWindowForWarehouse(UserBuilding building)
	{
		_placement = "firstWarehouseExtension";
		_titleImage.sprite = GameManager.instance.GetImage(building.configuration.IconName);
        _titleLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_warehouse_extension");
		_warehouseProgress.SetActive(true);
		_warehouseLabel.SetActive (true);

		_finalizeHeader.SetActive (true);

		_timer.SetActive(false);

		_forbidBuyForAd = true;

		// Both capacities come from the first warehouse in the game state, and the next level's
		// config is read at building_id + 1.
		float currentCount = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id).specific_1;
		float nextCount = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id + 1).specific_1;
		float itemsCount = GameManager.instance.gameState.GetWarehouseItemsCount();
		_warehouseProgress.transform.Find ("StorageProgress/Mask").GetComponent<RectTransform>().
		SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, 0, _warehouseProgress.transform.Find ("StorageProgress").transform.GetComponent<RectTransform> ().rect.width * itemsCount / currentCount);
		_warehouseProgress.transform.Find ("StorageProgress/Label").GetComponent<Text> ().text = itemsCount + "/" + currentCount;
        // Fills the current-to-next capacity text, for example 200 and 300.
        _warehouseLabel.transform.Find("Text").GetComponent<Text>().text = string.Format(LanguageManager.Instance.GetTextValue("finalize_window_kg_to_kg"), currentCount, nextCount);

		int level = building.configuration.level;

		// The video offer is checked first, so a paying level-2 user still sees it when a video is
		// ready.
		if (level == 2 && AdsHelpers.HasVideoToPlay(Placement))
		{
            _finalizeHeaderText.text = LanguageManager.Instance.GetTextValue("finalize_window_needed_ad");

            _videoAdBlock.SetActive(true);
			_adButton.gameObject.SetActive(true);

			_simpleButton.SetActive(false);

			_callbackCost = null;

            _adButtonText.text = LanguageManager.Instance.GetTextValue("finalize_window_extend_by_ad");

			_adButton.onClick.AddListener (() => 
			{
				AdsHelpers.PlayVideo(Placement, 
				() => //success
				{
					closeWindow(true);
					_callback();
				});
			});

            _buttonLabel.text = LanguageManager.Instance.GetTextValue("finalize_window_extend_by_ad");

        }
        else if (level == 2 && AdsHelpers.IsPayingUser())
        {
            // With no cost list, DoAction closes the window, runs the callback and checks quests
            // without a purchase.
            _finalizeHeader.SetActive(false);
            _itemsContainer.SetActive(false);
            _simpleButton.SetActive(true);

            _callbackCost = null;
        }
        else
        {
            _itemsContainer.SetActive(true);
            _simpleButton.SetActive(true);
            Helpers.RemoveAllInactiveChildren(_itemsContainer);

            // Costs of the next level, found by building_id equal to configuration id + 1; this
            // list type sends DoAction to the warehouseExtension purchase.
            var allCosts = Helpers.GetAllItemsWithFieldValueFromList<BuildingCostConfiguration>(GameConfiguration.buildingsCost.list, "building_id", building.configuration.id + 1);

            _callbackCost = allCosts;                     

            foreach (var cost in allCosts)
            {
                // first is container
                GameObject itemContainer = null;
                if (GameManager.instance.gameState.getItemCount(cost.item_id) >= cost.item_count)
                {
                    itemContainer = Instantiate(_exampleItemYes, _itemsContainer.transform);
                }
                else
                {
                    itemContainer = Instantiate(_exampleItemNo, _itemsContainer.transform);
                }
                itemContainer.SetActive(true);

                // second is icon of resource
                itemContainer.transform.Find("Image").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(cost.item_id).IconName);

                // third is amount widget
                itemContainer.transform.Find("ItemCounter/Need").GetComponent<Text>().text = cost.item_count.ToString();
                itemContainer.transform.Find("ItemCounter/Have").GetComponent<Text>().text = GameManager.instance.gameState.getItemCount(cost.item_id).ToString();

                itemContainer.GetComponent<ItemWithHint>().Init(GameConfiguration.GetItem(cost.item_id), itemContainer.GetComponent<RectTransform>());
            }
            // The button shows the capacity gain: a next capacity of 300 minus a current capacity
            // of 200 gives 100.
            _buttonLabel.text = string.Format(LanguageManager.Instance.GetTextValue("finalize_window_extend_by"), nextCount - currentCount);
        }
	}

	/// <summary>
	/// Does nothing without a callback. With a cost list, only TryToBuy's success action closes the
	/// window and calls back. Without one, it closes and calls back directly when there is a
	/// payload, or only calls back when the payload is null.
	/// </summary>
	public void DoAction()
	{
		if (_callback != null)
		{
			if (_callbackCost != null)
			{
				if (_callbackCost is List<BuildingFinalizeCostConfiguration>)
				{
                    // Element 0's building_id names the purchase. Only this finalize purchase also
                    // runs CheckUserQuests, and it passes false where the other two pass
                    // _forbidBuyForAd.
                    GameManager.instance.gameState.TryToBuy(_callbackCost as List<BuildingFinalizeCostConfiguration>, "Building", (_callbackCost as List<BuildingFinalizeCostConfiguration>)[0].building_id.ToString(), 
						() => 
						{
							closeWindow(true);
							_callback();

							// Runs after the window has closed and the callback has finished.
							CheckUserQuests ();
						}, true, false, false, "completionOfConstruction");
				}
				else if (_callbackCost is List<BuildingCostConfiguration>)
				{
                    GameManager.instance.gameState.TryToBuy(_callbackCost as List<BuildingCostConfiguration>, "Building", (_callbackCost as List<BuildingCostConfiguration>)[0].building_id.ToString(),
		                () => 
		                {
		                    closeWindow(true);
		                    _callback();
		                }, true, false , _forbidBuyForAd, "warehouseExtension");
				}
				else if (_callbackCost is List<ExtensionCostConfiguration>)
				{
                    GameManager.instance.gameState.TryToBuy(_callbackCost as List<ExtensionCostConfiguration>, "Extension", (_callbackCost as List<ExtensionCostConfiguration>)[0].extension_id.ToString(), 
						() => 
						{
							closeWindow(true);
							_callback();
						}, true, false, _forbidBuyForAd, "unlockTerritory");
				}
			}
			else if (_payload != null)
			{
				closeWindow(true);
				_callback();

				CheckUserQuests ();
			}
			else
			{
				// A null payload skips closeWindow and only runs the callback.
				_callback();
			}
		}
	}

	/// <summary>
	/// From user level 3, finishing a factory queues the HeroShare window for that factory's hero
	/// quest. That is the first stored quest with the same building_id, or a new one with a random
	/// hero. Lower levels and other payloads do nothing.
	/// </summary>
	private void CheckUserQuests()
	{
		int level = GameManager.instance.gameState.getUserLevel(-1);
		if (level >= 3 && _payload is UserBuilding && ((UserBuilding)_payload).configuration.type == BuildingConfiguration.BUILDING_TYPE_FACTORY)
		{
			List<UserHeroQuest> heroQuests = GameManager.instance.gameState.heroQuests.list.Where(quest => quest.building_id == ((UserBuilding)_payload).configuration.id).ToList();

			UserHeroQuest heroQuest = null;
			if (heroQuests.Count == 0)
			{
				// The new quest is only passed to the window; this method does not add it to
				// heroQuests.list.
				heroQuest = new UserHeroQuest () 
				{ 
					hero_id = HeroConfiguration.HeroReputationToHeroId(OrdersGenerator.GetRandomHeroItemId()),
					building_id = ((UserBuilding)_payload).configuration.id, 
					is_shown = 1
				};
			}
			else
			{
				heroQuest = heroQuests [0];
			}

			// Marks an existing quest as shown too; a new quest already has is_shown set to 1.
			heroQuest.is_shown = 1;
			GameManager.instance.GUI.QueueWindow ("HeroShare", heroQuest, () => {});
		}
	}
}
