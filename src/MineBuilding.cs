/*
 * Scene object for the mine building. Below user level MINE_LEVEL, a touch opens a teaser window
 * and the old mine model is shown. From that level on, touches go through the base building
 * handling and open the Mine window. UpdateState then shows the animated mine, whose idle loop
 * shows whether mine rewards are waiting.
 */
using UnityEngine;
using Spine.Unity;

public class MineBuilding : Building
{
	/// <summary>
	/// ProcessTouch and UpdateState both compare against this with &gt;=, so level 15 already
	/// counts as unlocked.
	/// </summary>
	public const int MINE_LEVEL = 15;

	private GameObject _mineOld;
	private GameObject _mine;

	protected void Awake()
	{
		_mineOld = transform.Find("ScaleObject/MineOld").gameObject;
		_mine = transform.Find("ScaleObject/Mine").gameObject;
	}

	public override void OnClick(bool fromSwype=false, string swypeType="", int swypeItemId = 0)
	{
		base.OnClick(fromSwype, swypeType, swypeItemId);
		GameManager.instance.GUI.showWindow("Mine", this, () => {});
	}

	public override void ProcessTouch(bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		// Tutorial gating comes first, so a blocked touch neither opens the teaser nor sends
		// analytics.
		if (GameManager.instance.TutorialEngine.EverythingIsBlocked) return;
		if (!GameManager.instance.TutorialEngine.CanClick(gameObject)) return;

		var userLevel = GameManager.instance.gameState.getUserLevel();

		if(userLevel >= MINE_LEVEL)
		{
			base.ProcessTouch(fromSwype, swypeType, swypeItemId);
		}
		else
		{
			GameManager.instance.GUI.showWindow("TeaserWindow", 2, () => {});
			if(userBuilding != null)
				AnalyticsProcessor.TrackBuildingClick(userBuilding.building_id);
		}
	}

	public override void UpdateState()
	{
		base.UpdateState();
		var userLevel = GameManager.instance.gameState.getUserLevel();

		// At or above the level but not yet finalized, neither branch runs, so whichever model was
		// active stays. Once finalized, the skeleton is reset to its setup pose and a looped idle
		// starts: full while any mine reward is pending, empty otherwise.
		if (userLevel >= MINE_LEVEL && userBuilding.Finalized)
		{
			_mineOld.SetActive(false);
			_mine.SetActive(true);

			_mine.GetComponent<SkeletonAnimation>().skeleton.SetToSetupPose();
			_mine.GetComponent<SkeletonAnimation>().state.ClearTracks();

			if (GameManager.instance.gameState.mineRewardHolder.list.Count > 0)
			{
				_mine.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_full", true);
			}
			else
			{
				_mine.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle_empty", true);
			}
		}
		else if (userLevel < MINE_LEVEL)
		{
			_mineOld.SetActive(true);
			_mine.SetActive(false);
		}
	}
}
