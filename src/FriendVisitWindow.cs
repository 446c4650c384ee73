/*
 * Shows a message window while the player travels to a friend, returns home or loads a save from
 * the server, with the text chosen by an int payload.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class FriendVisitWindow : Window
{
	public const int TO_FRIEND = 1;
	public const int BACK_HOME = 2;
	public const int LOAD_FROM_SERVER = 3;
	private Text windowText;

	void Awake()
	{
		windowText = transform.Find("Text").GetComponent<Text>();
	}

	public override void Init(System.Object payload, Action callback)
	{
		base.Init(payload, callback);
		// The payload must be a boxed int; any other value selects none of the keys.
		int action = (int)payload;
		string localizeFile = string.Empty;
		switch (action) {
		case FriendVisitWindow.TO_FRIEND:
			localizeFile = "visit_friend";
			break;
		case FriendVisitWindow.BACK_HOME:
			localizeFile = "comeback_home";
			break;
		case FriendVisitWindow.LOAD_FROM_SERVER:
			localizeFile = "settings_save_loading";
			break;
		default:
			break;
		}
		windowText.text = LanguageManager.Instance.GetTextValue(localizeFile);
		// The opening flag is cleared as soon as the text is set.
		IsOpening = false;
	}

	public override void closeWindow(bool immediately = false)
	{
		base.closeWindow(immediately);
		// The closing flag is cleared right after the base close runs.
		IsClosing = false;
	}
}
