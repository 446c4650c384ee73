/*
 * Lets the player spend one mining tool while no rewards are pending, then shows carts that are
 * tapped to collect the rewards. The game state's mineRewardHolder list is the shared record that
 * Init, TryToUseItem and PickCart rebuild or consume. disabledCarts tracks which cart indexes
 * cannot be picked. After each mining or collection, the placed MineBuilding is told to
 * UpdateState, and the tool panel returns once the list is empty.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

public class MineWindow : Window
{
	[SerializeField] private List<GameObject> carts = new List<GameObject>();
	/// <summary>
	/// Indexes of carts that are hidden or already unloaded; PickCart ignores taps on these and
	/// uses their count to detect the last visible cart.
	/// </summary>
	private List<int> disabledCarts = new List<int>(){ 0, 1, 2 };

	private Building mineBuilding;

	private List<ItemConfiguration> mineTools;

	[SerializeField]
	private GameObject rockPlantPanel;
	[SerializeField]
	private Text rockPlantTimer;
	[SerializeField]
	private Text rockPlantReady;

	/// <summary>
	/// Last shown cooldown value, so the labels are only rewritten when the remaining seconds
	/// change, not every frame.
	/// </summary>
	private int prevTime = 0;

	protected void Awake()
	{
		carts.Add(transform.Find("Cart1").gameObject);
		carts.Add(transform.Find("Cart2").gameObject);
		carts.Add(transform.Find("Cart3").gameObject);

		mineTools = new List<ItemConfiguration>()
		{
			GameConfiguration.GetItem(ItemConfiguration.ITEM_MINE_PICK),
			GameConfiguration.GetItem(ItemConfiguration.ITEM_MINE_SQUIB),
			GameConfiguration.GetItem(ItemConfiguration.ITEM_MINE_DYNAMITE)
		};
	}

	void Update()
	{
		if (RockPlantBonus.HasRockPlant)
		{
			rockPlantPanel.SetActive(true);
			var diffTime = GameManager.instance.gameState.nextRockPlantCooldown - Helpers.GetCurrentTime();
			if (diffTime != prevTime)
			{
				if (diffTime > 0)
				{
					rockPlantTimer.gameObject.SetActive(true);
					rockPlantReady.gameObject.SetActive(false);
					rockPlantTimer.text = Helpers.SecondsToHHMMSS(diffTime);
				}
				else
				{
					rockPlantTimer.gameObject.SetActive(false);
					rockPlantReady.gameObject.SetActive(true);
				}
				prevTime = diffTime;
			}
		}
		else
		{
			rockPlantPanel.SetActive(false);
		}
	}

	public override void Init(object payload, System.Action callback)
	{
		base.Init(payload, callback);

		this.mineBuilding = (Building)payload;

		disabledCarts.Clear();
		foreach (var cart in carts)
			cart.SetActive(false);

		disabledCarts.Add(0);
		disabledCarts.Add(1);
		disabledCarts.Add(2);

		// Reward index i selects cart i, so the pending list must not be longer than the cart
		// list. With an empty list, all carts stay disabled and the tool panel is offered instead.
		for (var i = 0; i < GameManager.instance.gameState.mineRewardHolder.list.Count; i++)
		{
			carts[i].SetActive(true);
			carts[i].GetComponent<Animator>().Play("Cart" + (i + 1) + "_idle");
			disabledCarts.Remove(i);
		}

		if (GameManager.instance.gameState.mineRewardHolder.list.Count == 0)
		{
			DrawBottomPanel();
		}
	}

	private void DrawBottomPanel()
	{
		GameManager.instance.GUI.ShowBottomPanel(mineBuilding, mineTools, (object itemConfiguration) =>
		{
			TryToUseItem(itemConfiguration as ItemConfiguration);
		});
	}

	private void TryToUseItem(ItemConfiguration itemConfiguration)
	{
		if (GameManager.instance.gameState.mineRewardHolder.list.Count == 0)
		{

			var payWith = new List<ItemWithCount>()
			{
				new ItemWithCount()
				{
					item_id = itemConfiguration.id,
					item_count = 1
				}
			};

			// Charges one unit of the chosen tool; everything that follows sits in the callback
			// handed to TryToBuy.
			GameManager.instance.gameState.TryToBuy(payWith, "Mine", "0", () =>
			{
				disabledCarts.Clear();
				disabledCarts.Add(0);
				disabledCarts.Add(1);
				disabledCarts.Add(2);

				GameManager.instance.gameState.UseMineTool(itemConfiguration);

				// This loop reads the reward list after UseMineTool, so that call must come first.
				// Diamond rewards get no cart: for non-diamond, diamond, non-diamond, carts 1 and
				// 3 arrive and cart 2 stays disabled.
				for (var i = 0; i < GameManager.instance.gameState.mineRewardHolder.list.Count; i++)
				{
					if (GameManager.instance.gameState.mineRewardHolder.list[i].item_id != ItemConfiguration.ITEM_DIAMONDS)
                    {
                        carts[i].SetActive(true);
                        carts[i].GetComponent<Animator>().Play("Cart" + (i + 1) + "_ArriveFull");
                        disabledCarts.Remove(i);
                    }
				}

				var mineBuildingObject = GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_MINE)[0];
				var placedMineBuilding = GameManager.instance.location.PlacedBuildings[mineBuildingObject].GetComponent<MineBuilding>();
				placedMineBuilding.UpdateState();

				GameManager.instance.GUI.Panels["BottomItemsPanel"].GetComponent<BottomPanel>().Init(mineBuilding, mineTools, (object itemConfiguration1) =>
				{
					TryToUseItem(itemConfiguration1 as ItemConfiguration);
				});
				GameManager.instance.GUI.HideAllPanels();

			}, true, false, false, "miningInTheMine");
		}
	}

	public override void closeWindow(bool immediately = false)
	{
		// Unless forced, closing is refused while CanBeClosed is false.
		if (!immediately && !CanBeClosed) return;

		base.closeWindow(immediately);

		GameManager.instance.GUI.HideAllPanels();
	}

	public void PickCart(int cartId)
	{
		if (disabledCarts.Contains(cartId))
			return;

		var rewards = new List<UserMineReward>();
		// Two disabled indexes means the tapped cart is the last visible one, so it collects every
		// pending reward, including diamonds that had no cart. Otherwise it takes the first
		// non-diamond reward, or the first reward if all are diamonds.
		if (disabledCarts.Count == 2)
		{
			rewards = GameManager.instance.gameState.mineRewardHolder.list;
		}
		else
		{
			foreach (var item in GameManager.instance.gameState.mineRewardHolder.list)
			{
				if (item.item_id != ItemConfiguration.ITEM_DIAMONDS)
				{
					rewards.Add(item);
					break;
				}
			}
			if (rewards.Count == 0 && GameManager.instance.gameState.mineRewardHolder.list.Count > 0)
			{
				rewards.Add(GameManager.instance.gameState.mineRewardHolder.list[0]);
			}
		}

		// Copies keep the pre-doubling counts for the flying icons, while the collected rewards
		// get item_count doubled when shouldDouble is set, e.g. 5 shown and 10 collected.
		var flyingReward = new List<UserMineReward>();
		foreach (var item in rewards)
		{
			flyingReward.Add(new UserMineReward { item_id = item.item_id, item_count = item.item_count, shouldDouble = item.shouldDouble });
			if (item.shouldDouble)
			{
				item.item_count *= 2;
			}
		}

		GameManager.instance.gameState.TryToCollect(rewards, "Mine", 0, () =>
		{
			FlyingIcon.AnimateIcons(flyingReward, carts[cartId].transform);
			// With several rewards the whole pending list is emptied, recording each entry's
			// achievement; with one, only that entry is removed.
			if (rewards.Count > 1)
			{
				while (GameManager.instance.gameState.mineRewardHolder.list.Count > 0)
				{
					UpdateAchievement(GameManager.instance.gameState.mineRewardHolder.list[0]);
					GameManager.instance.gameState.mineRewardHolder.delete(GameManager.instance.gameState.mineRewardHolder.list[0]);
				}
			}
			else if (rewards.Count > 0)
			{

				UpdateAchievement(rewards[0]);
				GameManager.instance.gameState.mineRewardHolder.delete(rewards[0]);
			}

			carts[cartId].GetComponent<Animator>().Play("Cart" + (cartId + 1) + "_Unload");
			disabledCarts.Add(cartId);

			var mineBuildingObject = GameManager.instance.gameState.GetBuildingsByType(BuildingConfiguration.BUILDING_TYPE_MINE)[0];
			var mineBuilding = GameManager.instance.location.PlacedBuildings[mineBuildingObject].GetComponent<MineBuilding>();
			mineBuilding.UpdateState();

			// The cart was marked disabled above; once nothing remains, the tool panel returns for
			// the next mining.
			if (GameManager.instance.gameState.mineRewardHolder.list.Count == 0)
			{
				DrawBottomPanel();
			}
		}, true, false);
	}

	private void UpdateAchievement(UserMineReward reward)
	{
		// Diamond rewards count toward PickToyBlocks and all other items toward PickMetals, each
		// by the reward's item_count.
		if(reward.item_id == ItemConfiguration.ITEM_DIAMONDS){
			GameManager.instance.gameState.achievementCounter.IncrementAchievement((int)AchievementConfiguration.Action.PickToyBlocks, reward.item_count);
		} else {
			GameManager.instance.gameState.achievementCounter.IncrementAchievement((int)AchievementConfiguration.Action.PickMetals, reward.item_count);
		}
	}
}
