/*
 * Reports every click of the Button on this object to analytics under the object's hierarchy path;
 * without a Button, nothing is registered.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsButton : MonoBehaviour {
	void Start() {
		Button button = GetComponent<Button>();
		if (button != null) {
			button.onClick.AddListener(TrackButtonClick);
		}
	}

	void TrackButtonClick() {
		AnalyticsProcessor.TrackGUIElementClick(Helpers.GetGameObjectPath(gameObject));
	}
}
