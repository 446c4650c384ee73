/*
 * Shows a transition message, choosing the "to_dungeon" or "from_dungeon" text from a bool
 * payload. The base class's IsOpening and IsClosing flags are cleared as soon as the window opens
 * or closes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class DungeonVisitWindow : Window
{
	private Text windowText;

	void Awake()
	{
		windowText = transform.Find("Text").GetComponent<Text>();
	}

	public override void Init(object payload, System.Action callback)
	{
		base.Init(payload, callback);

	    // The unboxing cast throws unless the payload is a boxed bool.
	    bool toDungeon = (bool) payload;

        windowText.text = LanguageManager.Instance.GetTextValue(toDungeon ? "to_dungeon" : "from_dungeon");
        IsOpening = false;
	}

	public override void closeWindow(bool immediately = false)
	{
		base.closeWindow(immediately);
		IsClosing = false;
	}
}
