using System;

/// <summary>
/// An extension of the map: building until finishTime, then waiting to be finalized, then ready.
/// </summary>
[Serializable]
public class UserExtension: BaseIdClass
{
	public int extensionId;
	public int startTime;
	public int finishTime;
	public bool isReady;

	public bool isBuilding
	{
		get { return !isReady && finishTime > Helpers.GetCurrentTime(); }
	}

	public bool needFinalize
	{
		get { return !isReady && finishTime > 0 && finishTime <= Helpers.GetCurrentTime(); }
	}
}
