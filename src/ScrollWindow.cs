/*
 * Shows a message popup filled from an optional List<string> payload. The entries, in order, are
 * the header, the body, the button label and a close flag. While the popup is open the tutorial is
 * paused, its arrow is removed and its popup is hidden; closeWindow resumes the tutorial. Click
 * runs the callback first and then closes, unless the flag is false or the active scene is
 * ResourceFetcher.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TutorialSystem;
using UnityEngine.SceneManagement;

public class ScrollWindow : Window
{
    Action _callback;
    /// <summary>
    /// Reset on every Init, so the flag from an earlier payload never carries over to the next one.
    /// </summary>
    bool shouldClose = true;
    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        _callback = callback;

        // A payload of any other type leaves the texts unchanged and keeps closing on Click.
        if (payload is List<string>)
        {
            List<string> parameters = payload as List<string>;
            if (parameters.Count > 0)
            {
                transform.Find("Header").GetComponent<Text>().text = parameters[0];
            }
            if (parameters.Count > 1)
            {
                transform.Find("ScrollView/Viewport/Message").GetComponent<Text>().text = parameters[1];
            }
            if (parameters.Count > 2)
            {
                transform.Find("GreenButton/Text").GetComponent<Text>().text = parameters[2];
            }
            if (parameters.Count > 3)
            {
                // bool.Parse accepts true or false in any letter case and throws FormatException
                // otherwise. For example, a payload of Title, Body, OK, false keeps the popup open
                // after Click.
                shouldClose = bool.Parse(parameters[3]);
            }
            else
            {
                shouldClose = true;
            }
        }
        else
        {
            shouldClose = true;
        }

        // The label is rebuilt before the button, so the button's size is computed from the new
        // text.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate (transform.Find ("GreenButton/Text") as RectTransform);
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate (transform.Find ("GreenButton") as RectTransform);

        // Skipped when there is no GameManager, so the popup still works without one.
        if (GameManager.instance != null)
        {
            GameManager.instance.TutorialEngine.TutorialIsPaused = true;
            TutorialBase.RemoveArrow();
            GameManager.instance.GUI.HideTutorialPopup();
        }
    }

    /// <summary>
    /// Tapping outside closes the popup without running the callback.
    /// </summary>
    public override void emptySpaceTap()
    {
        closeWindow();
    }

    public void Click()
    {
        if (_callback != null)
            _callback();

        if (shouldClose)
        {
            if (SceneManager.GetActiveScene().name != "ResourceFetcher")
            {
                closeWindow(true);
            }
        }
    }

    /// <summary>
    /// The immediately argument is ignored: base.closeWindow always gets true.
    /// </summary>
    public override void closeWindow(bool immediately = false)
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.TutorialEngine.TutorialIsPaused = false;
        }
        
        base.closeWindow(true);
    }
}
