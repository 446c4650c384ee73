using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Name and picture of a friend record (the server's JSON), taken from the Facebook info loaded
/// by GameManager when there is one.
/// </summary>
public static class SocialHelpers
{
	public static string GetUsername(JSONObject user)
	{
		string facebookId = FacebookId(user);
		if (facebookId != null && GameManager.instance.facebookInfo.ContainsKey(facebookId) && GameManager.instance.facebookInfo[facebookId].HasField("first_name"))
		{
			return GameManager.instance.facebookInfo[facebookId]["first_name"].str;
		}
		return user.HasField("username") ? user["username"].str : string.Empty;
	}

	/// <summary>
	/// Shows the user's picture on the avatar's Image; while it is not loaded yet, the avatar is
	/// listed under the Facebook id in waitingAvatars.
	/// </summary>
	public static void SetUserpic(JSONObject user, GameObject avatar, Dictionary<string, List<GameObject>> waitingAvatars)
	{
		string facebookId = FacebookId(user);
		if (facebookId == null)
		{
			return;
		}
		if (GameManager.instance.facebookPictures.ContainsKey(facebookId))
		{
			avatar.GetComponent<Image>().sprite = GameManager.instance.facebookPictures[facebookId];
		}
		else
		{
			if (!waitingAvatars.ContainsKey(facebookId))
			{
				waitingAvatars[facebookId] = new List<GameObject>();
			}
			waitingAvatars[facebookId].Add(avatar);
		}
	}

	private static string FacebookId(JSONObject user)
	{
		return user != null && user.HasField("facebook_id") && !user["facebook_id"].IsNull ? user["facebook_id"].i.ToString() : null;
	}
}
