/*
 * Drives the running game through its UI and state to check the farm's rules: item purchases with
 * crystals, the order board and truck, regions unlocked by level, boats, the UFO event and
 * achievements. Each test starts a game with GameRun.Start or Open, acts with Press, Tap and
 * GameRun.Wait, and then compares state counts with values read from the configuration.
 * AssertOrdersFit is the shared check of a well-formed order board, run after each change to the
 * board.
 */
using System.Collections.Generic;
using System.Linq;
using GlobalHelpers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class RulesTests
{
    /// <summary>
    /// Passes only when the board holds exactly orders_max orders, each in an unlocked region with
    /// a hero in its result, where a normal order has start_order_id 0 and any other order's start
    /// id is a key of the special order configuration, and no two orders of one region share a pin.
    /// </summary>
    static void AssertOrdersFit(GameState state)
    {
        var regions = OrdersGenerator.GetUnlockedRegions(true);
        Assert.Equal(LevelConfiguration.getCurrentLevelConfiguration().orders_max, state.ordersHolder.list.Count);
        Assert.All(state.ordersHolder.list, order =>
        {
            Assert.Contains(order.region, regions);
            Assert.NotEqual(0, Helpers.GetHeroId(order.result));
            Assert.True(order.IsNormal ? order.start_order_id == 0 : GameConfiguration.specialOrderConfiguration.dict.ContainsKey(order.start_order_id));
        });
        // Per region the order count must equal the distinct pin count: three orders on pins 0, 1
        // and 1 give 3 against 2 and fail.
        Assert.All(state.ordersHolder.list.GroupBy(order => order.region), region =>
            Assert.Equal(region.Count(), region.Select(order => order.pin).Distinct().Count()));
    }

    [Fact]
    public void MissingItemsAreBoughtForTheirBuyPriceInCrystals()
    {
        GameRun.Start();
        var state = GameRun.State;
        // Picks the first valuable item the farm has none of, so all three requested units must be
        // bought.
        var item = GameConfiguration.items.list.First(i => i.id >= ItemConfiguration.MINIMUM_VALUABLE_ITEM && state.getItemCount(i.id) == 0);
        int crystals = state.getItemCount(ItemConfiguration.ITEM_DIAMONDS);
        int paid = 0;
        state.TryToBuy(new List<UserItem> { new UserItem(item.id, 3) }, "Test", "1", () => paid++);
        GameRun.Frames(2);
        var buyWindow = Window<BuyWindow>(MainGUI.WINDOW_BUY);
        // Mirrors the price on the button: three units at a buy price of 1.5 give 4.5, rounded up
        // to 5; at 0.2 they give 0.6, rounded up to 1, and the Max keeps any price at 1 crystal or
        // more.
        int price = Mathf.Max(1, Mathf.CeilToInt(item.buy_price * 3));
        Assert.Equal(price.ToString(), buyWindow.transform.Find("Buttons/GreenButton/Count").GetComponent<Text>().text);

        Press(MainGUI.WINDOW_BUY, "Buttons/GreenButton");
        // The callback runs once, and the item's stock stays at zero: the purchase charges the
        // crystals and hands over to the callback without adding the units.
        Assert.Equal(1, paid);
        Assert.Equal(crystals - price, state.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
        Assert.Equal(0, state.getItemCount(item.id));
    }

    [Fact]
    public void NewFarmHasAFullOrderBoardOfHeroOrdersInTheUnlockedRegions()
    {
        GameRun.Start();
        // A new farm has only region 0 unlocked.
        Assert.Equal(new List<int> { 0 }, OrdersGenerator.GetUnlockedRegions(true));
        AssertOrdersFit(GameRun.State);
    }

    [Fact]
    public void CancelledOrderMakesWayAfterItsWaitForANewOneOnTheFreedPin()
    {
        Open();
        var state = GameRun.State;
        var order = state.ordersHolder.list.First(o => o.pin == 0);

        OpenOrder(order);
        Press(MainGUI.WINDOW_ORDERS, "OrderInfo/CancelButton");
        TapOverlay();
        // orders_cancel_time is multiplied by 60 to give the seconds GameRun.Wait takes, and one
        // more second passes the end of the wait.
        GameRun.Wait(LevelConfiguration.getCurrentLevelConfiguration().orders_cancel_time * 60 + 1);

        // The cancelled order is gone and a new one holds the freed pin 0, while the board stays
        // full.
        Assert.DoesNotContain(order, state.ordersHolder.list);
        Assert.Contains(state.ordersHolder.list, o => o.pin == 0);
        AssertOrdersFit(state);
    }

    [Fact]
    public void OrdersOpenedAfterARestartSelectAnOrderThatIsNotOnTheTruck()
    {
        Open();
        var state = GameRun.State;
        var sent = state.ordersHolder.list[0];
        state.AddItems(sent.cost, "Test");
        OpenOrder(sent);
        Press(MainGUI.WINDOW_ORDERS, "ButtonActive");
        // Quitting lets the sent order carry over into the restart that keeps the data.
        PlayerLoop.Broadcast("OnApplicationQuit");

        Open(keepData: true);
        // ORDER_TRIP_TIME is divided by 1000 to get seconds, plus one so the trip has surely
        // ended.
        GameRun.Wait(OrdersWindow.ORDER_TRIP_TIME / 1000 + 1);
        // The truck waits to be unloaded: the chief's house opens the orders.
        Tap(Placed<Building>("chief_house"));
        var selected = Window<OrdersWindow>(MainGUI.WINDOW_ORDERS).GetCurrentlySelectedOrder();
        // The selected order is another one, and a finish other than -1 shows it is not on the
        // truck, since a sent order is marked with -1.
        Assert.NotEqual(sent.id, selected.id);
        Assert.NotEqual(-1, selected.finish);
    }

    [Fact]
    public void OrdersMapShowsEachRegionUnlockedAsTheLevelsUnlockThemOneByOne()
    {
        Open();
        foreach (int level in new[] { 1, 2, 4 })
        {
            // Tops experience up to exactly the level's threshold: at a threshold of 40 with 25
            // already held, 15 are given.
            Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[level].exp - GameRun.State.getItemCount(ItemConfiguration.ITEM_EXP));
            Press(Gui.normalMode.truckButton);
            // The orders window opened by the truck button holds the map, with one MapRegion
            // button per region.
            Transform map = Gui.GetWindow(MainGUI.WINDOW_ORDERS).transform.Find("Map/MapMask");
            // An unlocked region's button must not use the "Disabled" normal trigger, checked
            // again after each of levels 1, 2 and 4.
            Assert.All(OrdersGenerator.GetUnlockedRegions(), region =>
                Assert.NotEqual("Disabled", map.Find("MapRegion" + region).GetComponent<Button>().animationTriggers.normalTrigger));
            CloseWindows();
        }
    }

    [Fact]
    public void DeliveredOrderPaysItsResultAndTheNextLevelUnlocksARegionAndALargerBoard()
    {
        Open();
        var state = GameRun.State;
        // Experience at level 2's threshold puts the farm exactly at level 2, so the delivered
        // order's experience moves it on.
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[2].exp);
        Assert.Equal(2, state.getUserLevel());
        var order = state.ordersHolder.list[0];
        int coins = state.getItemCount(ItemConfiguration.ITEM_MONEY);

        Deliver(order);

        // The level-up window comes when the order's experience fills the bar, with the level's reward.
        int levelReward = GameConfiguration.levelRewardConfiguration.list.Where(r => r.level_id == 2 && r.item_id == ItemConfiguration.ITEM_MONEY).Sum(r => r.item_count);
        // Coins must equal the start balance plus the money in the order's result plus all of
        // level 2's money rewards summed; Single requires exactly one money entry in the result.
        Assert.Equal(coins + order.result.Single(r => r.item_id == ItemConfiguration.ITEM_MONEY).item_count + levelReward, state.getItemCount(ItemConfiguration.ITEM_MONEY));
        // After the level-up regions 1 and 2 are unlocked.
        Assert.Equal(new List<int> { 1, 2 }, OrdersGenerator.GetUnlockedRegions());
        Assert.Equal(2, state.achievementCounter.GetCount(25));
        AssertOrdersFit(state);
    }

    [Fact]
    public void LoadedBoatSpedUpWithCrystalsPaysItsRewardOfCoinsAnItemAndAMineToolOnce()
    {
        Open();
        var state = GameRun.State;
        // The boat with index 0 is the one loaded through Ship1 below; it asks for three to five
        // boxes.
        var boat = state.boatsHolder.list.Single(b => b.index == 0);
        Assert.InRange(boat.cost.Count, 3, 5);
        // Each box's need_item_count is given in advance so every box can be loaded.
        state.AddItems(boat.cost.Select(box => new UserItem(box.item_id, box.need_item_count)).ToList(), "Test");
        Tap(Placed<DockBuilding>());
        var docks = Window<DocksWindow>(MainGUI.WINDOW_DOCK);
        for (int i = 1; i <= boat.cost.Count; i++)
        {
            // The box layout is picked by box count: a four-box boat uses BoxesX4 with ShipBox1 to
            // ShipBox4, and each box is selected and then loaded in turn.
            Press(docks.transform.Find("Mask/Ship1/ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + boat.cost.Count + "/ShipBox" + i).GetComponent<Button>());
            Press(MainGUI.WINDOW_DOCK, "LoadPanel/GreenButton");
        }
        // Loading the last box starts the boat's trip.
        Assert.True(boat.start_time > 0);

        int crystals = state.getItemCount(ItemConfiguration.ITEM_DIAMONDS);
        // The price is taken from the seconds left just before the press, matching what the
        // speed-up button charges.
        int cost = Helpers.GetSpeedUpCost(boat.finish_time - Helpers.GetCurrentTime());
        Press(MainGUI.WINDOW_DOCK, "SpeedUp1/GreenButton");
        Assert.Equal(crystals - cost, state.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
        Assert.Equal(3, boat.result.Count);
        // The coin reward is the boxes' sell value: boxes of 4 items at 5 coins, 4 at 5 and 2 at
        // 10 give 20, 20 and 20, so 60 coins.
        int sellPrice = boat.cost.Sum(box => GameConfiguration.GetItem(box.item_id).sell_price * box.need_item_count);
        Assert.Contains(boat.result, r => r.item_id == ItemConfiguration.ITEM_MONEY && r.item_count == sellPrice);
        Assert.Contains(boat.result, r => ItemConfiguration.IsForMine(r.item_id));
        // Counts are taken before unloading so each reward is proven paid exactly once.
        var counts = boat.result.ToDictionary(r => r.item_id, r => state.getItemCount(r.item_id));

        Press(MainGUI.WINDOW_DOCK, "Mask/Ship1/ShipFront");

        Assert.All(boat.result, r => Assert.Equal(counts[r.item_id] + r.item_count, state.getItemCount(r.item_id)));
        // The unloaded boat leaves the list and a new boat takes index 0, not yet started.
        Assert.DoesNotContain(boat, state.boatsHolder.list);
        Assert.Equal(0, state.boatsHolder.list.Single(b => b.index == 0).start_time);
    }

    [Fact]
    public void OrderSentWhileTheTruckWaitsToBeUnloadedIsChargedOnceAndSent()
    {
        Open();
        var state = GameRun.State;
        // ToList fixes the two orders first, so sending one cannot change which orders the loop
        // visits.
        foreach (var order in state.ordersHolder.list.Take(2).ToList())
        {
            // Counts from before the cost is added; once the order is sent they must be back to
            // these, so the cost was taken exactly once.
            var counts = order.cost.ToDictionary(c => c.item_id, c => state.getItemCount(c.item_id));
            state.AddItems(order.cost, "Test");
            // The truck button unloads a waiting truck: the chief's house opens the orders.
            Tap(Placed<Building>("chief_house"));
            Press(Window<OrdersWindow>(MainGUI.WINDOW_ORDERS).regions[order.region].pins[order.pin].pinObject.GetComponentInChildren<Button>());
            Press(MainGUI.WINDOW_ORDERS, "ButtonActive");

            // A finish of -1 marks the order as on the truck.
            Assert.Equal(-1, order.finish);
            Assert.All(order.cost, c => Assert.Equal(counts[c.item_id], state.getItemCount(c.item_id)));
            CloseWindows();
            // After the trip the truck waits to be unloaded, which is the case the second order is
            // sent in.
            GameRun.Wait(OrdersWindow.ORDER_TRIP_TIME / 1000 + 1);
            Assert.True(GameManager.instance.Truck.IsWaitingForUnLoading());
        }
    }

    [Fact]
    public void UfoEventBringsItsVisitsInTurnAndTheNextEventWaitsForTheCooldown()
    {
        Open();
        var state = GameRun.State;
        var userEvent = state.GetCurrentEvent();
        var first = userEvent.ufos.Single();
        // Result indexes 0 and 1 of the first visit each carry money and energy.
        Assert.All(Enumerable.Range(0, 2), line =>
        {
            Assert.Contains(first.result, r => r.index == line && r.item_id == ItemConfiguration.ITEM_MONEY);
            Assert.Contains(first.result, r => r.index == line && r.item_id == ItemConfiguration.ITEM_ENERGY);
        });
        Press(Gui.normalMode.eventButton);
        TapOverlay();

        // Each pass waits one stay and one flight plus a second; the next visit must start exactly
        // when the previous one's cooldown ends and become the current UFO.
        for (int visit = 2; visit <= UFOGenerator.UfoCount; visit++)
        {
            GameRun.Wait(UFOGenerator.UfoStayTime + UFOGenerator.UfoFlyTime + 1);
            Assert.Equal(visit, userEvent.ufos.Count);
            Assert.Equal(userEvent.ufos[visit - 2].cooldown_end_time, userEvent.ufos[visit - 1].start_time);
            Assert.Same(userEvent.ufos.Last(), state.GetCurrentUfo(userEvent));
        }
        // The event ends with its last visit, so one more stay leaves no active event and hides
        // the event button.
        Assert.Equal(userEvent.ufos.Last().finish_time, userEvent.end_time);
        GameRun.Wait(UFOGenerator.UfoStayTime);
        Assert.False(state.HasActiveEvent);
        Assert.False(GameManager.instance.GUI.normalMode.eventButton.gameObject.activeSelf);

        // A check straight after the event starts nothing; only after event_cooldown_time seconds
        // does a check bring a new event.
        UFOGenerator.CheckEvents();
        Assert.False(state.HasActiveEvent);
        GameRun.Wait(int.Parse(GameConfiguration.GetCustomVariable("event_cooldown_time").ToString()));
        UFOGenerator.CheckEvents();
        Assert.NotSame(userEvent, state.GetCurrentEvent());
    }

    [Fact]
    public void CompletedAchievementIsTakenFromTheDeskForItsRewardAndTheNextLevelFollows()
    {
        Open();
        var state = GameRun.State;
        int type = (int)Achievement.AchievementType.FarmerPlanter;
        var first = GameConfiguration.GetAchievement(type, 1);
        // Raising the counter by exactly the first level's requirement makes that level takeable.
        state.achievementCounter.IncrementAchievement(type, first.requirement);
        Assert.True(GameManager.instance.achievementManager.CanTake(type, state.achievementCounter.GetCount(type)));

        Tap(Placed<Building>("desk"));
        var card = Window<AchievementWindow>(MainGUI.WINDOW_ACHIEVEMENTS).cards[0];
        int crystals = state.getItemCount(ItemConfiguration.ITEM_DIAMONDS);
        // The card's big green button takes the reward.
        Press(card.transform.Find("Buttons/GreenButtonBig").GetComponent<Button>());

        Assert.Equal(crystals + first.Reward.Single(r => r.item_id == ItemConfiguration.ITEM_DIAMONDS).item_count, state.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
        // The taken level becomes the highest taken, the next offered is level 2, and the
        // unchanged count no longer allows taking anything.
        Assert.Equal(first.id, GameManager.instance.achievementManager.GetMaxTakenAchievement(type).achievementId);
        Assert.Equal(2, GameManager.instance.achievementManager.GetNextAchievement(type).level);
        Assert.False(GameManager.instance.achievementManager.CanTake(type, state.achievementCounter.GetCount(type)));
    }
}
