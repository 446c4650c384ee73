/*
 * Drives one craft slot card: an optional actions panel with finish, finish-for-ad and cancel
 * buttons, a finish label that shows either a price or free, and pick-up of a finished item.
 * Pressing the card, or entering it while the panel's mouseDown is set, runs takeCallback. If
 * canTake is then true, the icon hides and the callback is cleared, so each item is taken once.
 * Awake fills the action fields only when an ActionsPanel child exists; otherwise they keep their
 * inspector values, which the panel and price methods need.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SmartLocalization.Editor;
using SmartLocalization;
using System;

public class CraftCard : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
	public UserCraft craft;

	public GameObject actionsPanel;
	public Button finishButton;
	public Button finishForAdButton;
	public Text speedUpLabel;
	public Image speedUpImage;
	public Text speedUpCost;
	public GameObject divider;
	public Button cancelButton;
    public Button closeActionsButton;

	public Button button;

	private GameObject icon;

	public Action takeCallback;
	public bool canTake;
	public CraftPanel panel;

	void Awake()
	{
	    var actionsTransform = transform.Find("ActionsPanel");
        if (actionsTransform)
	    {
	        actionsPanel = transform.Find("ActionsPanel").gameObject;
            finishButton = actionsPanel.transform.Find("GreenButton").GetComponent<Button>();
            finishForAdButton = actionsPanel.transform.Find("GreenButtonAd").GetComponent<Button>();
            speedUpCost = actionsPanel.transform.Find("GreenButton/Count").GetComponent<Text>();
		    speedUpLabel = actionsPanel.transform.Find("GreenButton/Text").GetComponent<Text>();
		    // Disabling LocalizedText leaves the label text to this script and to SetFree and
		    // SetPrice.
		    speedUpLabel.GetComponent<LocalizedText>().enabled = false;
		    speedUpLabel.text = LanguageManager.Instance.GetTextValue("craft_window_complete");
		    speedUpImage = actionsPanel.transform.Find("GreenButton/Image").GetComponent<Image>();
            
		    divider = actionsPanel.transform.Find("Divider").gameObject;
		    cancelButton = actionsPanel.transform.Find("CancelButton").GetComponent<Button>();
	        actionsPanel.SetActive(false);
	    }
		icon = transform.Find("Image").gameObject;
		
		button = GetComponent<Button>();
	}

	public void OnPointerDown(PointerEventData eventData) {
        if (takeCallback != null) 
        {
            takeCallback();
            // canTake is read after the callback runs, so the callback's outcome decides whether
            // the card empties.
            if (canTake) 
            {
                icon.gameObject.SetActive(false);
                takeCallback = null;
            }
        }
	}
	
	public void OnPointerEnter(PointerEventData eventData) {
	    // Lets a press that started elsewhere and is dragged across several cards collect each one
	    // in turn.
	    if (takeCallback != null && panel != null && panel.mouseDown)
	    {
            takeCallback();
            if (canTake) 
            {
                icon.gameObject.SetActive(false);
                takeCallback = null;
            }
	    }
	}
	
	public void ShowActionsPanel()
	{
		actionsPanel.SetActive(true);
		// The tutorial is processed after each change to the panel's visibility.
		GameManager.instance.TutorialEngine.Process();
	}
	
	public void HideActionsPanel()
	{
		actionsPanel.SetActive(false);
		GameManager.instance.TutorialEngine.Process();
	}

	public void SetFree()
	{
		speedUpCost.gameObject.SetActive(false);
		speedUpImage.gameObject.SetActive(false);
		speedUpLabel.text = LanguageManager.Instance.GetTextValue("general_finish_free");
	}

	public void SetPrice(int price)
	{
		speedUpCost.gameObject.SetActive(true);
		speedUpImage.gameObject.SetActive(true);
		speedUpCost.text = price.ToString();
		speedUpLabel.text = LanguageManager.Instance.GetTextValue("craft_window_complete");
	}
}
