/*
 * Spawns short-lived GUI icons that fly from a tapped object to the GUI counter or button that
 * matches what was gained, then update that target and destroy themselves. AnimateIcons and
 * AnimateBuilding convert the initiator's position into GUI space and pass it to Fly. Fly
 * instantiates the prefab, sets its sprite and "+count" text, and starts the DoAnimation
 * coroutine, delayed by the icon's queue index. DoAnimation picks a target, tweens the icon there,
 * then refreshes counters or notifies FlyStorage or the hero diary. The static
 * ExpForNewLevelIsFlying flag is raised in Fly when an exp gain crosses the level threshold and
 * lowered when that exp icon lands.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FlyingIcon : MonoBehaviour
{
	public static void AnimateIcons<T>(List<T> items, Transform initiatorTransform)
	{
		List<ItemWithCount> itemsWithCount = items.Select(rewardItem => rewardItem as ItemWithCount).ToList();
		if (itemsWithCount.Count > 0) {
			// OrderBy is stable, so super items move to the end and the rest keep their order,
			// e.g. [super, coins, exp] becomes [coins, exp, super].
			itemsWithCount = itemsWithCount.OrderBy(item => {
				return GameConfiguration.GetItem(item.item_id).item_type == ItemConfiguration.ITEM_TYPE_SUPER_ITEM ? 1 : 0;
			}).ToList();
			// count is the queue index that staggers the start of each icon.
			int count = 0;
			foreach (var item in itemsWithCount) {
				Fly(item.item_id, item.item_count, FlyingIcon.CATEGORY_ITEM, Helpers.ConvertLocalGUIPointInObjectToOtherObject(initiatorTransform.parent, initiatorTransform.localPosition, GameManager.instance.GUI.gameObject), count);
				// A doubled mine reward flies a second, green copy at index count + 1, the same
				// index the next item gets, so the two start together.
				if (item is UserMineReward && (item as UserMineReward).shouldDouble) {
					Fly(item.item_id, item.item_count, FlyingIcon.CATEGORY_ITEM, Helpers.ConvertLocalGUIPointInObjectToOtherObject(initiatorTransform.parent, initiatorTransform.localPosition, GameManager.instance.GUI.gameObject), count + 1, true);
				}
				count++;
			}
		}
	}

	public static void AnimateBuilding(int buildingId, Transform initiatorTransform)
	{
		// Count 0 leaves the "+N" text empty, and the default index 0 starts the flight with no
		// delay.
		Fly(buildingId, 0, FlyingIcon.CATEGORY_BUILDING, Helpers.ConvertLocalGUIPointInObjectToOtherObject(initiatorTransform.parent, initiatorTransform.localPosition, GameManager.instance.GUI.gameObject));
	}

	private static void Fly(int itemId, int itemCount, int itemCategory, Vector3 startPosition, int index = 0, bool isGreen = false)
	{
		// The game state is read as already including the gain, so previousExp is the value before
		// it; with a threshold of 100, exp 105 and a gain of 10, previousExp is 95 and the flag is
		// raised.
		if (itemId == ItemConfiguration.ITEM_EXP) {
			int currentLevel = GameManager.instance.gameState.getUserLevel();
			LevelConfiguration currentLevelConfiguration = GameConfiguration.levels.dict[currentLevel];
			int exp = GameManager.instance.gameState.getItemCount(ItemConfiguration.ITEM_EXP);
			int previousExp = exp - itemCount;
			bool expIncreasesLevel = exp >= currentLevelConfiguration.exp && previousExp < currentLevelConfiguration.exp;
			if (expIncreasesLevel) {
				FlyingIcon.ExpForNewLevelIsFlying = true;
			}
		}

		// A new prefab instance is loaded from Resources for every icon.
		FlyingIcon flyingIcon = ((GameObject)Instantiate(Resources.Load("FlyingIcon"))).GetComponent<FlyingIcon>();
		// Passing false keeps local coordinates, so the GUI-space start position set next is used
		// as is.
		flyingIcon.transform.SetParent(GameManager.instance.GUI.transform, false);
		flyingIcon.transform.localPosition = startPosition;
		flyingIcon.SetIcon(itemId, itemCount, itemCategory, isGreen);
		// SetIcon must run first, because the coroutine reads the itemId and itemCategory it
		// stores.
		flyingIcon.AnimateIcon(index);

		ItemConfiguration item = GameConfiguration.GetItem(itemId);
		if (item.item_type == ItemConfiguration.ITEM_TYPE_SUPER_ITEM) {
			flyingIcon.animator.Play("IconAppearPremium");
		}

		if (itemCategory == FlyingIcon.CATEGORY_ITEM) {
			// Warehouse icons are registered with FlyStorage here and handed back to it through
			// BeforeDestroy when they land.
			if (ItemConfiguration.IsWarehouseItem(itemId)) {
				GameManager.instance.GUI.FlyStorage.GetComponent<FlyStorage>().AddIcon(flyingIcon.gameObject, itemId, itemCount);
			} else if (ItemConfiguration.IsHeroReputation(itemId)) {
				flyingIcon.transform.Find("Text").gameObject.SetActive(false);
				Int32 heroId = HeroConfiguration.HeroReputationToHeroId(itemId);
				// The diary is shown with the reputation from before this gain.
				int reputation = GameManager.instance.gameState.getItemCount(itemId) - itemCount;
				GameManager.instance.GUI.ShowDiaryHero(heroId, reputation);
			}
		}
	}

	private void SetIcon(int itemId, int itemCount, int itemCategory, bool isGreen)
	{
		this.itemId = itemId;
		this.itemCount = itemCount;
		this.itemCategory = itemCategory;
		string iconName = string.Empty;
		switch (itemCategory) {
		case FlyingIcon.CATEGORY_ITEM:
			iconName = GameConfiguration.GetItem(itemId).IconName;
			break;
		case FlyingIcon.CATEGORY_BUILDING:
			iconName = GameConfiguration.GetBuilding(itemId).IconName;
			break;
		default:
			break;
		}

		// The green tint marks the doubled copy of a mine reward.
		text.color = isGreen ? Helpers.ConvertColor(190, 250, 132) : Color.white;
		text.text = itemCount != 0 ? "+" + itemCount : string.Empty;
		image.sprite = GameManager.instance.GetImage(iconName);
		premiumImage.sprite = GameManager.instance.GetImage(iconName);
	}

	private void AnimateIcon(int animationNumber)
	{
		// The animator stays frozen until the queue delay in DoAnimation runs out.
		animator.speed = 0;
		StartCoroutine("DoAnimation", animationNumber);
	}

	private void Update()
	{
		// Raising the icon to last sibling every frame keeps it drawn above GUI elements added
		// later.
		transform.SetAsLastSibling();
	}

	private IEnumerator DoAnimation(int iconQueuePosition)
	{
		// Each queue slot adds 0.3 s, e.g. index 2 waits 0.6 s.
		yield return new WaitForSeconds(ANIMATION_DELAY * iconQueuePosition);
		GetComponent<Animator>().speed = 1;

		ItemConfiguration item = GameConfiguration.GetItem(itemId);
		Vector3[] path = null;
		// Super items match none of the branches below and keep path null; they use the fixed
		// two-stage move further down instead.
		switch (itemCategory) {
		case FlyingIcon.CATEGORY_ITEM:
			if (item.item_type == ItemConfiguration.ITEM_TYPE_COLLECTION) {
				path = CreateSubPath(GameManager.instance.GUI.normalMode.dungeonButton.transform, 100, 50);
			} else if (itemId == ItemConfiguration.ITEM_EXP) {
				SoundPlayer.instance.PlayStarSound();
				path = CreateSubPath(GameManager.instance.GUI.transform.Find("SafeAreaContainer/NormalModeGUI/ExpProgress/Image"), 50, 100);
			} else if (itemId == ItemConfiguration.ITEM_MONEY) {
				path = CreateSubPath(GameManager.instance.GUI.transform.Find("SafeAreaContainer/NormalModeGUI/CoinsCounter/Image"), -50, 100);
			} else if (itemId == ItemConfiguration.ITEM_DIAMONDS) {
				path = CreateSubPath(GameManager.instance.GUI.transform.Find("SafeAreaContainer/NormalModeGUI/CrystalsCounter/Image"), -50, 100);
			} else if (itemId == ItemConfiguration.ITEM_TICKET) {
				path = CreateSubPath(GameManager.instance.GUI.transform.Find("SafeAreaContainer/NormalModeGUI/TicketsCounter/Image"), -50, 100);
			} else if (itemId == ItemConfiguration.ITEM_SUITCASE_DIAMONDS) {
				path = CreateSubPath(GameManager.instance.GUI.transform.Find("SafeAreaContainer/NormalModeGUI/Actions/ActionBag"), -50, 100);
			}else if (ItemConfiguration.IsHeroReputation(itemId)) {
				path = CreateSubPath(GameManager.instance.GUI.normalMode.diaryButton.transform, -50, -100);
			}else if (item.item_type != ItemConfiguration.ITEM_TYPE_SUPER_ITEM) {
				path = CreateSubPath(GameManager.instance.GUI.FlyStorage.transform, 50, 100);
			}
			break;

		case FlyingIcon.CATEGORY_BUILDING:
			// The shop target depends on whether the player is in the dungeon.
			Transform shop = (!GameManager.instance.atDungeon) ? GameManager.instance.GUI.normalMode.shopButton.transform : GameManager.instance.GUI.normalMode.shopDungeonButton.transform;
			path = CreateSubPath(shop, -50, 100);
			break;

		default:
			break;
		}

		if(item.item_type != ItemConfiguration.ITEM_TYPE_SUPER_ITEM){
			// The icon holds for 0.5 s, then follows a Catmull-Rom curve for 1.2 s, easing in so
			// it speeds up toward the target.
			DOTween.Sequence()
				.AppendInterval(0.5f)
				.Append(transform.DOLocalPath(path, 1.2f, PathType.CatmullRom, PathMode.Sidescroller2D, 100).SetEase(Ease.InCubic))
				.OnComplete(() => {
					if (itemCategory == FlyingIcon.CATEGORY_ITEM) {
						if (itemId == ItemConfiguration.ITEM_EXP) {
							// The flag is lowered before the exp bar updates with the gained
							// amount.
							FlyingIcon.ExpForNewLevelIsFlying = false;
							GameManager.instance.GUI.UpdateExpBar(false, itemCount);
						} else if (itemId == ItemConfiguration.ITEM_MONEY || itemId == ItemConfiguration.ITEM_DIAMONDS || itemId == ItemConfiguration.ITEM_TICKET || itemId == ItemConfiguration.ITEM_ENERGY) {
							GameManager.instance.GUI.normalMode.UpdateGUICounter(false, itemId, itemCount);
						}

						if (ItemConfiguration.IsWarehouseItem(itemId)) {
							GameManager.instance.GUI.FlyStorage.GetComponent<FlyStorage>().BeforeDestroy(gameObject);
						} else if (ItemConfiguration.IsHeroReputation(itemId)) {
							GameManager.instance.GUI.AnimateHeroReputation(HeroConfiguration.HeroReputationToHeroId(itemId));
						}
					}
					// The icon removes itself once its landing work is done.
					Destroy(gameObject);
				});
		} else {
			// Super items first move to the GUI centre, then fly to the new-hero countdown, about
			// 3 s in total.
			Transform heroCountdownTransform = GameManager.instance.GUI.transform.Find("SafeAreaContainer/NormalModeGUI/LeftSidebar/NewHeroCountdown");
			Vector2 newHeroCountdownPosition = Helpers.ConvertLocalGUIPointInObjectToOtherObject(heroCountdownTransform.parent, heroCountdownTransform.localPosition, GameManager.instance.GUI.gameObject);

			DOTween.Sequence()
				.Append(transform.DOLocalMove(Vector3.zero, 0.41f))
				.AppendInterval(0.93f)
				.Append(transform.DOLocalMove(newHeroCountdownPosition, 1.0f))
				.AppendInterval(0.66f)
				.OnComplete(() => {
					if (ItemConfiguration.IsWarehouseItem(itemId)) {
						GameManager.instance.GUI.FlyStorage.GetComponent<FlyStorage>().BeforeDestroy(gameObject);
					}
					Destroy(gameObject);
				});
		}
	}

	private Vector3[] CreateSubPath(Transform targetTransform, int deltaX, int deltaY)
	{
		Vector2 targetPosition = Helpers.ConvertLocalGUIPointInObjectToOtherObject(targetTransform.parent, targetTransform.localPosition, GameManager.instance.GUI.gameObject);

		// DOLocalPath starts from the current position, so the icon arcs through the offset point;
		// an icon at (0,0) with deltas (-50,100) passes (-50,100) before reaching the target.
		var path = new Vector3[] {
			new Vector3(transform.localPosition.x + deltaX, transform.localPosition.y + deltaY, 0),
			new Vector3(targetPosition.x, targetPosition.y, 0)
		};
		return path;
	}

	/// <summary>
	/// The category chooses whether the id is looked up as an item or a building and which targets
	/// apply.
	/// </summary>
	public const int CATEGORY_ITEM = 1;
	public const int CATEGORY_BUILDING = 2;
	/// <summary>
	/// Seconds of delay per position in the icon queue.
	/// </summary>
	public const float ANIMATION_DELAY = 0.3f;

	private int itemId = 0;
	private int itemCount = 0;
	private int itemCategory = 0;
	private int animationDelay = 0;

	[SerializeField]private Text text = null;
	[SerializeField]private Image image = null;
	[SerializeField]private Image premiumImage = null;
    [SerializeField]private GameObject shining = null;
	[SerializeField]private Animator animator = null;
	public static bool ExpForNewLevelIsFlying = false; /* Game elements are looking at exp counter in gui when exp for new level is flying */
}
