using UnityEngine;

/// <summary>
/// Left behind by the Preloader scene for GameManager: the save the server gave at start and the
/// player's ids on the server and on Facebook.
/// </summary>
public class SaveHolder : MonoBehaviour
{
	public static SaveHolder instance;

	public string startSave = string.Empty;
	public long UserDBId;
	public long UserFBId;

	public bool HasStartSave
	{
		get { return !string.IsNullOrEmpty(startSave); }
	}

	/// <summary>
	/// The player's own save, also while at a friend's farm.
	/// </summary>
	public string save
	{
		get { return GameManager.instance.alwaysMyGameState.GetSerialized(); }
	}

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
