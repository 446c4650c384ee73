/*
 * Building whose click only runs the base handling and logs a debug message.
 */
using UnityEngine;

public class DecorBuilding : Building {

	public override void OnClick (bool fromSwype = false, string swypeType = "", int swypeItemId = 0)
	{
		base.OnClick (fromSwype, swypeType, swypeItemId);
		Debug.Log ("Decor click");
	}
}
