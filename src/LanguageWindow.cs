/*
 * Keeps one selection across the language buttons. Awake selects the button whose shortName equals
 * the loaded culture's language code. SetLanguage selects the button for the given code and saves
 * that code, then refreshes the dependent labels: two indicators, the settings window if it is
 * open, and the dungeon rooms if the player is in a dungeon.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using SmartLocalization;

public class LanguageWindow : Window
{
    public List<LanguageButton> languageButtons = new List<LanguageButton>();

    void Awake()
    {
        foreach (LanguageButton lb in languageButtons)
        {
            // If no button matches, every button ends up deselected; if several share the code,
            // all of them are selected.
            if (lb.shortName == LanguageManager.Instance.CurrentlyLoadedCulture.languageCode)
                lb.Select();
            else
                lb.Deselect();
        }
    }

    public void SetLanguage(string shortName)
    {
        foreach (LanguageButton lb in languageButtons)
        {
            if (lb.shortName == shortName)
                lb.Select();
            else
                lb.Deselect();
        }

        LanguageHelper.SaveLanguage(shortName);

        GameManager.instance.GUI.normalMode.superHeroIndicator.UpdateLabel();
        GameManager.instance.GUI.normalMode.elevatorIndicator.UpdateLabel();

        var settingsWindow = GameManager.instance.GUI.GetWindow("SettingsWindowNew");
        // GetWindow can return null. The activeSelf check skips a settings window that exists but
        // is hidden.
        if (settingsWindow != null && settingsWindow.activeSelf)
        {
            settingsWindow.GetComponent<SettingsWindow>().UpdateFlagAndLabels();
        }

        if (GameManager.instance.atDungeon)
            GameManager.instance.dungeon.UpdateRooms();
    }
}
