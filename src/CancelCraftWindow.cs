/*
 * Asks the player to confirm cancelling a craft, showing the crafted item's name and icon and up
 * to three ingredients on item cards. Init takes the UserCraft as payload and keeps the callback;
 * CancelCraft closes the window first and then invokes the callback. The cost on the confirm
 * button is always 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SmartLocalization;
using SmartLocalization.Editor;

public class CancelCraftWindow : Window
{
	private CraftBuilding _building;
	private UserCraft _craft;
	private System.Action onCancelCraft;

	private Text _title;
	private Image _craftItem;

	private GameObject _lostItem1;
	private GameObject _lostItem2;
	private GameObject _lostItem3; 

	private List<GameObject> costCards;

	private Text _craftName;
	private Text _cancelCost;
 
	private void Awake()
	{
		costCards = new List<GameObject>();

		_title = transform.Find("Subheader/Text").GetComponent<Text>();

		_craftItem = transform.Find("CraftSlot/ItemIcon").GetComponent<Image>();

		_lostItem1 = transform.Find("ItemsBlock/ItemLost1").gameObject;
		costCards.Add(_lostItem1);
		_lostItem2 = transform.Find("ItemsBlock/ItemLost2").gameObject;
		costCards.Add(_lostItem2);
		_lostItem3 = transform.Find("ItemsBlock/ItemLost3").gameObject;
		costCards.Add(_lostItem3);

		_cancelCost = transform.Find("Buttons/GreenButton/Count").GetComponent<Text>();
	}

	public override void Init(object payload, System.Action callback)
	{
		base.Init(payload, callback);

	    // The payload must be a UserCraft; with any other payload _craft is null and
	    // ShowCancelCraft fails.
	    _craft = payload as UserCraft;
		onCancelCraft = callback;

		ShowCancelCraft();
	}

	private void ShowCancelCraft()
	{
		List<RecipeIngredientConfiguration> cost = GameConfiguration.GetRecipeCost(_craft.recipe_id);
	    // The recipe id is also used as the id of the crafted item.
	    ItemConfiguration craftItem = GameConfiguration.GetItem(_craft.recipe_id);
		_title.text = GameConfiguration.GetTranslation(craftItem.name);

		_cancelCost.text = 1.ToString();

		_craftItem.sprite = GameManager.instance.GetImage(craftItem.IconName);

		// Only three cards exist, so ingredients after the third are not shown; with 2 ingredients
		// the third card is hidden.
		for (int i = 0; i < costCards.Count; i++)
		{
			GameObject card = costCards[i];
			if (i < cost.Count)
			{
				card.SetActive(true);
				RecipeIngredientConfiguration ingredient = cost[i];
				ItemConfiguration configuration = GameConfiguration.GetItem(ingredient.item_id);
				setLostItem(card, configuration.IconName, ingredient.item_count);
			} else
			{
				card.SetActive(false);
			}
		}
	}

	private void setLostItem(GameObject lostItem, string imageName, int itemCount)
	{
		Image image = lostItem.transform.Find("Image").GetComponent<Image>();
		Text needCount = lostItem.transform.Find("ItemCounter/Need").GetComponent<Text>();
		image.sprite = GameManager.instance.GetImage(imageName);
		needCount.text = itemCount.ToString();
	}

	public void CancelCraft()
	{
		// The window closes before the callback runs.
		closeWindow(true);
		onCancelCraft.Invoke();
	}
}
