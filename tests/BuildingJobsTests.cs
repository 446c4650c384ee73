/*
 * Drives the game through its GUI, with the static helpers of Play, to check the building jobs:
 * the mine and its carts, buying and finalizing the rock plant, selling and upgrading in the
 * warehouse, buying a second boat and asking for box help at the docks, and the elevator trip to
 * the dungeon. Each test starts with Open() and then presses, taps and swipes controls found by
 * MainGUI window constants and child paths. Most expected numbers are read from GameConfiguration
 * and State before acting, so the checks follow the configuration tables. The private helpers
 * build shared setups, and each depends on the windows that the step before it leaves open.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class BuildingJobsTests
{
    /// <summary>Buys the rock plant in the shop and places it; it stands under construction.</summary>
    static Building BuyRockPlant()
    {
        var rockPlant = GameConfiguration.GetBuilding(55);
        Give(ItemConfiguration.ITEM_MONEY, GameConfiguration.GetBuildingCost(rockPlant.id)[0].item_count);
        PressShopCard(rockPlant, ShopWindow.TabIndexSpecial);
        // Taken from the background's current selection before the edit is applied, while the
        // newly placed building is still that selection.
        Building placed = GameManager.instance.background.currentlySelected;
        Press(Gui.editMode.applyButton);
        // If applying did not bring the GUI back to normal mode, the edit is discarded so later
        // taps reach the farm; the building returned is still the one read above.
        if (Gui.currentGameMode != MainGUI.MODE_NORMAL)
            Press(Gui.editMode.discardButton);
        return placed;
    }

    static void FinalizeRockPlant(Building rockPlant)
    {
        // Waits one second past the upgrade time so construction is over before paying; Single
        // throws unless the finalize cost has exactly one entry.
        GameRun.Wait(rockPlant.userBuilding.configuration.upgrade_time + 1);
        var cost = GameConfiguration.GetBuildingFinalizeCost(rockPlant.userBuilding.building_id).Single();
        Give(cost.item_id, cost.item_count);
        Tap(rockPlant);
        Press(MainGUI.WINDOW_FINALIZE, "Buttons/GreenButtonBig");
    }

    /// <summary>Reopened, the mine shows a cart for each find (crystals fill none right after mining); picks them all.</summary>
    static void EmptyTheCarts(MineBuilding mine)
    {
        CloseWindows();
        Tap(mine);
        // A cart is pressed only if it is active, because a cart with no find stays hidden.
        for (int cart = 1; cart <= 3; cart++)
            if (Gui.GetWindow(MainGUI.WINDOW_MINE).transform.Find("Cart" + cart).gameObject.activeSelf)
                Press(MainGUI.WINDOW_MINE, "Cart" + cart);
    }

    [Fact]
    public void MineOpensAtItsLevelAndAToolFillsTheCartsThatPayIntoTheWarehouse()
    {
        Open();
        var mine = Placed<MineBuilding>();
        Tap(mine);
        // Below MINE_LEVEL the tap gives the teaser with the translation of teaser_2 instead of
        // the mine window.
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_TEASER));
        Assert.Equal(GameConfiguration.GetTranslation("teaser_2"), Window<TeaserWindow>(MainGUI.WINDOW_TEASER).teaserText.text);
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_MINE));
        CloseWindows();

        // Gives exactly the experience that MINE_LEVEL requires, so the same tap now opens the
        // mine window.
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[MineBuilding.MINE_LEVEL].exp);
        Tap(mine);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_MINE));
        Assert.Equal(3, Items().Length);
        int picks = State.getItemCount(ItemConfiguration.ITEM_MINE_PICK);
        // Swiping the first offered item onto the mine uses one pick and fills mineRewardHolder
        // with the finds.
        Swipe(Items()[0], mine);
        Assert.Equal(picks - 1, State.getItemCount(ItemConfiguration.ITEM_MINE_PICK));
        var rewards = State.mineRewardHolder.list.Select(r => r.item_id).ToList();
        Assert.NotEmpty(rewards);

        // Counts are taken before the carts are emptied so the gain can be measured per item.
        var counts = rewards.Distinct().ToDictionary(id => id, id => State.getItemCount(id));
        EmptyTheCarts(mine);
        Assert.Empty(State.mineRewardHolder.list);
        // Each item grows by the number of times its id appears in the rewards, so with rewards
        // [a, a, b], a gains 2 and b gains 1.
        Assert.All(counts, c => Assert.Equal(c.Value + rewards.Count(id => id == c.Key), State.getItemCount(c.Key)));
        Assert.True(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));
    }

    [Fact]
    public void BoughtBuildingIsBuiltThenFinalizedForItsFinalizeCost()
    {
        Open();
        var rockPlant = BuyRockPlant();
        // A bought building starts in STATUS_BUILDING, so a tap shows the speed-up panel and not
        // the finalize window.
        Assert.Equal(UserBuilding.STATUS_BUILDING, rockPlant.userBuilding.status);
        Tap(rockPlant);
        Assert.True(Gui.IsPanelVisible("SpeedUpPanel"));
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_FINALIZE));

        GameRun.Wait(rockPlant.userBuilding.configuration.upgrade_time + 1);
        var cost = GameConfiguration.GetBuildingFinalizeCost(rockPlant.userBuilding.building_id).Single();
        // One more than the cost, so the check for exactly 1 left afterwards shows that precisely
        // cost.item_count was taken.
        Give(cost.item_id, cost.item_count + 1);
        Tap(rockPlant);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_FINALIZE));
        Press(MainGUI.WINDOW_FINALIZE, "Buttons/GreenButtonBig");

        Assert.True(rockPlant.userBuilding.Finalized);
        Assert.Equal(1, State.getItemCount(cost.item_id));
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_FINALIZE));
        Assert.True(RockPlantBonus.HasRockPlant);
    }

    [Fact]
    public void ReadyRockPlantLeadsToTheMineAndDoublesTheNextFindsThenCoolsDown()
    {
        Open();
        // Experience is given first so that the rock plant's button can open the mine window.
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[MineBuilding.MINE_LEVEL].exp);
        var rockPlant = BuyRockPlant();
        FinalizeRockPlant(rockPlant);
        Tap(rockPlant);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_ROCKPLANT));
        Press(MainGUI.WINDOW_ROCKPLANT, "toMineButton");
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_MINE));

        Swipe(Items()[0], Placed<MineBuilding>());
        // Every find from this swipe is flagged to double, and afterwards the bonus can no longer
        // be used.
        Assert.All(State.mineRewardHolder.list, r => Assert.True(r.shouldDouble));
        Assert.False(RockPlantBonus.CanUseDoubleBonus);
        var rewards = State.mineRewardHolder.list.Select(r => r.item_id).ToList();
        var counts = rewards.Distinct().ToDictionary(id => id, id => State.getItemCount(id));
        EmptyTheCarts(Placed<MineBuilding>());
        // Doubled finds pay twice per occurrence: rewards [a, b, b] raise a by 2 and b by 4.
        Assert.All(counts, c => Assert.Equal(c.Value + 2 * rewards.Count(id => id == c.Key), State.getItemCount(c.Key)));
    }

    [Fact]
    public void WarehouseSellsAnItemForItsSellPrice()
    {
        Open();
        Tap(Placed<WarehouseBuilding>());
        var storage = Window<WarehouseWindow>(MainGUI.WINDOW_STORAGE);
        var wheat = GameConfiguration.GetItem(100);
        int wheatCount = State.getItemCount(wheat.id), coins = State.getItemCount(ItemConfiguration.ITEM_MONEY);
        // The card is the button named after the item's image, and its Text child shows the stored
        // count.
        var card = storage.GetComponentsInChildren<Button>().Single(b => b.name == wheat.image);
        Assert.Equal(wheatCount.ToString(), card.transform.Find("Text").GetComponent<Text>().text);

        Press(card);
        Press(MainGUI.WINDOW_STORAGE, "SellPanel/PlusButton");
        Press(MainGUI.WINDOW_STORAGE, "SellPanel/GreenButton");

        // The test expects the sell panel to start at half the stock (integer division) and the
        // plus button to add one: with 9 wheat, 4 + 1 = 5 are sold, 4 stay and coins rise by 5 ×
        // sell_price.
        int sold = wheatCount / 2 + 1;
        Assert.Equal(wheatCount - sold, State.getItemCount(wheat.id));
        Assert.Equal(coins + sold * wheat.sell_price, State.getItemCount(ItemConfiguration.ITEM_MONEY));
        // The card is looked up again so its label is read after the sale.
        Assert.Equal((wheatCount - sold).ToString(), storage.GetComponentsInChildren<Button>().Single(b => b.name == wheat.image).transform.Find("Text").GetComponent<Text>().text);
    }

    /// <summary>Fills the warehouse with wheat and harvests a bed into it, which the full warehouse refuses.</summary>
    static BedBuilding HarvestIntoAFullWarehouse()
    {
        // Gives the free room as item 100: capacity 50 with 32 stored gives 18, leaving the
        // warehouse full.
        Give(100, State.GetBuildingsByType(Building.WAREHOUSE)[0].configuration.specific_1 - State.GetWarehouseItemsCount());
        // Takes the first bed that is not growing, so planting can start at once.
        var bed = GameManager.instance.location.PlacedBuildings.Values.OfType<BedBuilding>().First(b => !b.IsGrowing);
        var wheat = GameConfiguration.seedConfiguration.list[0];
        Tap(bed);
        Swipe(Items()[0], bed);
        // One second past the seed's growing time, so the bed is ready to harvest.
        GameRun.Wait(wheat.time + 1);
        int wheatCount = State.getItemCount(wheat.id);

        Tap(bed);
        Swipe(Items().Single(), bed);
        // The refused harvest leaves the bed ready and the wheat count unchanged, and the finalize
        // window is shown instead.
        Assert.True(bed.IsReady);
        Assert.Equal(wheatCount, State.getItemCount(wheat.id));
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_FINALIZE));
        return bed;
    }

    [Fact]
    public void FullWarehouseRefusesAHarvestAndOffersTheNextLevelForItsCost()
    {
        Open();
        var warehouse = State.GetBuildingsByType(Building.WAREHOUSE)[0];
        int capacity = warehouse.configuration.specific_1;
        var bed = HarvestIntoAFullWarehouse();

        // The next level is expected at building_id + 1, and the save must already hold its full
        // cost.
        int next = warehouse.building_id + 1;
        var cost = GameConfiguration.GetBuildingCost(next);
        var have = cost.ToDictionary(c => c.item_id, c => State.getItemCount(c.item_id));
        Assert.All(cost, c => Assert.True(have[c.item_id] >= c.item_count));
        // The first press leaves the finalize window open; only the second press pays and
        // upgrades.
        Press(MainGUI.WINDOW_FINALIZE, "Buttons/GreenButtonBig");
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_FINALIZE));
        Press(MainGUI.WINDOW_FINALIZE, "Buttons/GreenButtonBig");

        Assert.Equal(next, warehouse.building_id);
        Assert.True(warehouse.configuration.specific_1 > capacity);
        Assert.All(cost, c => Assert.Equal(have[c.item_id] - c.item_count, State.getItemCount(c.item_id)));
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_FINALIZE));
        Tap(bed);
        Swipe(Items().Single(), bed);
        // With the larger capacity the same harvest now goes through, so the bed is no longer
        // ready.
        Assert.False(bed.IsReady);
    }

    /// <summary>The storage window's upgrade, paid with the finalize window's button given.</summary>
    static void UpgradeWarehouse(string button)
    {
        Tap(Placed<WarehouseBuilding>());
        Press(MainGUI.WINDOW_STORAGE, "GreenButtonBig");
        // The finalize window's button named here chooses how the upgrade is paid, by cost or by
        // video.
        Press(MainGUI.WINDOW_FINALIZE, button);
        CloseWindows();
    }

    [Fact]
    public void WarehouseGoesFromItsSecondLevelToTheThirdForAVideoAndOnForTheNextLevelsCost()
    {
        Open();
        var warehouse = State.GetBuildingsByType(Building.WAREHOUSE)[0];
        // Given before the first upgrade, which is paid with the green button.
        Give(1054, 5);
        Give(ItemConfiguration.ITEM_MONEY, 200);
        UpgradeWarehouse("Buttons/GreenButtonBig");
        Assert.Equal(2, warehouse.configuration.level);

        UpgradeWarehouse("Buttons/VideoAdButton");
        Assert.Equal(3, warehouse.configuration.level);

        // The cost is read only for the step from level 3 to 4, which is the one checked below.
        var cost = GameConfiguration.GetBuildingCost(warehouse.building_id + 1);
        var have = cost.ToDictionary(c => c.item_id, c => State.getItemCount(c.item_id));
        UpgradeWarehouse("Buttons/GreenButtonBig");
        Assert.Equal(4, warehouse.configuration.level);
        Assert.All(cost, c => Assert.Equal(have[c.item_id] - c.item_count, State.getItemCount(c.item_id)));
    }

    [Fact]
    public void WarehouseAtItsLastLevelShowsItsCapacityAndOffersNoUpgrade()
    {
        Open();
        var warehouse = State.GetBuildingsByType(Building.WAREHOUSE)[0];
        // Set directly to 18 so that one paid upgrade reaches id 19, which the test expects to be
        // level 10, the last.
        warehouse.building_id = 18;
        foreach (var cost in GameConfiguration.GetBuildingCost(19))
            Give(cost.item_id, cost.item_count);
        UpgradeWarehouse("Buttons/GreenButtonBig");
        Assert.Equal(10, warehouse.configuration.level);

        Tap(Placed<WarehouseBuilding>());
        var storage = Gui.GetWindow(MainGUI.WINDOW_STORAGE).transform;
        // At the last level the label ends with "/" and the capacity, and the storage window has
        // no upgrade button.
        Assert.EndsWith("/" + warehouse.configuration.specific_1, storage.Find("StorageProgress/Label").GetComponent<Text>().text);
        Assert.False(storage.Find("GreenButtonBig").gameObject.activeSelf);
        CloseWindows();
        HarvestIntoAFullWarehouse();
        // The finalize window offered by a refused harvest hides its upgrade button at the last
        // level too.
        Assert.False(Gui.GetWindow(MainGUI.WINDOW_FINALIZE).transform.Find("Buttons/GreenButtonBig").gameObject.activeSelf);
    }

    [Fact]
    public void DocksSellASecondBoatFromTheLevelThatAllowsItForItsCost()
    {
        Open();
        var dock = Placed<DockBuilding>();
        Tap(dock);
        var docks = Window<DocksWindow>(MainGUI.WINDOW_DOCK);
        // Before the required level the second boat slot shows its restriction, with no buy button
        // and no ship.
        Assert.True(docks.transform.Find("Restriction2").gameObject.activeSelf);
        Assert.False(docks.transform.Find("BuyBoat2").gameObject.activeSelf);
        Assert.False(docks.transform.Find("Mask/Ship2").gameObject.activeSelf);
        TapOverlay();

        // The lowest level id whose boat_count is 2: if levels 7 and 9 allow two boats, level 7 is
        // used.
        int level = GameConfiguration.levels.list.Where(l => l.boat_count == 2).Min(l => l.id);
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[level].exp);
        Tap(dock);
        var cost = GameConfiguration.newBoatCostConfiguration.dict[2];
        Assert.True(docks.transform.Find("BuyBoat2").gameObject.activeSelf);
        Assert.Equal(cost.item_count.ToString(), docks.transform.Find("BuyBoat2/AddBoat2/Count").GetComponent<Text>().text);
        int coins = State.getItemCount(cost.item_id);
        Press(MainGUI.WINDOW_DOCK, "BuyBoat2/AddBoat2");

        Assert.Equal(coins - cost.item_count, State.getItemCount(cost.item_id));
        Assert.Equal(2, State.BoughtBoats);
        // The new boat (index 1) is expected to get between 3 and 5 cost entries.
        Assert.InRange(State.boatsHolder.list.Single(b => b.index == 1).cost.Count, 3, 5);
        Assert.True(docks.transform.Find("Mask/Ship2").gameObject.activeSelf);
        Assert.False(docks.transform.Find("BuyBoat2").gameObject.activeSelf);
        Assert.True(dock.transform.Find("Boats/Boat1").gameObject.activeSelf);
    }

    [Fact]
    public void BoxHelpAskedAtTheDocksIsKeptByTheServerOverARestart()
    {
        Open();
        Tap(Placed<DockBuilding>());
        var boat = State.boatsHolder.list.Single(b => b.index == 0);
        // The box path depends on how many cost entries the first boat has: with 4 it ends in
        // BoxesX4/ShipBox, and the number appended picks the box.
        string boxes = "Mask/Ship1/ShipBack/Mask/BoxesGroup/Boxes/BoxesX" + boat.cost.Count + "/ShipBox";
        var docks = Window<DocksWindow>(MainGUI.WINDOW_DOCK);
        Press(MainGUI.WINDOW_DOCK, boxes + "2");
        Assert.True(docks.transform.Find("LoadPanel/GreenButtonHelp").gameObject.activeSelf);
        Press(MainGUI.WINDOW_DOCK, "LoadPanel/GreenButtonHelp");
        // A few frames let the help request go through before the box is checked.
        GameRun.Frames(3);
        Assert.True(docks.transform.Find(boxes + "2/ShipBoxHelp").gameObject.activeSelf);

        State.saveGameState();
        // Saving first and restarting with keepData makes the request come back from the server
        // state.
        GameRun.Start(keepData: true);
        GameRun.Frames(5);
        // The second box pressed earlier is expected as help_sub_id 1 for this boat's id.
        Assert.Contains(GameManager.instance.myHelpRequests, r => r["help_type"].str == "boat" && r["help_id"].i == boat.id && r["help_sub_id"].i == 1);
        Gui.CloseAllWindowsNow();
        Tap(Placed<DockBuilding>());
        docks = Window<DocksWindow>(MainGUI.WINDOW_DOCK);
        Assert.True(docks.transform.Find(boxes + "2/ShipBoxHelp").gameObject.activeSelf);
        // Selecting another box then reports the request as sent instead of offering help again.
        Press(MainGUI.WINDOW_DOCK, boxes + "1");
        Assert.True(docks.transform.Find("LoadPanel/HelpRequestSent").gameObject.activeSelf);
        Assert.False(docks.transform.Find("LoadPanel/GreenButtonHelp").gameObject.activeSelf);
    }

    [Fact]
    public void ElevatorTakesThePlayerDownToTheDungeonRoomsFromItsLevelAndHomeAgain()
    {
        Open();
        // The elevator is found by type in State and then mapped to its placed building on the
        // location.
        var elevator = GameManager.instance.location.PlacedBuildings[State.GetBuildingsByType(BuildingConfiguration.TYPE_ELEVATOR)[0]];
        Tap(elevator);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_TEASER_DUNGEON));
        CloseWindows();

        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[Building.DUNGEON_LEVEL].exp);
        Press(Gui.normalMode.elevatorIndicator.GetComponent<Button>());
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_DUNGEON_VISIT));
        // Two seconds and ten frames leave time for the trip to finish before the dungeon is
        // checked.
        GameRun.Wait(2);
        GameRun.Frames(10);
        Assert.True(GameManager.instance.atDungeon);
        Assert.NotNull(GameManager.instance.dungeon);
        Assert.True(GameManager.instance.dungeon.IsReady);
        // Each room's object is active exactly when that room is not empty.
        Assert.All(State.roomsHolder.list, room => Assert.Equal(!room.IsEmpty, GameManager.instance.dungeon.transform.Find("Room" + room.id).gameObject.activeSelf));
        Assert.True(Gui.normalMode.homeButtonSmall.gameObject.activeSelf);

        Press(Gui.normalMode.homeButtonSmall);
        GameRun.Wait(2);
        GameRun.Frames(10);
        Assert.False(GameManager.instance.atDungeon);
        Assert.True(GameRun.AtFarm);
        // The elevator is placed again once the player is back at the farm.
        Assert.NotNull(GameManager.instance.location.PlacedBuildings[State.GetBuildingsByType(BuildingConfiguration.TYPE_ELEVATOR)[0]]);
    }
}
