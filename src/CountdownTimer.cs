using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down to finalTime on the game clock, showing the time left as HH:MM:SS on its Text and
/// calling updateCallback on every tick.
/// </summary>
public class CountdownTimer : MonoBehaviour
{
    public int finalTime;
    public Action updateCallback;

    private int _shownTime = -1;

    void Update()
    {
        int now = Helpers.GetCurrentTime();
        if (now == _shownTime) return;
        _shownTime = now;

        GetComponent<Text>().text = Helpers.SecondsToHHMMSS(Math.Max(0, finalTime - now));
        if (updateCallback != null) updateCallback();
    }
}
