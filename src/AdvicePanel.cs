/*
 * Each frame, places the advice text over the building the advice points at, or next to the shop
 * button for bed-building advice that has no building. Hide does not deactivate the panel; it
 * fires EventManager.AdviceClosed, which restarts AdviceManager's advice timeout, while
 * HideByAction deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvicePanel : Panel {

	public Text text;
	private Adviser.AdviceHolder _advice;

	void Update(){
		SetPosition();
	}

	private void SetPosition(){
		if(Building != null){
			Transform tr = Building.transform;
			// The anchor sits above the building's local position by half its sizeY times 0.36,
			// and is then converted from world to screen to GUI-local coordinates.
			Vector3 offset = new Vector2(0, Building.sizeY * 0.36F / 2);
			Vector2 localPoint;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(GameManager.instance.GUI.transform as RectTransform, Camera.main.WorldToScreenPoint(tr.parent.TransformPoint(tr.localPosition + offset)), Camera.main, out localPoint);
			transform.localPosition = localPoint;
		} else if (_advice.adviceType == Adviser.AdviceType.BuildBed) {
			// A 4:3 screen, 1024 / 768 = 1.33, takes the first offset.
			if((float)Screen.width / Screen.height < 1.34F){//for iPad and our config only
				gameObject.transform.position = GameManager.instance.GUI.normalMode.shopButton.transform.position - new Vector3(0.28F, -0.33F) * Camera.main.orthographicSize;
			}else{
				gameObject.transform.position = GameManager.instance.GUI.normalMode.shopButton.transform.position - new Vector3(0.38F, -0.43F) * Camera.main.orthographicSize;
			}
		}
	}

	public void Init(Adviser.AdviceHolder advice){
		_advice = advice;
		text.text = advice.adviceMessage;

		Building = advice.adviceBuilding;
		SetPosition();
		Debug.Log(string.Format("TYPE: {0}, BUILDIGN: {1}", advice.adviceType, advice.adviceBuilding));
	}

	public override void Hide(bool skipCameraRestoringPositions = false) {
		if(IsHidden){
			return;
		}
		EventManager.TriggerEvent("EventManager.AdviceClosed");
	}

	public void HideByAction(){
		if (!gameObject.activeSelf) {
			return;
		}

		gameObject.SetActive(false);
	}
}
