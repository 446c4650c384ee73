/*
 * A building whose click opens the "TeaserWindow" window with payload 3 and an empty callback,
 * whatever the swipe arguments are.
 */
using UnityEngine;
using SmartLocalization;
using Boomlagoon.JSON;

public class AirportBuilding : Building {
	public const int AIRPORT_LEVEL = 50;
	private static System.Action _job;


	public override void OnClick(bool fromSwype = false, string swypeType = "", int swypeItemId = 0) {
		GameManager.instance.GUI.showWindow("TeaserWindow", 3, () => { });
	}
}
