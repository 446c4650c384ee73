/*
 * Exercises the game's links to outside services through a running game: store purchases, rewarded
 * videos, friends' farms, settings, sign-ins, the daily bonus, offers, the rating prompt and the
 * no-energy window. Each test opens the game, acts through the GUI, and reads results from
 * GameRun.State and the windows, often restarting with keepData to check what the save keeps. Test
 * switches such as purchases succeeding are set in a try and reset in finally, so one test's
 * setting cannot leak into the next.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static Play;

public class ServicesTests
{
    /// <summary>
    /// Current stock of one item id.
    /// </summary>
    static int Count(int itemId) => GameRun.State.getItemCount(itemId);

    [Fact]
    public void BankPurchaseIsDeclinedAndAnUnvalidatedReceiptGivesNothing()
    {
        Open();
        Press(Gui.normalMode.crystalsCounter.GetComponent<Button>());
        int crystals = Count(ItemConfiguration.ITEM_DIAMONDS);
        // Before purchases are made to succeed, a bank slot press opens no error window.
        Press(MainGUI.WINDOW_BANK, "Content1/Slot1");
        Assert.False(Gui.GetWindow(MainGUI.WINDOW_ERROR).activeSelf);

        UnityPurchasing.SetPurchasesSucceedForTests(true);
        try
        {
            Press(MainGUI.WINDOW_BANK, "Content1/Slot1");
            // A purchase that succeeds but whose receipt is not validated answers with the
            // not-approved text.
            Assert.Equal(LanguageManager.Instance.GetTextValue("validation_not_aprouve"), Window<ErrorWindow>(MainGUI.WINDOW_ERROR).line2.text);
            Press(Window<ErrorWindow>(MainGUI.WINDOW_ERROR).okButton);
            Press(MainGUI.WINDOW_BANK, "TabVipPassive");
            // The VIP slot tries a subscription the same way.
            Press(MainGUI.WINDOW_BANK, "ContentVIP/Slot1");
        }
        finally
        {
            UnityPurchasing.SetPurchasesSucceedForTests(false);
        }
        // Neither purchase changed crystals, counted a payment or started a subscription.
        Assert.Equal(crystals, Count(ItemConfiguration.ITEM_DIAMONDS));
        Assert.Equal(0, GameRun.State.PayCount);
        Assert.False(GameRun.State.HasActiveSubscriptions());
    }

    [Fact]
    public void AdsChestVideosRewardUntilTheHourlyLimit()
    {
        Open();
        var chest = Gui.AdsChest.GetComponent<AdsChest>();
        // Reward item ids of group 1, each once, so the sum covers whichever item a video pays.
        var rewards = GameConfiguration.adsRewards.list.Where(reward => reward.reward_group == 1).Select(reward => reward.item_id).Distinct().ToList();
        int limit = AdsHelpers.GetAdsCondition(AdsHelpers.AdsConditionParameters.Default).hourly_count;
        for (int video = 0; video < limit; video++)
        {
            Assert.True(chest.IsFlying);
            Tap(chest);
            var window = Window<AdsWindow>(MainGUI.WINDOW_ADS_CHEST);
            // The sum before the video is compared with the sum after taking the prize read from
            // the label, which must add exactly that prize.
            int before = rewards.Sum(Count);
            Press(MainGUI.WINDOW_ADS_CHEST, "StatePlay/VideoAdButton");
            int prize = int.Parse(window.transform.Find("StatePrize/FlyingIcon/Text").GetComponent<Text>().text);
            Press(MainGUI.WINDOW_ADS_CHEST, "StatePrize/GreenButtonBig");
            Assert.Equal(before + prize, rewards.Sum(Count));
            TapOverlay();
        }
        // The videos leave the sound setting on.
        Assert.True(GameRun.State.SoundsEnabled);
        // After hourly_count videos the chest stops flying, and tapping it shows the no-videos
        // state.
        Assert.False(chest.IsFlying);
        Tap(chest);
        Assert.True(Gui.GetWindow(MainGUI.WINDOW_ADS_CHEST).transform.Find("StateNoVideos").gameObject.activeSelf);

        // The ad networks' turn is kept in the save.
        int turn = GameRun.State.adVideoNumber;
        PlayerLoop.Broadcast("OnApplicationPause", true);
        GameRun.Start(keepData: true);
        Assert.Equal(turn, GameRun.State.adVideoNumber);
    }

    [Fact]
    public void FlyingChestOpenedForAVideoGivesItsPrize()
    {
        Open();
        // The added experience is saved before the restart that keeps the data.
        GameRun.State.AddItems(new List<UserItem> { new UserItem(Constants.EXP_ID, 230) }, "Test");
        GameRun.State.saveGameState();
        // At the next start the chest flies over the farm.
        Open(keepData: true);
        // The farm holds exactly one hero chest, whose item and count are the prize.
        UserChest prize = GameRun.State.heroChests.list.Single();
        int before = Count(prize.item_id);

        Tap(Gui.FlyingChest.transform);
        var window = Window<ChestWindow>(MainGUI.WINDOW_FLYING_CHEST);
        Assert.True(window.transform.Find("ChestPay/VideoAdButton").gameObject.activeSelf);
        Press(MainGUI.WINDOW_FLYING_CHEST, "ChestPay/VideoAdButton");
        TapOverlay();

        // The video pays the chest's prize once and marks it taken.
        Assert.Equal(before + prize.item_count, Count(prize.item_id));
        Assert.True(prize.is_taken);
    }

    [Fact]
    public void FriendIsListedAndVisitedThenHomeBringsBackTheOwnFarm()
    {
        GameRun.Start();
        GameRun.State.AddItems(new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, 50) }, "Test");
        // The farm, raised to 150 coins, is serialized to serve as the friend's save.
        string friendSave = GameRun.State.GetSerialized();
        Transform row = OpenFriends(store =>
        {
            // The store gets a user holding that save and an accepted friendship from user 1 to
            // it.
            store.Users.Add(new JsonObject { ["id"] = 50, ["device"] = "friend", ["username"] = "Anna", ["exp"] = 40, ["save"] = friendSave });
            store.Friends.Add(new JsonObject { ["from"] = 1, ["to"] = 50, ["accepted"] = true });
        }).GetChild(0);
        // The row shows the stored username followed by 3.
        Assert.Equal("Anna 3", row.GetComponent<Text>().text);
        Press(row.GetComponent<Button>());
        GameRun.Frames(10);

        Assert.True(GameManager.instance.atFriendsFarm);
        // While visiting, the state in use is the friend's with 150 coins, alwaysMyGameState keeps
        // the own 100, and every placed building belongs to the friend's state.
        Assert.Equal(150, Count(ItemConfiguration.ITEM_MONEY));
        Assert.Equal(100, GameManager.instance.alwaysMyGameState.getItemCount(ItemConfiguration.ITEM_MONEY));
        Assert.All(GameManager.instance.location.PlacedBuildings.Keys, building => Assert.Contains(building, GameRun.State.buildingsHolder.list));
        Assert.True(Gui.normalMode.homeButton.gameObject.activeInHierarchy);

        Press(Gui.normalMode.homeButton);
        GameRun.Frames(10);
        Assert.False(GameManager.instance.atFriendsFarm);
        // Going home brings back the own state and hides the home button.
        Assert.Equal(100, Count(ItemConfiguration.ITEM_MONEY));
        Assert.False(Gui.normalMode.homeButton.gameObject.activeInHierarchy);
    }

    [Fact]
    public void SettingsSwitchSoundMusicAndLanguageAndOpenTheInfoLinks()
    {
        Open();
        var settings = OpenSettings();
        Tap(settings.SoundsSettings.GetComponent<Toggle>());
        Tap(settings.MusicSettings.GetComponent<Toggle>());
        // Both toggles are now off, in the saved state and in the sound player alike.
        Assert.False(GameRun.State.SoundsEnabled || GameRun.State.MusicEnabled);
        Assert.False(SoundPlayer.instance.effectsEnabled || SoundPlayer.instance.musicEnabled);

        Press(MainGUI.WINDOW_SETTINGS, "LanguageButton");
        try
        {
            Press(MainGUI.WINDOW_CHANGE_LANGUAGE, "ButtonRussian");
            Assert.Equal(LanguageHelper.GetFlagName("ru"), settings.flagImage.GetComponent<Image>().sprite.name);
            Press(MainGUI.WINDOW_SETTINGS, "InfoButton");
            Press(MainGUI.WINDOW_ABOUT, "GreenButtonTerms2");
            // The about window's terms button opens a link ending in /terms/.
            Assert.EndsWith("/terms/", Application.LastOpenedURL);

            // After a restart the Russian texts are loaded.
            GameRun.Start(keepData: true);
            Assert.Equal("Настройки", LanguageManager.Instance.GetTextValue("settings_header"));
        }
        finally
        {
            // English is restored in finally so other tests read English texts.
            LanguageHelper.SaveLanguage("en");
        }
    }

    [Fact]
    public void CancelledSignInsKeepTheSettingsAndTheSaves()
    {
        Open();
        var settings = OpenSettings();
        // The Facebook button is the parent of its label. This test sets neither FB_USER nor
        // GOOGLE_PLAY_USER, and the assertions expect both sign-ins to end with the connect text
        // and login button still shown.
        Press(settings.FacebookButtonText.transform.parent.GetComponent<Button>());
        Press(settings.GooglePlayLogInButton.GetComponent<Button>());
        GameRun.Frames(3);
        Assert.True(settings.FacebookButtonText.activeInHierarchy);
        Assert.Equal(LanguageManager.Instance.GetTextValue("settings_facebook_connect"), settings.FacebookButtonText.GetComponent<Text>().text);
        Assert.True(settings.GooglePlayLogInButton.activeSelf);

        // The cancelled sign-ins must not stop the save's trip to the server and back.
        ServerTests.AssertSaveComesBackFromTheServer();
    }

    [Fact]
    public void DailyBonusOffersTheNextDaysRewardOnlyAfterADay()
    {
        GameRun.Start();
        var daily = Window<DailyBonusWindow>(MainGUI.WINDOW_DAILY);
        Assert.Equal("1", daily.dayLabel.text);
        Press(daily.takeButton);
        // The taken bonus is saved before the restart, which must not offer it again.
        GameRun.State.saveGameState();
        GameRun.Frames(2);
        GameRun.Start(keepData: true);
        Assert.False(Gui.IsWindowQueuedOrShown(MainGUI.WINDOW_DAILY));

        // After a day in seconds, the restart offers day 2 two seconds in, and taking it pays
        // group 2's reward.
        GameRun.Wait(86400);
        GameRun.Start(keepData: true);
        GameRun.Wait(2);
        daily = Window<DailyBonusWindow>(MainGUI.WINDOW_DAILY);
        Assert.True(daily.gameObject.activeSelf);
        Assert.Equal("2", daily.dayLabel.text);
        DailyRewardConfiguration second = GameConfiguration.dailyRewardConfiguration.list.Single(reward => reward.group_id == 2);
        int before = Count(second.item_id);
        Press(daily.takeButton);
        Assert.Equal(before + second.item_count, Count(second.item_id));
    }

    [Fact]
    public void SpecialOfferPopsUpAtTheNextStartFromLevelEight()
    {
        Open();
        // 300 experience points bring the farm to level 8 at the next start.
        GameRun.State.AddItems(new List<UserItem> { new UserItem(Constants.EXP_ID, 300) }, "Test");
        GameRun.State.saveGameState();
        GameRun.Frames(2);
        GameRun.Start(keepData: true);
        Assert.Equal(8, GameRun.State.getUserLevel());
        Assert.True(Gui.IsWindowQueuedOrShown(MainGUI.WINDOW_SPECIAL_OFFER_POPUP));
        // Up to five overlay taps clear any windows queued ahead of the offer.
        for (int i = 0; i < 5 && !Gui.IsWindowVisible(MainGUI.WINDOW_SPECIAL_OFFER_POPUP); i++)
        {
            TapOverlay();
        }

        var popup = Window<SpecialOfferPopup>(MainGUI.WINDOW_SPECIAL_OFFER_POPUP);
        // The offer shown is one of the farm's special offers, and the farm records that it was
        // shown.
        Assert.Contains(popup.pack.id, GameRun.State.specialOffers.Select(offer => offer.id));
        Assert.True(GameRun.State.specialOfferShown);
    }

    [Fact]
    public void RatedGameIsNotAskedAgain()
    {
        Open();
        RateMeWindow.CheckRateMeWindow();
        // Four seconds let the prompt appear.
        GameRun.Wait(4);
        Press(Window<RateMeWindow>(MainGUI.WINDOW_RATE_ME).rateButton);
        Assert.StartsWith("market://", Application.LastOpenedURL);

        RateMeWindow.CheckRateMeWindow();
        GameRun.Wait(4);
        Assert.False(Gui.IsWindowQueuedOrShown(MainGUI.WINDOW_RATE_ME));
    }

    [Fact]
    public void EnergyShortfallOpensTheNoEnergyWindow()
    {
        Open();
        int paid = 0;
        // Asks for five more of item 8 than the farm holds; the shortfall is not bought, the
        // callback never runs and the no-energy window opens.
        GameRun.State.TryToBuy(new List<UserItem> { new UserItem(8, Count(8) + 5) }, "Test", "1", () => paid++);
        GameRun.Frames(2);
        Assert.Equal(0, paid);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_NO_ENERGY));
    }
}
