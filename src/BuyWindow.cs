/*
 * Shows a purchase window for a list of items with their total crystal cost. The player can buy
 * them all at once or take one unit per rewarded video. Init unpacks a BuyOptions payload and then
 * calls UpdateBuyInfo, which rebuilds the item icons from a hidden template. OnBuyForAd plays a
 * video and grants one random unit, redrawing the window or closing it and calling the callback
 * once the list is empty. onAction closes the window and buys every item through TryToBuy. Both
 * purchase paths clear setNormalMode around closeWindow, so a purchase does not switch the GUI
 * back to normal mode.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

public class BuyWindow : Window
{
	public override string Placement
	{
		get
		{
			return _placement;
		}
	}

	private GameObject _itemsContainer;	
	private GameObject _exampleItem;
	private GameObject _buyButton;
	private GameObject _greenButton;
	private GameObject _adButton;
	
	private Text _countLabel;
	
	private List<UserItem> _items;
	private Action _onBuy;
	private BuyOptions _options;
	/// <summary>
	/// Default ad placement, used until Init copies the placement from BuyOptions.
	/// </summary>
	private string _placement = "rewardedVideo";

	/// <summary>
	/// Stays true except while a purchase path is closing the window; closeWindow checks it before
	/// resetting the GUI mode.
	/// </summary>
	private bool setNormalMode = true;
	
	void Awake()
	{
		_itemsContainer = transform.Find("ItemContainer").gameObject;
		_exampleItem = transform.Find("ItemContainer/Item").gameObject;
		// The template stays inactive, and UpdateBuyInfo relies on that: it deletes only active
		// children, so the template survives every rebuild.
		_exampleItem.SetActive(false);
		
		_greenButton = transform.Find("Buttons/GreenButton").gameObject;
		_countLabel = transform.Find("Buttons/GreenButton/Count").GetComponent<Text>();
		
		_adButton = transform.Find("Buttons/VideoAdButton").gameObject;
		_adButton.SetActive(false);
	}
	
	public override void Init(object payload, Action callback)
	{
		base.Init(payload, callback);
		// The payload must be a boxed BuyOptions, because unboxing anything else, including null,
		// throws.
		_options = (BuyOptions)payload;
		// The list is shared with the caller's BuyOptions, so OnBuyForAd's removals change that
		// same list.
		_items = _options.UserItems;
		_placement = _options.Placement;
		_onBuy = callback;
		
		UpdateBuyInfo();
	}
	
	public void UpdateBuyInfo()
	{	
		// CanBuyForAd runs only when a video is available. It can also reset the daily ad counter
		// as a side effect.
		_adButton.SetActive(AdsHelpers.HasVideoToPlay(Placement, false) && CanBuyForAd());
		
		foreach( Transform tr in _itemsContainer.transform )
		{
			if ( tr.gameObject.activeSelf )
			{
				UnityEngine.Object.Destroy(tr.gameObject);
			}
		}
		
		for ( int i = 0; i < _items.Count; i++ )
		{
			GameObject newItem = UnityEngine.Object.Instantiate(_exampleItem, _itemsContainer.transform);
			newItem.SetActive(true);
			
			newItem.GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(_items[i].item_id).IconName);
			newItem.transform.Find("Text").GetComponent<Text>().text = _items[i].item_count.ToString();
			
			newItem.GetComponent<ItemWithHint>().Init(GameConfiguration.GetItem(_items[i].item_id), newItem.GetComponent<RectTransform>());
		}
		
		// The label is rebuilt before the button that contains it, so the button resizes to fit
		// the new cost text.
		_countLabel.text = Helpers.GetItemsCost(_items).ToString();
		LayoutRebuilder.ForceRebuildLayoutImmediate(_countLabel.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_greenButton.transform as RectTransform);

	}
	
	public void OnBuyForAd()
	{
		// The reward code below runs only in the callback after the video completes.
		AdsHelpers.PlayVideo(Placement, () => {
			var itemsToBuy = new List<int>();
			for( int i = 0; i < _items.Count; i++ )
			{
				// Item id 2, which CanBuyForAd treats as the money bag, is never granted for an
				// ad.
				if (_items[i].item_id != 2)
				{
					itemsToBuy.Add(i);
				}
			}

			// The integer Random.Range excludes its upper bound. For items [id 5 ×2, id 2 ×1, id 7
			// ×1], the eligible indexes are [0, 2], and picking 2 grants id 7 and removes it once
			// its count reaches 0.
			var idx = itemsToBuy[UnityEngine.Random.Range(0, itemsToBuy.Count)];
			var item = _items[idx];
			GameManager.instance.gameState.addWarehouse(item.item_id, 1, false);
			item.item_count--;
			if (item.item_count == 0)
			{
				_items.RemoveAt(idx);
			}
			
			IncreaseForAdCount();
			
			if (_items.Count == 0)
			{
				if( _onBuy != null )
				{
					// This close comes from a purchase, so setNormalMode is cleared to keep the
					// GUI mode unchanged. It is restored before the callback runs.
					setNormalMode = false;
					closeWindow(true);
					setNormalMode = true;
					_onBuy();
				}
			}
			else
			{
				UpdateBuyInfo();
			}

			// An open FinalizeWindow is refreshed because the warehouse contents just changed.
			var finalizeWindow = GameManager.instance.GUI.GetWindow("FinalizeWindow");
			
			if (finalizeWindow.activeSelf)
			{
				finalizeWindow.GetComponent<FinalizeWindow>().UpdateWindow();
			}
		});
	}
	
	/// <summary>
	/// Refuses when the options forbid it, when only id 2 remains, or when any item costs more than
	/// 5. Otherwise it applies a per-level limit that resets once a full day has passed.
	/// </summary>
	private bool CanBuyForAd()
	{		
		if (_options.ForbidBuyForAd)
		{
			return false;
		}
		
		bool hasOnlyMoneyBag = _items.All( item => item.item_id == 2);
		
		if (hasOnlyMoneyBag)
		{
			return false;
		}
		
		// True means at least one item's buy_price exceeds 5, and that disables ad buying.
		bool productsWithinPrice = _items.Select( item => GameConfiguration.GetItem(item.item_id).buy_price ).Any( price => price > 5f );
		
		if (productsWithinPrice)
		{
			return false;
		}
		
		// A gap of more than 86400 (24 × 3600) since firstBuyForAdTime resets the count and allows
		// the buy. The next IncreaseForAdCount then starts a new window because the count is 0.
		bool newDay = Helpers.GetCurrentTime() - GameManager.instance.gameState.firstBuyForAdTime > 24 * 3600;
		
		if (newDay)
		{
			GameManager.instance.gameState.buyForAdCount = 0;
			Debug.Log("DAY IS OVER");
			return true;
		}
		else
		{
			int maxCount = GameConfiguration.GetItemForAdCount(GameManager.instance.gameState.getUserLevel());
			Debug.Log("BUY COUNT " + GameManager.instance.gameState.buyForAdCount);
			// For example, with a level limit of 3, a count of 2 allows another ad buy and a count
			// of 3 refuses it.
			return GameManager.instance.gameState.buyForAdCount < maxCount;
		}
	}
	
	private void IncreaseForAdCount()
	{
		// Marks the start of the day window at the first ad buy, when the count is 0 or no start
		// time has been stored.
		if( GameManager.instance.gameState.buyForAdCount == 0
			|| GameManager.instance.gameState.firstBuyForAdTime == 0)
		{
			GameManager.instance.gameState.firstBuyForAdTime = Helpers.GetCurrentTime();
		}
		
		GameManager.instance.gameState.buyForAdCount++;
	}
	
	/// <summary>
	/// With bought false the window just closes, without resetting the GUI mode.
	/// </summary>
	public void onAction(bool bought)
	{
		setNormalMode = false;
		closeWindow(true);
		setNormalMode = true;
		
		if ( bought )
		{
			// The item cost is converted to crystals. The items are added and the callback runs
			// only in the success continuation of TryToBuy.
			GameManager.instance.gameState.TryToBuy(Helpers.CrystalsToCost(Helpers.GetItemsCost(_items)),"BuyWindow_" + _options.Source ,"0",
			                                        () =>
			                                        {
				GameManager.instance.gameState.AddItems(_items, "BuyWindow_" + _options.Source, 0, GameManager.instance.atFriendsFarm);

				if (_onBuy != null) {
					_onBuy();
				}
			}, true, GameManager.instance.atFriendsFarm, false, "rewardedVideo");
		}
	}
	
	public override void closeWindow(bool immediately=false)
	{
		// An immediate close ignores CanBeClosed.
		if (!immediately && !CanBeClosed)
		{
			return;
		}

		base.closeWindow(immediately);
		
		// The GUI returns to normal mode only from edit mode, and only when the close did not come
		// from a purchase.
		if (setNormalMode && GameManager.instance.background.isEditMode )
		{
			GameManager.instance.GUI.setMode(GUIMode.NORMAL);
		}	
	}
	
	/// <summary>
	/// An immutable bundle of the arguments Init needs: the items, the ad placement, the ad-buy ban
	/// flag, and the source tag used in purchase labels.
	/// </summary>
	public struct BuyOptions
	{
		public readonly List<UserItem> UserItems;
		public readonly string Placement;
		public readonly bool ForbidBuyForAd;
		public readonly string Source;

		public BuyOptions(List<UserItem> userItems, string placement, bool forbidBuyForAd, string source)
		{
			this.UserItems = userItems;
			this.Placement = placement;
			this.ForbidBuyForAd = forbidBuyForAd;
			this.Source = source;
		}
	}
}
