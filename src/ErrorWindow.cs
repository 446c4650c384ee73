using System;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A message with one confirming button; the "ErrorWindow" and "ExitWindow" prefabs both show it.
/// The payload's strings go to line1..line3 in order: for an error the header, the message and
/// the button caption; for the exit question the question, the confirm and the cancel captions.
/// The button closes the window and then runs the callback. The exit window's cancel button and an
/// empty-space tap only close it; the error window's prefab keeps it open until its button is pressed.
/// </summary>
public class ErrorWindow : Window
{
    public Text line1;
    public Text line2;
    public Text line3;
    public Button okButton;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);

        var lines = (List<string>)payload;
        line1.text = lines[0];
        line2.text = lines[1];
        line3.text = lines[2];

        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            closeWindow(true);
            if (callback != null) callback();
        });
    }
}
