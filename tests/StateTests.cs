/*
 * Tests that drive the game through GameRun check how game state is built, saved, restored and
 * spent. Farm turns the saved holders into one JSON text, so two states can be compared as
 * strings. ChangeFarmAndSave changes the farm, saves it and runs frames before a test compares or
 * corrupts stored copies. GameRun.Start begins a fresh game, while Start(keepData: true) restarts
 * on the stored data, which lets a test damage saves between runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StateTests
{
    static string LocalSavePath
    {
        // Points at the local save file that the corruption test overwrites.
        get { return Path.Combine(Application.persistentDataPath, GameState.SAVE_NAME); }
    }

    /// <summary>The saved records of the farm (not the counts and times a start computes anew).</summary>
    internal static string Farm(GameState state)
    {
        // One JSON line per holder in a fixed order, so equal strings mean every listed holder
        // serialized identically.
        return string.Join("\n", new object[] { state.itemsHolder, state.buildingsHolder, state.seedsHolder, state.animalsHolder,
            state.treesHolder, state.ordersHolder, state.boatsHolder }.Select(holder => JsonUtility.ToJson(holder)));
    }

    /// <summary>Adds coins and a bed in storage, saves the way the game does and lets the upload finish.</summary>
    internal static void ChangeFarmAndSave()
    {
        GameRun.State.AddItems(new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, 50) }, "Test");
        GameRun.State.AddBuildingToStorage(1);
        GameRun.State.saveGameState();
        // The corruption test compares against the farm saved here, so these frames run before any
        // stored copy is read or damaged.
        GameRun.Frames(5);
    }

    [Fact]
    public void NewGameHasTheStartBuildingsAndInventoryOfTheData()
    {
        GameRun.Start();

        var start = GameConfiguration.startBuildings.list;
        var buildings = GameRun.State.buildingsHolder;
        Assert.Equal(start.Select(b => b.building_id), buildings.list.Select(b => b.building_id));
        // Ids must be non-zero and distinct: each start building gets its own id.
        Assert.Equal(start.Count, buildings.list.Select(b => b.id).Where(id => id != 0).Distinct().Count());
        Assert.Equal(start.Count, buildings.dict.Count);
        var placed = GameManager.instance.location.PlacedBuildings;
        Assert.All(buildings.list, b => Assert.True(placed.ContainsKey(b)));
        // Distinct view names show that each placed building has its own view object.
        Assert.Equal(start.Count, placed.Values.Select(view => view.name).Distinct().Count());
        foreach (var item in GameConfiguration.startInventoryConfiguration.list)
            Assert.Equal(item.item_count, GameRun.State.getItemCount(item.item_id));
    }

    [Fact]
    public void CorruptedSavesFallBackToTheOtherSaveThenToANewGame()
    {
        GameRun.Start();
        ChangeFarmAndSave();
        string saved = Farm(GameRun.State);

        // With only the local file broken, the restart must restore exactly the farm saved above
        // from the other copy.
        File.WriteAllText(LocalSavePath, "not a save!");
        GameRun.Start(keepData: true);
        Assert.Equal(saved, Farm(GameRun.State));

        // Now the local file and every user's server save are broken, so the restart must fall
        // back to a new game: newGame set, 100 coins and the start buildings.
        File.WriteAllText(LocalSavePath, "not a save!");
        var store = GameServer.ServerStore.Load();
        foreach (var user in store.Users)
            user["save"] = "not a save!";
        store.Save();
        GameRun.Start(keepData: true);
        Assert.True(GameState.newGame);
        Assert.Equal(100, GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY));
        Assert.Equal(GameConfiguration.startBuildings.list.Count, GameRun.State.buildingsHolder.list.Count);
    }

    [Fact]
    public void TryToBuyPaysWhenTheBalanceCoversTheCostAndElseOffersTheShortfall()
    {
        GameRun.Start();
        var state = GameRun.State;
        int paid = 0;
        var coins = new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, 60) };

        // Paying 60 leaves 40, so the balance was 100; the callback runs once and GoldSpent
        // records the 60.
        state.TryToBuy(coins, "Test", "1", () => paid++);
        Assert.Equal(1, paid);
        Assert.Equal(40, state.getItemCount(ItemConfiguration.ITEM_MONEY));
        Assert.Equal(60, state.GoldSpent);

        // 60 coins against 40 and 21 diamonds against 20 must both fail, leaving the callback
        // count and balances unchanged and the buy and bank windows open after two frames.
        state.TryToBuy(coins, "Test", "1", () => paid++);
        state.TryToBuy(new List<UserItem> { new UserItem(ItemConfiguration.ITEM_DIAMONDS, 21) }, "Test", "1", () => paid++);
        GameRun.Frames(2);
        Assert.Equal(1, paid);
        Assert.Equal(40, state.getItemCount(ItemConfiguration.ITEM_MONEY));
        Assert.Equal(20, state.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
        Assert.True(GameManager.instance.GUI.GetWindow(MainGUI.WINDOW_BUY).activeSelf);
        Assert.True(GameManager.instance.GUI.GetWindow(MainGUI.WINDOW_BANK).activeSelf);
    }
}
