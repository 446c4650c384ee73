using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The Preloader scene's start: takes the server time, the player's ids and the save from the server through
/// the ServerActions beside it, leaves them in SaveHolder (which outlives the scene) and opens the farm.
/// </summary>
public class Preloader : MonoBehaviour
{
	public const string MAIN_SCENE = "UserLocation";

	void Start()
	{
		ServerActions serverActions = GetComponent<ServerActions>();
		serverActions.GetVersions(versionsHandler =>
		{
			Helpers.SetServerTime(JsonUtility.FromJson<Versions>(versionsHandler.text).serverTime);
		});
		serverActions.GetStartInformation(startHandler =>
		{
			JSONObject startInformation = new JSONObject(startHandler.text);
			SaveHolder.instance.UserDBId = startInformation["user_id"].i;
			if (!startInformation["facebook_id"].IsNull)
			{
				SaveHolder.instance.UserFBId = startInformation["facebook_id"].i;
			}
		});
		serverActions.PickSave(DeviceIdentifier.DeviceId, saveHandler =>
		{
			SaveHolder.instance.startSave = saveHandler.text;
			SceneManager.LoadScene(MAIN_SCENE);
		});
	}
}
