/*
 * Finds one piece of advice about the player's farm. GetAdvice rotates through seven advice types,
 * starting after the type it returned last, and asks GetAdviceWithType about each until one
 * applies; each type checks game state and, for most, the building view on the current location.
 * AdviceHolder resolves the localized message once, when it is built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class Adviser{
	public enum AdviceType{
		Finalize = 0,
		BuildBed = 1,
		GetAnimal = 2,
		GetProduct = 3,
		UpdateWarehouse = 4,
		PlantBed = 5,
		GetCrop = 6
	}

	public class AdviceHolder{
		public AdviceType adviceType;
		public Building adviceBuilding;
		public string adviceMessage;

		/// <summary>
		/// The message depends on adviceType and, for GetAnimal, on the building's sub_type, so
		/// both fields must be set before it is resolved.
		/// </summary>
		public AdviceHolder(AdviceType adviceType, Building adviceBuilding = null){
			this.adviceType = adviceType;
			this.adviceBuilding = adviceBuilding;
			this.adviceMessage = GetAdviceMessage();
		}

		private string GetAdviceMessage(){
			switch (adviceType) {
			case AdviceType.Finalize:
				return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_everythingIsReady");
			case AdviceType.BuildBed:
				return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_moreBeds");
			case AdviceType.GetAnimal:
				// GetAnimal needs a building; subtypes other than these four fall through to an
				// empty message.
				switch (adviceBuilding.userBuilding.configuration.sub_type) {
				case (int)BuildingDictionary.subtype.chicken:
					return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_takeEgg");
				case (int)BuildingDictionary.subtype.cow:
					return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_takeMilk");
				case (int)BuildingDictionary.subtype.pig:
					return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_takeBacon");
				case (int)BuildingDictionary.subtype.sheep:
					return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_takeWool");
				default:
					break;
				}
				break;
			case AdviceType.GetProduct:
					return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_craftIsReady");
			case AdviceType.UpdateWarehouse:
				return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_warehouseIsFull");
			case AdviceType.PlantBed:
				return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_canPlant");
			case AdviceType.GetCrop:
				return SmartLocalization.LanguageManager.Instance.GetTextValue("advicePopup_timeToHarvest");
			}
			return string.Empty;
		}
	}

	private GameState _gameState;
	private GameManager _gameManager;
	/// <summary>
	/// Index into _adviceTypes of the type last returned, or of the search start when nothing was
	/// found.
	/// </summary>
	private int _lastAdviceIndex;

	private List<UserBuilding> _userBeds = new List<UserBuilding>();
	private List<AdviceType> _adviceTypes = new List<AdviceType>(){
			AdviceType.Finalize,
			AdviceType.BuildBed,
			AdviceType.GetAnimal,
			AdviceType.GetProduct,
			AdviceType.UpdateWarehouse,
			AdviceType.PlantBed,
			AdviceType.GetCrop
		};

	public Adviser(GameState gameState, GameManager gameManager){
		_gameState = gameState;
		_gameManager = gameManager;
		// The first search starts at the first type.
		_lastAdviceIndex = _adviceTypes.Count - 1;
	}

	/// <summary>
	/// With seven types and _lastAdviceIndex 1, the loop checks indexes 2, 3, 4, 5, 6, 0 and then
	/// 1, and stops at the first advice found; if all seven give null, it returns null and the
	/// index ends back at 1.
	/// </summary>
	public AdviceHolder GetAdvice(){
		AdviceHolder advice = null;

		int adviceIndex = _lastAdviceIndex;
		do {
			// The modulo wraps from the last type back to the first.
			adviceIndex = (adviceIndex + 1) % _adviceTypes.Count;
			advice = GetAdviceWithType(_adviceTypes[adviceIndex]);
			if(advice != null){
				break;
			}
		} while (adviceIndex != _lastAdviceIndex);

		// Storing the found index makes the next call begin with the following type, so one ready
		// type does not repeat while others also apply.
		_lastAdviceIndex = adviceIndex;

		return advice;
	}

	/// <summary>
	/// Finalize, GetAnimal and GetProduct also return null when the location has no view for the
	/// building they found; UpdateWarehouse builds its advice even with a null view.
	/// </summary>
	private AdviceHolder GetAdviceWithType(AdviceType adviceType){
		switch (adviceType) {
		case AdviceType.Finalize:
			UserBuilding finalizableBuilding = GetFinalizableBuilding();
			if(finalizableBuilding == null){
				return null;
			}
			Building finalizableBuildingView = _gameManager.location.GetBuildingWithUserBuilding(finalizableBuilding);
			if(finalizableBuildingView != null){
				return new AdviceHolder(adviceType, finalizableBuildingView);
			}
			break;
		case AdviceType.BuildBed:
			if (HasBedsCanBuild()) {
				return new AdviceHolder(adviceType, null);
			}
			break;
		case AdviceType.GetAnimal:
			UserAnimal fatAnimal = GetFatAnimal();
			if(fatAnimal == null){
				return null;
			}
			// The animal's city_building_id must be a key in the buildings dictionary, or the
			// lookup throws.
			UserBuilding mealBuilding = _gameState.buildingsHolder.dict[fatAnimal.city_building_id];
			Building mealBuildingView = _gameManager.location.GetBuildingWithUserBuilding(mealBuilding);
			if(mealBuildingView != null){
				return new AdviceHolder(adviceType, mealBuildingView);
			}
			break;
		case AdviceType.GetProduct:
			UserBuilding readyProductBuilding = GetReadyProductBuilding();
			if(readyProductBuilding == null){
				return null;
			}
			Building readyProductBuildingView = _gameManager.location.GetBuildingWithUserBuilding(readyProductBuilding);
			if(readyProductBuildingView != null){
				return new AdviceHolder(adviceType, readyProductBuildingView);
			}
			break;
		case AdviceType.UpdateWarehouse:
			if (HasFullWarehouse()) {
				// Uses the first warehouse and throws if there is none.
				UserBuilding ub = _gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0];
				Building warehouse = _gameManager.location.GetBuildingWithUserBuilding(ub);
				return new AdviceHolder(adviceType, warehouse);
			}
			break;
		case AdviceType.PlantBed:
			Building freeBed = GetFreeBed();
			if (freeBed != null) {
				return new AdviceHolder(adviceType, freeBed);
			}
			break;
		case AdviceType.GetCrop:
			Building readyBed = GetReadyBed();
			if (readyBed != null) {
				return new AdviceHolder(adviceType, readyBed);
			}
			break;

		}
		return null;
	}

	private UserBuilding GetFinalizableBuilding(){
		// Only the first match in list order is used, so other ready buildings wait for a later
		// call.
		foreach (UserBuilding building in _gameState.buildingsHolder.list) {
			if (!building.Finalized && building.CanFinalize) {
				return building;
			}
		}
		return null;
	}

	private bool HasBedsCanBuild() {
		LevelConfiguration level = LevelConfiguration.getCurrentLevelConfiguration();
		// For example, 4 beds with max_beds 5 allows the advice, while 5 or more does not.
		int bedsHave = _gameState.GetBuildingsByGroupType(BuildingConfiguration.BUILDING_GROUP_TYPE_BED).Count;
		return bedsHave < level.max_beds;
	}

	private UserAnimal GetFatAnimal(){
		foreach (UserAnimal animal in _gameState.animalsHolder.list) { 
			if(animal.isFat){
				return animal;
			}
		}
		return null;
	}

	private UserBuilding GetReadyProductBuilding(){
		foreach (UserBuilding building in _gameState.buildingsHolder.list) {
			foreach (UserCraft craft in building.crafts) {
				if(craft.IsReady){
					return building;
				}
			}
		}
		return null;
	}

	private bool HasFullWarehouse() {
		// Capacity is specific_1 of the first warehouse's configuration; with a capacity of 100,
		// 97 stored items leave 3 and count as full. Both values are read through
		// GameManager.instance, not through the stored _gameState.
		float warehouseSpace = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id).specific_1;
		float warehouseCount = GameManager.instance.gameState.GetWarehouseItemsCount();; //+3 slots for free
		return warehouseSpace - warehouseCount <= 3;
	}

	private Building GetFreeBed() {
		_userBeds.Clear();
		_userBeds = _gameState.GetBuildingsByGroupType(BuildingConfiguration.BUILDING_GROUP_TYPE_BED);
		foreach (UserBuilding ub in _userBeds) {
			// Beds whose view is missing or is not a BedBuilding are skipped by the as-cast and
			// the null check.
			BedBuilding bed = _gameManager.location.GetBuildingWithUserBuilding(ub) as BedBuilding;
			if (bed != null && !bed.HasSeed) {
				return bed;
			}
		}
		return null;
	}

	private Building GetReadyBed() {
		_userBeds.Clear();
		_userBeds = _gameState.GetBuildingsByGroupType(BuildingConfiguration.BUILDING_GROUP_TYPE_BED);
		// The same scan as GetFreeBed, but it returns the first bed view whose IsReady is true.
		foreach (UserBuilding ub in _userBeds) {
			BedBuilding bed = _gameManager.location.GetBuildingWithUserBuilding(ub) as BedBuilding;
			if (bed != null && bed.IsReady) {
				return bed;
			}
		}
		return null;
	}
}
