/*
 * Runs a workshop that crafts one item on a timer stored in game state as nextWorkshopTime. Once
 * that time has passed, a click collects one unit of nextWorkshopItem and asks WorkshopBonus for a
 * new item; before that, a click opens WorkshopWindow. A floating GUI indicator shows the ready
 * product and follows the building on screen. Update refreshes the indicator every frame and
 * switches the Spine animation between "Working" and "Idle" when the timer state changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Spine.Unity;

public class WorkshopBuilding : Building
{
	/// <summary>
	/// The indicator prefab has children Product1 to Product6. Only Product1 is shown, and only its
	/// image is changed.
	/// </summary>
	private const int PRODUCT_COUNT = 6;
	private GameObject _indicator;
	private Image _productImage;
	private SkeletonAnimation _animation;
	private bool _isIdle = true;

	private void Awake()
	{
		// The skeleton is looked for under ScaleObject first, then as a direct child.
		var building = transform.Find("ScaleObject/Building") ?? transform.Find("Building");
		_animation = building.gameObject.GetComponent<SkeletonAnimation>();

		if (_indicator == null)
		{
			// The indicator is made only once per instance, from the "CraftPanel" resource.
			_indicator = CreateIndicator();
			for (int i = 0; i < PRODUCT_COUNT; i++)
			{
				var product = _indicator.transform.Find("Product" + (i + 1)).gameObject;
				product.SetActive(i == 0);
				if (i == 0)
				{
					_productImage = product.GetComponent<Image>();
				}
			}
		}
	}

	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		base.OnClick(fromSwype, swypeType, swypeItemId);

		if (GameManager.instance.gameState.nextWorkshopTime < Helpers.GetCurrentTime())
		{
			// The reward is always a single unit of the pending workshop item.
			List<ItemWithCount> reward = new List<ItemWithCount>() { new ItemWithCount() { item_id = GameManager.instance.gameState.nextWorkshopItem, item_count = 1 } };
			GameManager.instance.gameState.TryToCollect(reward, "Unknown", 0, () =>
			{
				SoundPlayer.instance.PlayStarSound();
				FlyingIcon.AnimateIcons(reward, transform);
				// The next item is generated only after the collect succeeds.
				WorkshopBonus.GenerateNewItem();
			});
		}
		else
		{
			GameManager.instance.GUI.showWindow("WorkshopWindow");
		}
	}

	private GameObject CreateIndicator()
	{
		GameObject indicator = UnityEngine.Object.Instantiate(Resources.Load("CraftPanel") as GameObject);
		indicator.SetActive(true);
		// Passing false keeps the prefab's local layout instead of its world position.
		indicator.transform.SetParent(GameManager.instance.GUI.timerIndicators.transform, false);

		indicator.GetComponent<Button>().onClick.AddListener(() =>
		{
			// Taps are ignored while visiting a friend's farm.
			if (!GameManager.instance.atFriendsFarm)
			{
				this.ProcessTouch();
			}
		});

		return indicator;
	}

	private void OnDestroy()
	{
		// The indicator lives under the GUI, not under the building, so it goes with the building.
		Destroy(_indicator);
	}

	public override void updateBuilding(bool onCreate = false)
	{
		base.updateBuilding(onCreate);
		UpdateReadyCraftIndicator();
	}

	public override void Update()
	{
		base.Update();
		UpdateReadyCraftIndicator();
		UpdateBuildingState();
	}

	private void UpdateBuildingState()
	{
		// Nothing animates until the building is finalized.
		if (!userBuilding.Finalized)
		{
			return;
		}

		// _isIdle limits SetAnimation to actual transitions. Calling it every frame would restart
		// the looping animation each time.
		if (_isIdle && GameManager.instance.gameState.nextWorkshopTime > Helpers.GetCurrentTime())
		{
			_isIdle = false;
			_animation.state.SetAnimation(0, "Working", true);
		}

		if (!_isIdle && GameManager.instance.gameState.nextWorkshopTime <= Helpers.GetCurrentTime())
		{
			_isIdle = true;
			_animation.state.SetAnimation(0, "Idle", true);
		}
	}

	private void UpdateReadyCraftIndicator()
	{
		// The indicator shows only for a finalized building whose timer has passed, meaning an
		// item is ready to collect.
		if (!userBuilding.Finalized || GameManager.instance.gameState.nextWorkshopTime > Helpers.GetCurrentTime())
		{
			_indicator.SetActive(false);
			return;
		}

		_indicator.SetActive(true);

		UpdateIndicatorPosition();
		UpdateIndicatorContent();
	}

	private void UpdateIndicatorContent()
	{
		var item = WorkshopBonus.Reward;
		if (item == null)
		{
			return;
		}

		// The icon comes from the pending reward's IconName.
		_productImage.sprite = GameManager.instance.GetImage(item.IconName);
	}

	private void UpdateIndicatorPosition()
	{
		if (!_indicator.activeSelf)
		{
			return;
		}

		Vector2 pos;
		// The anchor is tutorialArrowPosition if set, then topCornerPosition, else the building
		// itself. Its world point is projected to the screen, then into the GUI's local space.
		if (tutorialArrowPosition != null)
		{
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
				GameManager.instance.GUI.transform as RectTransform,
				Camera.main.WorldToScreenPoint(tutorialArrowPosition.transform.parent.TransformPoint(tutorialArrowPosition.transform.localPosition)),
				Camera.main,
				out pos);
		}		
		else if(topCornerPosition != null)
		{
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
				GameManager.instance.GUI.transform as RectTransform,
				Camera.main.WorldToScreenPoint(topCornerPosition.transform.parent.TransformPoint(topCornerPosition.transform.localPosition)),
				Camera.main,
				out pos);
		}
		else
		{
			RectTransformUtility.ScreenPointToLocalPointInRectangle(
				GameManager.instance.GUI.transform as RectTransform,
				Camera.main.WorldToScreenPoint(transform.parent.TransformPoint(transform.localPosition)),
				Camera.main,
				out pos);
		}
		_indicator.transform.localPosition = pos;
	}
}
