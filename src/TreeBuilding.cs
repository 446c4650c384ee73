/*
 * Drives a fruit tree through repeated growth cycles held in a UserTree (startTime, finishTime,
 * growCount). A click harvests when ready, offers clearing when dead, and opens the speed-up panel
 * while growing. Each harvest restarts the timer until maxGrowCount harvests have been made. After
 * that, an expired tree that is not watered counts as dead. Update swaps the stage models, and
 * SetNormalState picks a growth stage from the fraction of time elapsed.
 */
using UnityEngine;
using UnityEngine.UI;

public class TreeBuilding : Building
{
	public GameObject stateOne;
	public GameObject stateTwo;
	public GameObject stateThree;
	public GameObject stateReady;
	public GameObject stateDead;

	public UserTree userTree;

	private GameObject prevActiveObject;

	public override string SpeedUpPlacement
	{
		get
		{
			return "treeAcceleration";
		}
	}

	public override void OnClick (bool fromSwype= false, string swypeType="", int swypeItemId = 0)
	{
		base.OnClick(fromSwype, swypeType, swypeItemId);

		if (isReady)
		{
			PickTree();
			return;
		}

		if (isDead)
		{
			OfferClearing("Tree");
			return;
		}

		if (inProgress)
		{
			GameManager.instance.GUI.ShowSpeedUpPanel(this);
		}
	}

	private void PickTree()
	{
		// The reward table is indexed by the harvest about to happen, which is growCount + 1.
		var reward = GameConfiguration.GetTreeReward(userBuilding.building_id, userTree.growCount + 1);

		GameManager.instance.gameState.TryToCollect(reward,"Tree", userBuilding.building_id, () =>
		{
			FlyingIcon.AnimateIcons(reward, transform);

			var progress = Helpers.GetValuableItemCount(reward);
			GameManager.instance.gameState.achievementCounter.IncrementAchievement(AchievementType.HARVEST_TREE, progress);
			// The count and timer change only after a successful collect. After the last harvest
			// the timer is not restarted, so the expired finishTime makes the tree dead unless it
			// is watered.
			userTree.growCount++;

			if (userTree.growCount < maxGrowCount)
			{
				userTree.startTime = Helpers.GetCurrentTime();
				userTree.finishTime = Helpers.GetCurrentTime() + growTime;
			}
		});
	}

	public int growTime
	{
		get
		{
			// specific_2 is the base growth duration, which an active subscription may shorten.
			int t = userBuilding.configuration.specific_2;

			if (GameManager.instance.gameState.HasActiveSubscriptions())
			{
				t = SubscriptionConfiguration.SpeedUpProduction(t);
			}

			return t;
		}
	}

	public int maxGrowCount
	{
		get
		{
			return userBuilding.configuration.specific_1;
		}
	}

	public bool isDead
	{
		get
		{
			// A finishTime of 0 means no timer has started, and then the tree is neither dead,
			// ready nor in progress.
			return userTree != null && userTree.finishTime > 0 && userTree.finishTime <= Helpers.GetCurrentTime()
				&& userTree.growCount >= maxGrowCount && !userTree.isWatered;
		}
	}

	public bool isReady
	{
		get
		{
			return userTree != null && !isDead && userTree.finishTime > 0 && userTree.finishTime <= Helpers.GetCurrentTime();
		}
	}

	public bool inProgress
	{
		get
		{
			return userTree != null && !isDead && userTree.finishTime > 0 && userTree.finishTime > Helpers.GetCurrentTime();
		}
	}

	public override void Update()
	{
		base.Update();

		if (prevActiveObject != stateDead && isDead)
		{
			prevActiveObject = stateDead;

			stateOne.SetActive(false);
			stateTwo.SetActive(false);
			stateThree.SetActive(false);
			stateReady.SetActive(false);
			stateDead.SetActive(true);

			return;
		}

		// No value can equal all three stage objects at once, so this test reduces to inProgress,
		// and SetNormalState runs every frame while the tree grows.
		if ((prevActiveObject != stateOne || prevActiveObject != stateTwo || prevActiveObject != stateThree) && inProgress)
		{
			SetNormalState();
			return;
		}

		// prevActiveObject is not updated in this branch, so it repeats each frame while the tree
		// is ready.
		if (prevActiveObject != stateReady && isReady)
		{
			stateOne.SetActive(false);
			stateTwo.SetActive(false);
			stateThree.SetActive(false);
			stateReady.SetActive(true);
			stateDead.SetActive(false);
		}
	}

	private void SetNormalState()
	{
		stateOne.SetActive(false);
		stateTwo.SetActive(false);
		stateThree.SetActive(false);
		stateReady.SetActive(false);
		stateDead.SetActive(false);

		// On the first growth with 300 s total, elapsed time under 100 shows stage one, 100 to 199
		// shows stage two, and 200 to 300 shows stage three. Later growths use halves: under 150
		// shows stage two, otherwise stage three.
		float currentGrowTime = (userTree.finishTime - userTree.startTime);
		float currentFarmTime = (Helpers.GetCurrentTime() - userTree.startTime);

		if (userTree.growCount == 0)
		{
			if (currentFarmTime < currentGrowTime / 3d)
			{
				prevActiveObject = stateOne;
				stateOne.SetActive(true);
			}
			else if (currentFarmTime >= currentGrowTime / 3d && currentFarmTime < currentGrowTime * 2f / 3d)
			{
				prevActiveObject = stateTwo;
				stateTwo.SetActive(true);
			}
			else if (currentFarmTime >= currentGrowTime * 2f / 3d && currentFarmTime <= currentGrowTime)
			{
				prevActiveObject = stateThree;
				stateThree.SetActive(true);
			}
		}
		else
		{
			if (currentFarmTime < currentGrowTime / 2d)
			{
				prevActiveObject = stateTwo;
				stateTwo.SetActive(true);
			}
			else
			{
				prevActiveObject = stateThree;
				stateThree.SetActive(true);
			}
		}
	}

	public override void OnCreateBuilding()
	{
		base.OnCreateBuilding();
		// A tree already saved under this building id is reused. Otherwise a new one is created
		// and registered in treesHolder.
		var savedTree = GameManager.instance.gameState.GetUserTree(userBuilding.id);

		if (savedTree == null)
		{
			userTree = new UserTree(this);
			GameManager.instance.gameState.treesHolder.add(userTree);
		}
		else
		{
			userTree = savedTree;
		}
	}

	public override void updateBuilding(bool onCreate=false)
	{
		// The base update always gets false, and the tree is reloaded from game state only on
		// creation.
		base.updateBuilding(false);

		if (!onCreate)
		{
			return;
		}

		userTree = GameManager.instance.gameState.GetUserTree(userBuilding.id);
	}

	public override void RemoveBuilding()
	{
		// The tree is unregistered before the base removal runs.
		GameManager.instance.gameState.treesHolder.delete(userTree);
		base.RemoveBuilding();
	}
}
