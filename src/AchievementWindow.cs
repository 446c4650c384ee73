/*
 * Pages through all achievement types four at a time, reusing the same four cards. Init opens the
 * page holding the type the achievement manager reports as not taken, or the first page if no type
 * matches. OpenPage clamps the page number and calls UpdateWindow, which shows the arrows and
 * feeds each visible card its type and counter from game state. When the application resumes, each
 * card re-checks its ad button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementWindow : Window
{
    /// <summary>
    /// The cards list must hold at least this many entries, since UpdateWindow indexes it modulo
    /// this value.
    /// </summary>
    private const int CARDS_COUNT = 4;

    public List<AchievementCard> cards;
    public Button buttonLeft;
    public Button buttonRight;
	private Button _gameCenterButton;
	
    private int _page;


    public override string Placement
    {
        get {
            // Cards pass this name on for ad availability and video playback.
            return "achievementHome";
        }
    }

    public void Awake()
	{
        _gameCenterButton = transform.Find("GameCenter").GetComponent<Button>();
        // The Game Center button is hidden on every open.
        _gameCenterButton.gameObject.SetActive(false);
	}

    public override void Init(object payload, System.Action callback)
    {
        base.Init(payload, callback);
        _page = PageWithNotTakenAchievement;
        OpenPage(_page);
    }

    public void UpdateWindow()
    {
        SetButtons();
        // With 6 types on page 1, i runs from 4 to 7; cards 0 and 1 show types 4 and 5, and cards
        // 2 and 3 are hidden.
        int firstIndex = _page * CARDS_COUNT;
        int lastIndex = _page * CARDS_COUNT + CARDS_COUNT;
        int length = AchievementConfiguration.achievements.Length;
        for (int i = firstIndex; i < lastIndex; i++)
        {
            int index = (i % CARDS_COUNT);
            var isActiveCard = i < length;
            cards[index].gameObject.SetActive(isActiveCard);
            if (isActiveCard)
            {
                int currentCount = GameManager.instance.gameState.achievementCounter.GetCount(AchievementConfiguration.achievements[i]);
                cards[index].ShowAchievement(AchievementConfiguration.achievements[i], currentCount);
            }
        }
    }
    
    private int PageWithNotTakenAchievement
    {
        get
        {
            int defaultPage = 0;
            int achievementType = GameManager.instance.achievementManager.NotTakenAchievementType;
            for (int i = 0; i < AchievementConfiguration.achievements.Length; i++)
            {
                int type = AchievementConfiguration.achievements[i];
                if (type == achievementType)
                {
                    // Integer division gives the page; the type at index 5 opens page 1.
                    return i / CARDS_COUNT;
                }
            }
            return defaultPage;
        }
    }

    private void SetButtons()
    {
        buttonLeft.gameObject.SetActive(_page != 0);
        // When there is only one page, both arrows are hidden.
        buttonRight.gameObject.SetActive(_page != LastPage);
    }

    public void OnButonLeft()
    {
        OpenPage(_page - 1);
    }

    public void OnButtonRight()
    {
        OpenPage(_page + 1);
    }

    protected override void OnResurrectApplication()
    {
        base.OnResurrectApplication();
        UpdateAdsButtons();
    }

    public void UpdateAdsButtons()
    {
        cards.ForEach(card => card.UpdateAdsButton());
    }

    private void OpenPage(int newPageNumber)
    {
        _page = newPageNumber;
        // Clamping keeps the arrow handlers within the valid pages.
        if(_page < 0) _page = 0;
        if(_page > LastPage) _page = LastPage;
        UpdateWindow();
    }

    private int LastPage
    {
        // With 8 types this gives 1, holding the fifth to eighth; with 9 it gives 2, holding the ninth.
        get { return (AchievementConfiguration.achievements.Length - 1) / CARDS_COUNT; }
    }
}
