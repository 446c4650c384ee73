using System;
using UnityEngine;

/// <summary>
/// The id this installation sends to the game server: made once and kept in PlayerPrefs.
/// </summary>
public static class DeviceIdentifier
{
	private const string KEY = "device_id";

	public static string DeviceId
	{
		get
		{
			string id = PlayerPrefs.GetString(KEY, string.Empty);
			if (string.IsNullOrEmpty(id))
			{
				id = Guid.NewGuid().ToString("N");
				PlayerPrefs.SetString(KEY, id);
				PlayerPrefs.Save();
			}
			return id;
		}
	}
}
