/*
 * Decides when an advice panel may appear. Each frame it shows the next advice from Adviser only
 * if the last advice closed more than 60 units of Helpers.GetCurrentTime ago, item counts have not
 * changed for 15, and no tutorial, window, panel, friend's farm or dungeon is active. Events from
 * EventManager reset the two timers.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdviceManager : MonoBehaviour{
	private const int LAST_ADVICE_TIMEOUT = 60;
	private const int UPDATE_WAREHOUSE_TIMEOUT = 15;

	private Adviser _adviser;
	private int _lastAdviceTime;
	private int _updateWarehouseTime;
	private Adviser.AdviceHolder _currentAdvice;

	private List<Adviser.AdviceType> concreteBuildingAdvices = new List<Adviser.AdviceType>() {
		Adviser.AdviceType.Finalize,
		Adviser.AdviceType.GetAnimal,
		Adviser.AdviceType.GetProduct,
		Adviser.AdviceType.UpdateWarehouse
	};

	private void Awake(){
		RecreateAdvicer();
	}

	void Start () {
		EventManager.StartListening("EventManager.ItemCountChanged", UpdateWarehouseChange);
		EventManager.StartListening("EventManager.AdviceClosed", UpdateAdviceClosed);
	}

	private void UpdateWarehouseChange(){
		_updateWarehouseTime = Helpers.GetCurrentTime();
	}

	private void UpdateAdviceClosed(){
		_lastAdviceTime = Helpers.GetCurrentTime();
	}
	
	void Update () {
		// For example, if an advice closed at time 100, the next one is allowed only once the time
		// is above 160.
		bool isTimeToCheck = _lastAdviceTime + LAST_ADVICE_TIMEOUT < Helpers.GetCurrentTime();
		bool isTimeToUpdateWarehouse = _updateWarehouseTime + UPDATE_WAREHOUSE_TIMEOUT < Helpers.GetCurrentTime();

		if (isTimeToCheck) {
			if (isTimeToUpdateWarehouse && CanShowAdvice()) {
				Adviser.AdviceHolder advice = _adviser.GetAdvice();
				if (advice != null) {
					GameManager.instance.GUI.ShowAdvicePanel(advice);
					_currentAdvice = advice;
				}
			}
		}
	}

	private bool CanShowAdvice(){
		return !GameManager.instance.atFriendsFarm &&
			!GameManager.instance.atDungeon &&
			!GameManager.instance.TutorialIsActive &&
			!GameManager.instance.GUI.AnyWindowIsVisible() &&
			!GameManager.instance.GUI.AnyPanelIsVisible();
	}
	
	public void RecreateAdvicer(){
		_adviser = new Adviser(GameManager.instance.gameState, GameManager.instance);
	}
	
	/// <summary>
	/// Hides the panel when the player does what the current advice asks; the building advice types
	/// also need the same building id. The advice timeout restarts, and _currentAdvice is not
	/// cleared here.
	/// </summary>
	public void TakeAdvice(Adviser.AdviceType adviceType, int buildingId = 0){
		if(_currentAdvice == null){
			return;
		}
		if(adviceType != _currentAdvice.adviceType){
			return;
		}
		bool isTypeConcrete = concreteBuildingAdvices.IndexOf(adviceType) != -1;
		if(isTypeConcrete && _currentAdvice.adviceBuilding.userBuilding.id != buildingId){
			return;
		}
		_lastAdviceTime = Helpers.GetCurrentTime();
		GameManager.instance.GUI.HideAdvicePanel();
	}
}
