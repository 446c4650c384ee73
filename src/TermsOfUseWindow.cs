/*
 * Accept hides the window, stores PlayerPrefs terms as 1, then runs onAccept if set; Read opens
 * the terms page.
 */
using System;
using UnityEngine;

public class TermsOfUseWindow : Window
{
    public System.Action onAccept;

    public void Accept()
    {
        gameObject.SetActive(false);
        PlayerPrefs.SetInt("terms", 1);
        if (onAccept != null)
        {
            onAccept();
        }
    }

    public void Read()
    {
        Application.OpenURL("http://www.talrinix.com/terms/");
    }
}
