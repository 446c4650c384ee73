using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a hero dialog one phrase at a time. A phrase's side is negative for the left hero and
/// positive for the right one; the tap after the last phrase hides the panel, runs the callback and
/// lets MainGUI carry on as after a closed window.
/// </summary>
public class DialogPanel : MonoBehaviour
{
    public Text phraseText;
    public Image leftHero;
    public Image rightHero;
    public Button nextButton;

    private List<KeyValuePair<KeyValuePair<int, int>, string>> _phrases;
    private int _current;
    private Action _callback;

    void Awake()
    {
        nextButton.onClick.AddListener(Next);
    }

    public void Init(int leftHeroId, int rightHeroId, List<KeyValuePair<int, string>> phrases, Action callback)
    {
        Init(phrases.Select(phrase => new KeyValuePair<KeyValuePair<int, int>, string>(
            new KeyValuePair<int, int>(phrase.Key, phrase.Key < 0 ? leftHeroId : rightHeroId), phrase.Value)).ToList(), callback);
    }

    /// <summary>Each phrase's key holds its side and the speaking hero's id.</summary>
    public void Init(List<KeyValuePair<KeyValuePair<int, int>, string>> phrases, Action callback)
    {
        _phrases = phrases;
        _current = 0;
        _callback = callback;
        ShowPhrase();
    }

    public void Next()
    {
        _current++;
        if (_current < _phrases.Count)
        {
            ShowPhrase();
            return;
        }

        gameObject.SetActive(false);
        if (_callback != null)
            _callback();
        GameManager.instance.GUI.OnHideTutorialPanel();
    }

    private void ShowPhrase()
    {
        if (_phrases.Count == 0)
        {
            Next();
            return;
        }

        KeyValuePair<int, int> speaker = _phrases[_current].Key;
        leftHero.gameObject.SetActive(speaker.Key < 0);
        rightHero.gameObject.SetActive(speaker.Key >= 0);
        phraseText.text = _phrases[_current].Value;
    }
}
