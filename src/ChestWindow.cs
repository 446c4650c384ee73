/*
 * Shows a flying chest in one of three forms and hands out its reward. Init picks a chest opened
 * by watching an ad, a free chest, or a chest bought with items, and it relies on the lookups that
 * Awake has already done. Opening plays a Spine Open animation whose Complete event places the
 * reward icon and sets _iconPlaced. The next tap on empty space then calls TakeChestReward, which
 * grants the items, marks the chest taken and records the day, and the window closes. closeWindow
 * unhooks both Complete handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Spine.Unity;
using Spine;
using SmartLocalization;

public class ChestWindow:Window {

	/// <summary>
	/// Scene objects for the free and paid forms, found by child path in Awake; a missing path
	/// makes Awake throw.
	/// </summary>
	GameObject _freeChest, _freeChestChest, _freeChestIconPlace;
	/// <summary>
	/// Set once a reward icon is shown; emptySpaceTap grants the reward only after that.
	/// </summary>
	bool _iconPlaced;
	GameObject _payChest, _payChestChest, _payChestPaper, _payChestButton, _payChestAdButton, _payChestCloseButton, _payChestHeader;
	Text _payChestText;
	GameObject _payChestIconPlace;

	/// <summary>
	/// The chest passed to Init, which later methods read and update.
	/// </summary>
	UserChest _chest;

	public override string Placement => "flyingChest";

	void Awake()
	{
		_freeChest = transform.Find("ChestFree").gameObject;
		_freeChestChest = transform.Find("ChestFree/Chest").gameObject;
		_freeChestIconPlace = transform.Find("ChestFree/Icon").gameObject;

		_payChest = transform.Find("ChestPay").gameObject;
		_payChestChest = transform.Find("ChestPay/ChestLocked").gameObject;
		_payChestPaper = transform.Find("ChestPay/FonPaper").gameObject;
		_payChestButton = transform.Find("ChestPay/GreenButton").gameObject;
		_payChestAdButton = transform.Find("ChestPay/VideoAdButton").gameObject;
		_payChestCloseButton = transform.Find("ChestPay/Button").gameObject;
		_payChestHeader = transform.Find("ChestPay/TextHeader").gameObject;
		_payChestText = transform.Find("ChestPay/TextDesc").GetComponent<Text>();
		_payChestIconPlace = transform.Find("ChestPay/Icon").gameObject;
	}

	public override void Init(object payload, Action callback)
	{
		Debug.Log("__FL_CHEST__ Init chest window");
		base.Init(payload, callback);

		// A payload that is not a UserChest sets nothing up.
		if(payload is UserChest)
		{
			_chest = (UserChest)payload;
			var todayDate = Helpers.GetTodayUnixTime();
			var takenChests = GameManager.instance.gameState.heroChests.list.Count(heroChest => heroChest.is_taken);
			Debug.Log($"__FL_CHEST__ Chest conditions HasVideoTo play: {AdsHelpers.HasVideoToPlay(Placement, true)}, takenChests: {takenChests}, chestsForAdCount: {GameManager.instance.gameState.chestsForAdCount}" + 
				$"\nhard_paid: {_chest.hard_paid}, today: {todayDate}, LastChestDay: {GameManager.instance.gameState.LastChestDay}");
			// The ad form comes first and needs three things: a ready video with the level check
			// ignored, at most three chests taken, and fewer than three chests opened by ad.
			// Failing that, a chest whose hard_paid is false gets the free form once per day; any
			// other chest gets the paid form.
			if(AdsHelpers.HasVideoToPlay(Placement, true) && takenChests <= 3 && GameManager.instance.gameState.chestsForAdCount < 3)
			{
				SetPayChest(true);
				Debug.Log("__FL_CHEST__ Play chest For Ad: " + true);
			}
			else if(!_chest.hard_paid && todayDate != GameManager.instance.gameState.LastChestDay)
			{
				// The free chest's icon place is emptied of inactive children and its animation is
				// reset to an Idle loop; WindowOpened then plays Open.
				_freeChest.SetActive(true);
				_freeChestChest.GetComponent<SkeletonGraphic>().Skeleton.SetToSetupPose();
				_freeChestChest.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Idle", true);
				Helpers.RemoveAllInactiveChildren(_freeChestIconPlace);
				_iconPlaced = false;

				_payChest.SetActive(false);
				Debug.Log("__FL_CHEST__ Showed FREE chest");
			}
			else
			{
				SetPayChest(false);
				Debug.Log("__FL_CHEST__ Play chest For Ad: " + false);
			}
		}
	}

	/// <summary>
	/// forAd shows the ad button and ad text instead of the buy button and its text. Both forms
	/// show the close button, and the chest stays marked skipped until TakeChestReward clears the
	/// flag.
	/// </summary>
	void SetPayChest(bool forAd)
	{
		_freeChest.SetActive(false);

		_payChest.SetActive(true);
		_payChestPaper.SetActive(true);
		_payChestButton.SetActive(!forAd);
		_payChestAdButton.SetActive(forAd);
		_payChestCloseButton.SetActive(true);
		_payChestHeader.SetActive(true);
		_payChestText.gameObject.SetActive(true);
		_payChestText.text = LanguageManager.Instance.GetTextValue(!forAd ? "bubble_chest_desc" : "bubble_chest_desc_ad");
		// The label shows 3, matching the count that BuyChest asks TryToBuy for.
		_payChestButton.transform.Find("Count").GetComponent<Text>().text = 3.ToString();
		_payChestChest.GetComponent<SkeletonGraphic>().Skeleton.SetToSetupPose();
		_payChestChest.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Idle", true);
		Helpers.RemoveAllInactiveChildren(_payChestIconPlace);
		_iconPlaced = false;

		_chest.is_skipped = true;
	}

	/// <summary>
	/// The ad counter grows before the video plays, so a skipped or failed video still uses up one
	/// of the three ad chests checked in Init. OpenChestWithAnimation runs only as the stored video
	/// callback.
	/// </summary>
	public void OpenForAd()
	{
		GameManager.instance.gameState.chestsForAdCount++;
		AdsHelpers.PlayVideo(Placement, OpenChestWithAnimation);
	}

	/// <summary>
	/// Before the icon appears, taps are ignored on the free chest and on a paid chest whose close
	/// button OpenChestWithAnimation has hidden, so the window cannot close during the opening
	/// animation.
	/// </summary>
	public override void emptySpaceTap()
	{
		if(_iconPlaced)
		{
			TakeChestReward();
			base.emptySpaceTap();
		}
		else if(_payChest.activeSelf && _payChestCloseButton.activeSelf)
		{
			base.emptySpaceTap();
		}
	}

	public override void WindowOpened()
	{
		base.WindowOpened();
		if(_freeChest.activeSelf)
		{
			_freeChestChest.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Open", false);
			// The handler is added on every opening and removed again in closeWindow.
			_freeChestChest.GetComponent<SkeletonGraphic>().AnimationState.Complete += PlaceFreeRewardIcon;
		}
	}

	public override void closeWindow(bool immediately=false)
	{
		base.closeWindow(immediately);
		// Asks for a rating when exactly one chest has been taken.
		if(GameManager.instance.gameState.heroChests.list.Count(chest => chest.is_taken) == 1)
		{
			RateMeWindow.CheckRateMeWindow();
		}
		// An Idle loop completes again and again, so a pay handler left subscribed would place an
		// icon as soon as the next paid chest is reset to Idle.
		var skeletonGraphics = _payChestChest.GetComponent<SkeletonGraphic>();
		if(skeletonGraphics!=null && skeletonGraphics.AnimationState != null)
		{
			skeletonGraphics.AnimationState.Complete -= PlacePayRewardIcon;
		}
		skeletonGraphics = _freeChestChest.GetComponent<SkeletonGraphic>();
		if(skeletonGraphics!=null && skeletonGraphics.AnimationState != null)
		{
			// Likewise for the free chest, whose Idle loop would fire it on the next opening.
			skeletonGraphics.AnimationState.Complete -= PlaceFreeRewardIcon;
		}
	}

	void PlaceFreeRewardIcon(TrackEntry trackEntry = null)
	{
		PlaceRewardIcon(_freeChestIconPlace.transform);
	}

	void PlacePayRewardIcon(TrackEntry trackEntry = null)
	{
		PlaceRewardIcon(_payChestIconPlace.transform);
	}

	/// <summary>
	/// Instantiates the AnimNewIcon prefab. Diamonds use the premium variant and other items the
	/// usual one, each showing the item icon and a count label such as ×5 for an item_count of 5.
	/// </summary>
	void PlaceRewardIcon(Transform parent)
	{
		var icon = UnityEngine.Object.Instantiate(Resources.Load("AnimNewIcon") as GameObject);
		if(_chest.item_id == ItemConfiguration.ITEM_DIAMONDS)
		{
			icon.transform.Find("AnimItemUsual").gameObject.SetActive(false);
			icon.transform.Find("AnimItemPremium").gameObject.SetActive(true);
			icon.transform.Find("AnimItemPremium/AnimItem").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(_chest.item_id).IconName);
			icon.transform.Find("AnimItemPremium/AnimItem/TextCount").GetComponent<Text>().text = "×" + _chest.item_count;
		}
		else
		{
			icon.transform.Find("AnimItemUsual").gameObject.SetActive(true);
			icon.transform.Find("AnimItemUsual").GetComponent<Image>().sprite = GameManager.instance.GetImage(GameConfiguration.GetItem(_chest.item_id).IconName);
			icon.transform.Find("AnimItemUsual/TextCount").GetComponent<Text>().text = "×" + _chest.item_count;
			icon.transform.Find("AnimItemPremium").gameObject.SetActive(false);
		}
		icon.transform.SetParent(parent, false);
		_iconPlaced = true;
	}

	/// <summary>
	/// Spends three of item 3 through TryToBuy and passes the animated opening as its success
	/// action.
	/// </summary>
	public void BuyChest()
	{
		GameManager.instance.gameState.TryToBuy(
            new List<ItemWithCount> { new ItemWithCount { item_id = 3, item_count = 3 } }, 
            "Chest", "0",
            OpenChestWithAnimation,
            true,
			false,
			false,
            "rewardedVideo");
	}

	/// <summary>
	/// Hides every paid-chest control, including the close button, then plays Open; the Complete
	/// event of that animation places the icon.
	/// </summary>
	void OpenChestWithAnimation()
	{
		_payChestPaper.SetActive(false);
		_payChestButton.SetActive(false);
		_payChestAdButton.SetActive(false);
		_payChestCloseButton.SetActive(false);
		_payChestHeader.SetActive(false);
		_payChestText.gameObject.SetActive(false);
		_payChestChest.GetComponent<SkeletonGraphic>().AnimationState.SetAnimation(0, "Open", false);
		_payChestChest.GetComponent<SkeletonGraphic>().AnimationState.Complete += PlacePayRewardIcon;
	}

	void TakeChestReward()
	{
		// The icon is cleared from, and flown from, the icon place of the chest that was opened.
		var iconPlace = _freeChest.activeSelf ? _freeChestIconPlace : _payChestIconPlace;
		Helpers.RemoveAllInactiveChildren(iconPlace);
		GameManager.instance.gameState.AddItems(new List<UserChest>{_chest}, "Chest");
		FlyingIcon.AnimateIcons(new List<UserChest> { _chest }, iconPlace.transform);

		_chest.is_skipped=false;
		_chest.is_taken=true;
		_chest.time_opened = Helpers.GetCurrentTime();
		// Recording today's date keeps Init from offering the free chest again until the day
		// changes.
		GameManager.instance.gameState.LastChestDay = Helpers.GetTodayUnixTime();
		GameManager.instance.gameState.LastChestTime = Helpers.GetCurrentTime();
	}
}
