/*
 * Checks the hero side of the game: reputation from orders that fills a heart into a letter or an
 * item reward in the diary, a super order's dialog, the advice panel, the suitcase of crystals,
 * and the hero quest that reaching level 3 brings. Each test reaches its state by adding items
 * straight into the game state, delivering orders and running the virtual clock, then asserts on
 * the state and the visible GUI. In the reputation tests, 90 of the hero's reputation is added
 * before the delivery. The first test then expects the count to be exactly 100.
 */
using System.Collections.Generic;
using System.Linq;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class HeroesTests
{
    [Fact]
    public void OrderReputationFillingAHeartGivesTheHerosLetterInTheDiary()
    {
        Open();
        var state = GameRun.State;
        var order = state.ordersHolder.list[0];
        // The order's result holds a single hero reputation item. Its id, not its count, names the
        // reputation to fill.
        int reputation = order.result.Single(r => ItemConfiguration.IsHeroReputation(r.item_id)).item_id;
        // 90 leaves the heart short, so the delivery is what completes it and brings the reward.
        state.AddItems(new List<UserItem> { new UserItem(reputation, 90) }, "Test");
        Assert.Empty(state.heroRewards.list);

        Deliver(order);

        Assert.Equal(100, state.getItemCount(reputation));
        var reward = state.heroRewards.list.Single();
        // The tuple checks at once the hero, that the reward is a letter, and that it is not yet
        // taken.
        Assert.Equal((HeroConfiguration.HeroReputationToHeroId(reputation), HeroRewardGenerator.TYPE_LETTER, 0), (reward.hero_id, reward.hero_reward_type, reward.is_taken));
        // Both the book on the diary button and the diary indicator show the unread reward.
        Assert.True(Gui.normalMode.diaryButton.transform.Find("Diary_Button_Book").gameObject.activeSelf);
        Assert.True(Gui.DiaryIndicator.gameObject.activeSelf);
        Press(Gui.normalMode.diaryButton);
        Assert.Equal(MainGUI.WINDOW_DIARY, Gui.CurrentVisibleWindow.name);
    }

    [Fact]
    public void SentSuperOrderPlaysItsHeroDialogPhraseByPhraseAndThenIntroducesTheNewHero()
    {
        Open();
        var state = GameRun.State;
        // After level 3 experience, the loop deletes a normal order and lets CheckCount refill, up
        // to 50 times, until a super order appears.
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[3].exp);
        for (int i = 0; i < 50 && state.GetSuperOrder() == null; i++)
        {
            state.ordersHolder.delete(state.ordersHolder.list.First(o => o.IsNormal));
            OrdersGenerator.CheckCount();
        }
        var order = state.GetSuperOrder();
        Assert.NotNull(order);
        var special = GameConfiguration.specialOrderConfiguration.dict[order.start_order_id];
        // The order's cost is given so it can be sent. Two frames later the super hero indicator
        // shows the hero's translated name.
        state.AddItems(order.cost.Select(cost => new UserItem(cost.item_id, cost.item_count)).ToList(), "Test");
        GameRun.Frames(2);
        Assert.True(Gui.normalMode.superHeroIndicator.gameObject.activeSelf);
        Assert.Equal(GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[special.hero_id].name), Gui.normalMode.superHeroIndicator.label.text);

        OpenOrder(order);
        Press(MainGUI.WINDOW_ORDERS, "ButtonActive");

        var dialog = Gui.DialogPanel.GetComponent<DialogPanel>();
        // The dialog's translation is a JSON object keyed "0", "1", "2" and so on. The loop stops
        // at the first missing key.
        var phrases = new JSONObject(GameConfiguration.GetTranslation(special.dialog));
        for (int i = 0; phrases[i.ToString()] != null; i++)
        {
            Assert.True(Gui.DialogPanel.activeSelf);
            Assert.Equal(phrases[i.ToString()]["message"].str, dialog.phraseText.text);
            // A side of 0 puts the speaker on the left, so the left hero shows exactly for those
            // phrases.
            Assert.Equal(phrases[i.ToString()]["side"].n == 0, dialog.leftHero.gameObject.activeSelf);
            // Each press of next shows the following phrase. After the last one, the panel closes
            // and the hero window is on top.
            Press(dialog.nextButton);
        }
        Assert.False(Gui.DialogPanel.activeSelf);
        Assert.Equal(MainGUI.WINDOW_HERO, Gui.CurrentVisibleWindow.name);
    }

    [Fact]
    public void AdviceShowsWhenTheFarmIsIdleHidesWhenTakenAndComesBackAfterAMinute()
    {
        Open();
        var panel = Gui.Panels["AdvicePanel"];
        Assert.True(panel.activeSelf);
        // On a new farm the advice asks for more beds.
        Assert.Equal(LanguageManager.Instance.GetTextValue("advicePopup_moreBeds"), panel.GetComponent<AdvicePanel>().text.text);

        // Opening the shop hides the advice. After closing, it is still hidden at 30 s and shown
        // again by 61 s.
        Press(Gui.normalMode.shopButton);
        Assert.False(panel.activeSelf);
        CloseWindows();
        GameRun.Wait(30);
        Assert.False(panel.activeSelf);
        GameRun.Wait(31);
        Assert.True(panel.activeSelf);
    }

    /// <summary>A new game with the level's beds all bought from the shop.</summary>
    static void OpenWithAllBeds()
    {
        Open();
        PressShopCard(GameConfiguration.GetBuilding(1));
        // The second apply places the bed the shop brings after the first one.
        Press(Gui.editMode.applyButton);
        Press(Gui.editMode.applyButton);
    }

    [Fact]
    public void AdvicePassesOverABedAndAMillWithItsProductReadyPutInStorage()
    {
        OpenWithAllBeds();
        var mill = Placed<CraftBuilding>();
        Tap(mill);
        // The mill gets its first item. The tap on cell (30, 30) lands away from it, and waiting
        // recipe 401's time readies the product.
        Swipe(Items()[0], mill);
        Player.Tap(null, Scenes.CellPosition(30, 30));
        GameRun.Wait(GameConfiguration.GetRecipe(401).time);
        // Indicators are counted while the product is ready, so putting the mill away shows as one
        // fewer.
        int indicators = Gui.timerIndicators.GetComponentsInChildren<Button>().Length;
        Press(Gui.normalMode.editorButton);
        // In edit mode the bed and the mill each go to storage, and a single apply confirms both.
        foreach (Building building in new Building[] { Placed<BedBuilding>(), mill })
        {
            Tap(building);
            Press(Gui.editMode.storageButton);
        }
        Press(Gui.editMode.applyButton);
        // The mill's ready-product indicator over the map went with it.
        Assert.Equal(indicators - 1, Gui.timerIndicators.GetComponentsInChildren<Button>().Length);
        // After three idle minutes no error window is shown, and the advice tells the player to
        // plant.
        GameRun.Wait(180);
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_ERROR));
        var advice = Gui.Panels["AdvicePanel"].GetComponent<AdvicePanel>();
        Assert.True(advice.gameObject.activeSelf);
        Assert.Equal(LanguageManager.Instance.GetTextValue("advicePopup_canPlant"), advice.text.text);
    }

    [Fact]
    public void AdviceFindingNothingAtTheStartComesWhenTheCropIsReady()
    {
        OpenWithAllBeds();
        foreach (var bed in GameManager.instance.location.PlacedBuildings.Values.OfType<BedBuilding>().ToList())
        {
            Tap(bed);
            Swipe(Items()[0], bed);
        }
        // Every bed is planted, then the game pauses and reopens on the same data. Advice stays
        // hidden until the first seed's time has run.
        PlayerLoop.Broadcast("OnApplicationPause", true);
        Open(keepData: true);
        Assert.False(Gui.Panels["AdvicePanel"].activeSelf);

        GameRun.Wait(GameConfiguration.seedConfiguration.list[0].time);
        Assert.True(Gui.Panels["AdvicePanel"].activeSelf);
    }

    [Fact]
    public void SuitcaseFillsWithCrystalsPerOrderAndItsPurchaseIsDeclinedUnpaid()
    {
        Open();
        var state = GameRun.State;
        var deal = state.suitcaseSuperdeal;
        Assert.True(Gui.normalMode.transform.Find("Actions/ActionBag").gameObject.activeSelf);
        // This is how many orders reach the buying minimum at CRYSTALS_PER_ORDER each. With a
        // minimum of 50 and 10 per order, it is five deliveries.
        int orders = SuitcaseSuperdeal.MIN_CRYSTALS_TO_BUY / SuitcaseSuperdeal.CRYSTALS_PER_ORDER;
        for (int i = 0; i < orders; i++)
            Deliver(state.ordersHolder.list.First(o => o.IsNormal));
        Assert.Equal(SuitcaseSuperdeal.MIN_CRYSTALS_TO_BUY, deal.CrystalsCount);

        Press(Gui.normalMode.transform.Find("Actions/ActionBag/Icon").GetComponent<Button>());
        var window = Window<SuitcaseWindow>(MainGUI.WINDOW_SUITCASE);
        // The label reads the current crystals over MAX_CRYSTALS, for example 50/100.
        Assert.Equal(deal.CrystalsCount + "/" + SuitcaseSuperdeal.MAX_CRYSTALS, window.countLabel.text);
        Assert.True(window.buyButton.gameObject.activeSelf);
        int crystals = state.getItemCount(ItemConfiguration.ITEM_DIAMONDS);

        // The purchase is not paid, so nothing is bought, the diamonds stay as they were, and
        // buying stays possible.
        Press(window.buyButton);

        Assert.False(deal.isBought);
        Assert.True(deal.CanBuyCrystals);
        Assert.Equal(crystals, state.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
    }

    [Fact]
    public void FactoryUnlockedAtLevelThreeBringsAHeroQuestWhoseIndicatorOpensTheHeroShare()
    {
        Open();
        var exp = new List<UserItem> { new UserItem(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[3].exp) };
        GameRun.State.AddItems(exp, "Test");
        // The experience is added and its icons are flown. The waits and the overlay tap let the
        // level-up window come to the top.
        FlyingIcon.AnimateIcons(exp, Gui.normalMode.transform);
        GameRun.Wait(2);
        TapOverlay();
        GameRun.Wait(1);

        Assert.Equal(MainGUI.WINDOW_LEVELUP, Gui.CurrentVisibleWindow.name);
        Assert.Equal("3", Gui.normalMode.transform.Find("ExpProgress/Image/Lable_Level").GetComponent<Text>().text);
        // The order list grows to the new level's orders_max.
        Assert.Equal(GameConfiguration.levels.dict[3].orders_max, GameRun.State.ordersHolder.list.Count);
        // The factory is the single outside building of user level 3 at its first level. Its icon
        // must appear in the level-up window.
        var factory = GameConfiguration.buildings.list.Single(b => b.type == BuildingConfiguration.TYPE_OUTSIDE && b.user_level == 3 && b.level == 1);
        Assert.Contains(GameManager.instance.GetImage(factory.IconName), Gui.CurrentVisibleWindow.GetComponentsInChildren<Image>().Select(i => i.sprite));
        var quest = GameRun.State.heroQuests.list.Single();
        // The quest names the factory and is not yet shown. Pressing the indicator sets is_shown
        // to 1 and hides the indicator.
        Assert.Equal((factory.id, 0), (quest.building_id, quest.is_shown));
        TapOverlay();
        GameRun.Wait(1);
        var indicator = Gui.transform.Find("SafeAreaContainer/NormalModeGUI/LeftSidebar/QuestIndicator");
        Assert.True(indicator.gameObject.activeSelf);

        Press(indicator.GetComponent<Button>());

        Assert.Equal(MainGUI.WINDOW_HERO, Gui.CurrentVisibleWindow.name);
        var share = Window<HeroShareWindow>(MainGUI.WINDOW_HERO);
        Assert.Equal(GameConfiguration.GetTranslation(GameConfiguration.heroConfiguration.dict[quest.hero_id].name), share.heroName.text);
        // The share window's message is the quest text of the factory's sub_type.
        Assert.Equal(GameConfiguration.GetTranslation(GameConfiguration.buildingQuestConfiguration.list.Single(q => q.sub_type == factory.sub_type).text), share.message.text);
        Assert.Equal(1, quest.is_shown);
        Assert.False(indicator.gameObject.activeSelf);
    }

    [Fact]
    public void TakingAHerosRewardInTheDiaryAddsItsItemsAndClearsTheBadge()
    {
        Open();
        var state = GameRun.State;
        var order = state.ordersHolder.list[0];
        int reputation = order.result.Single(r => ItemConfiguration.IsHeroReputation(r.item_id)).item_id;
        // The hero's first hearts brought all its letters, read already; the order fills the next heart.
        while (!state.AllLettersTaken(HeroConfiguration.HeroReputationToHeroId(reputation)))
            state.AddItems(new List<UserItem> { new UserItem(reputation, 100) }, "Test");
        // With every letter marked taken, only the item reward the order brings can light the
        // badge.
        state.heroRewards.list.ForEach(letter => letter.is_taken = 1);
        state.AddItems(new List<UserItem> { new UserItem(reputation, 90) }, "Test");
        Deliver(order);
        // The newest reward is the one the delivery just brought, and it is an item reward.
        var reward = state.heroRewards.list.Last();
        Assert.Equal(HeroRewardGenerator.TYPE_ITEM, reward.hero_reward_type);
        Assert.True(Gui.DiaryIndicator.gameObject.activeSelf);
        // The reward's index in the list is also its row's index in the diary's rewards container.
        int items = state.getItemCount(reward.item_id), index = state.heroRewards.list.IndexOf(reward);
        Press(Gui.normalMode.diaryButton);
        var row = Window<DiaryWindow>(MainGUI.WINDOW_DIARY).rewardsContainer.GetChild(index);
        // The row's text holds the reward's count followed by a space.
        Assert.Contains(reward.item_count + " ", row.GetComponent<Text>().text);

        Press(row.GetComponent<Button>());

        Assert.Equal(1, reward.is_taken);
        Assert.Equal(items + reward.item_count, state.getItemCount(reward.item_id));
        Assert.False(Gui.DiaryIndicator.gameObject.activeSelf);
        // A taken reward's row no longer has a Button.
        Assert.Null(Window<DiaryWindow>(MainGUI.WINDOW_DIARY).rewardsContainer.GetChild(index).GetComponent<Button>());
    }
}
