using System;
using UnityEngine.UI;

/// <summary>
/// Tells of a part of the game that opens later. The payload is the teaser's number (2 the mine,
/// 3 the airport, the flying chest's level for the chest); its text is the language key
/// "teaser_" + number.
/// </summary>
public class TeaserWindow : Window
{
    public Text teaserText;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        teaserText.text = GameConfiguration.GetTranslation("teaser_" + payload);
    }
}
