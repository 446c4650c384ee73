/*
 * Fills an about dialog and links its two buttons to external policy and terms pages. Awake caches
 * the child objects and binds the buttons. Init runs when the window is shown and writes the
 * user-ID and version texts from localized format strings, so it depends on Awake having run
 * first.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class AboutWindow : Window
{
    private GameObject _userId;
    private GameObject _gameVersion;
    private Button _policyButton;
    private Button _termsButton;
    private void Awake()
    {
        _userId = transform.Find("UserID").gameObject;
        _gameVersion = transform.Find("Version").gameObject;
        _policyButton = transform.Find("GreenButtonTerms").GetComponent<Button>();
        // Clearing the listeners first keeps any listener added earlier at runtime from firing
        // alongside OpenPrivacy.
        _policyButton.onClick.RemoveAllListeners();
        _policyButton.onClick.AddListener(OpenPrivacy);
        _termsButton =transform.Find("GreenButtonTerms2").GetComponent<Button>();
        _termsButton.onClick.RemoveAllListeners();
        _termsButton.onClick.AddListener(OpenTerms);
    }
    private void OpenPrivacy()
    {
        Application.OpenURL("http://www.studio.example/privacy");
    }

    private void OpenTerms()
    {
        Application.OpenURL("http://www.studio.example/terms/");
    }
    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        // The localized string needs a {0} placeholder, where the device id is inserted.
        _userId.GetComponent<Text>().text = string.Format(LanguageManager.Instance.GetTextValue("about_game_uid"),DeviceIdentifier.DeviceId);
        _gameVersion.GetComponent<Text>().text = string.Format(LanguageManager.Instance.GetTextValue("about_game_version"), Application.version);
    }
}
