using System;
using UnityEngine;

/// <summary>
/// The device description sent to the server with every save.
/// </summary>
[Serializable]
public class SystemInfoContainer
{
	public string deviceModel;
	public string operatingSystem;
	public int systemMemorySize;
	public string appVersion;

	public void setSystemInformation()
	{
		deviceModel = SystemInfo.deviceModel;
		operatingSystem = SystemInfo.operatingSystem;
		systemMemorySize = SystemInfo.systemMemorySize;
		appVersion = Application.version;
	}
}
