/*
 * A building that flies a looping path while a flying-chest video is available and opens the video
 * ad window when clicked. The static CheckConditions, which does nothing at a friend's farm or in
 * a dungeon, either starts the flight with FirstFlyTime or returns the chest to the position saved
 * in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Boomlagoon.JSON;

public class AdsChest : Building {

	public const int ADS_LEVEL = 12;
	public List<GameObject> Waypoints;
	public bool IsFlying;

	public float FirstFlyTime = 20F;
	public float CycleFlyTime = 20F;

	private Vector3 _startPosition;

	void Awake(){
		base.Awake();
		_startPosition = transform.localPosition;
	}

	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0) {
		GameManager.instance.GUI.showWindow("VideoAD");
	}

	public void AnimateFly(float time) {
		if (IsFlying) {
			return;
		}

		IsFlying = true;

		Vector3[] points = new Vector3[Waypoints.Count];

		for (int i = 0; i < Waypoints.Count; i++) {
			// Each waypoint is converted through world space into the local space of the chest's
			// parent, because the path tween moves localPosition.
			points[i] = transform.parent.InverseTransformPoint(Waypoints[i].transform.parent.TransformPoint(Waypoints[i].transform.localPosition));
		}
		transform.DOLocalPath(points, time, PathType.CatmullRom, PathMode.Sidescroller2D).SetEase(Ease.Linear)
			.OnComplete(delegate () {
				// Clearing the flag before the recursive call lets the next lap start; while it is
				// set, IsFlying blocks a second tween.
				IsFlying = false;
				this.AnimateFly(CycleFlyTime);
			});
	}

	public void SetToStartPosition() {
		DOTween.Kill(transform, false);
		transform.localPosition = _startPosition;
		IsFlying = false;
	}

	public static void CheckConditions() {
		if (GameManager.instance.atFriendsFarm) {
			return;
		}
		if (GameManager.instance.atDungeon) {
			return;
		}
		if (AdsHelpers.HasVideoToPlay("flyingChest")) {
			Debug.Log("Ads FLYING!!!");
			GameManager.instance.GUI.AdsChest.GetComponent<AdsChest>().AnimateFly(GameManager.instance.GUI.AdsChest.GetComponent<AdsChest>().FirstFlyTime);
		} else {
			GameManager.instance.GUI.AdsChest.GetComponent<AdsChest>().SetToStartPosition();
		}
	}
}
