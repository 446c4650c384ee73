/*
 * Keeps a warehouse fill bar visible while flying item icons are tracked in Icons. AddIcon
 * registers an icon and shows the object. BeforeDestroy removes the icon, refreshes the bar and
 * restarts a two-second delayed check that hides the object once no icons remain; in edit mode it
 * hides the object at once.
 */
using System.Collections.Generic;
using System.Collections;
using SocialPlatforms.FacebookConnection;
using UnityEngine;
using UnityEngine.UI;
using CrossLinkUtils;
using ProgressBar;
using Facebook.Unity;
using SmartLocalization;
using DG.Tweening;
using Stores;
using StoreConfigurations;

public class FlyStorage : MonoBehaviour {
	private ProgressBarBehaviour _progressBar;

	/// <summary>
	/// Maps each icon to its item id and count; Dictionary.Add throws if the same icon is added
	/// twice.
	/// </summary>
	public Dictionary<GameObject, KeyValuePair<int, int>> Icons = new Dictionary<GameObject, KeyValuePair<int, int>>();

	void Awake()
	{
		_progressBar = transform.Find ("Image").GetComponent<ProgressBarBehaviour>();
	}
	
	void Start()
	{
		UpdateProgress(true);
	}

	void OnDisable()
	{
		gameObject.SetActive (false);
	}

	public void AddIcon(GameObject icon, int item_id, int item_count)
	{
		Icons.Add (icon, new KeyValuePair<int, int>(item_id, item_count));
		gameObject.SetActive (true);
	}

	public void BeforeDestroy(GameObject icon)
	{
		if (Icons.ContainsKey (icon))
		{
			Icons.Remove (icon);
		}

		if (GameManager.instance.background.isEditMode)
		{
			gameObject.SetActive (false);
			return;
		}

		// closing when no icons
		if (gameObject.activeSelf)
		{
			UpdateProgress ();
			// Stopping first restarts the two-second wait on every removal, so hiding happens two
			// seconds after the last icon leaves.
			StopCoroutine ("TryToClose");
			StartCoroutine ("TryToClose");
		}
	}
	
	public void UpdateProgress (bool initial = false)
	{
		float fullCount = GameConfiguration.GetBuilding(GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_WAREHOUSE)[0].building_id).specific_1;
		float itemsCount = GameManager.instance.gameState.GetWarehouseItemsCount();
		if (initial)
		{
			// The bar's current value is set directly only at Start; later calls update only the
			// filler and the texts.
			_progressBar.SetCurrentValue(itemsCount / fullCount * 100f);
		}
		_progressBar.SetMaximumTextValue (fullCount);
		_progressBar.SetCurrentTextValue(itemsCount);
		_progressBar.SetFillerSizeAsPercentage(itemsCount / fullCount * 100f);
	}

	private IEnumerator TryToClose()
	{
		yield return new WaitForSeconds (2f);

		// now close it
		if (Icons.Count == 0)
		{
			gameObject.SetActive (false);
		}
	}
}
