/*
 * Exercises the farm map: buying from the shop, refusing a purchase the coins don't cover, the
 * shop card's description, swipes over two beds, panel closing by ground taps, and moving
 * buildings in edit mode. Tests read the map through GameManager.instance.location, whose
 * PlacedBuildings maps each saved UserBuilding to its scene object, and compare it with
 * GameRun.State. That ties what stands on screen to what is stored. Play's helpers supply the
 * taps, presses and drags.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class MapTests
{
    /// <summary>
    /// Building configuration 1; the first test checks that its type resolves to a BedBuilding on
    /// the map.
    /// </summary>
    static BuildingConfiguration Bed => GameConfiguration.GetBuilding(1);

    [Fact]
    public void BuildingBoughtInTheShopIsPlacedOnAFreeCell()
    {
        Open();
        var location = GameManager.instance.location;
        // Each scene object is named after its prefab, an underscore and the saved id, so id 12
        // ends in _12.
        Assert.All(GameRun.State.buildingsHolder.list, b => Assert.Equal(b.configuration.PrefabName + "_" + b.id, location.PlacedBuildings[b].name));
        Assert.IsType<BedBuilding>(location.GetBuildingByType(Bed.type));
        // Each animal sits directly under its building's object and carries no building of its
        // own.
        Assert.All(location.GetComponentsInChildren<Animal>(true), a =>
        {
            Assert.Same(a.transform.parent.GetComponent<AnimalBuilding>(), a.building);
            Assert.Empty(a.GetComponentsInChildren<Building>(true));
        });
        int coins = GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY);
        int beds = GameRun.State.GetBuildingsBySubType(Bed.sub_type).Count;

        PressShopCard(Bed);
        // The selected building and its UserBuilding are kept so that, after Apply, the same
        // objects can be found in the state and on the map.
        Building selected = GameManager.instance.background.currentlySelected;
        Assert.Equal(MainGUI.MODE_EDIT, GameManager.instance.GUI.currentGameMode);
        UserBuilding bought = selected.userBuilding;
        Press(Gui.editMode.applyButton);

        Assert.Contains(bought, GameRun.State.buildingsHolder.list);
        Assert.Same(selected, location.PlacedBuildings[bought]);
        Assert.Equal(beds + 1, GameRun.State.GetBuildingsBySubType(Bed.sub_type).Count);
        // Coins drop by the count of building 1's first cost entry.
        Assert.Equal(coins - GameConfiguration.GetBuildingCost(1)[0].item_count, GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY));
        // Every cell of the width-by-height footprint, counted from the stored corner, resolves to
        // the placed object; a 2 by 2 bed checks four cells.
        for (int x = 0; x < Bed.width; x++)
            for (int y = 0; y < Bed.height; y++)
                Assert.Same(selected, location.GetBuildingOnPosition(bought.coords_x + x, bought.coords_y + y, UserBuilding.POSITION_MAP));
    }

    [Fact]
    public void ShopRefusesABuildingTheCoinsDoNotCover()
    {
        Open();
        // Taking away the balance minus five leaves exactly five coins, e.g. 120 coins become 5.
        GameRun.State.DecreaseItems(new System.Collections.Generic.List<ItemWithCount> {
            new ItemWithCount { item_id = ItemConfiguration.ITEM_MONEY, item_count = GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY) - 5 } }, "test", "0");
        int buildings = GameRun.State.buildingsHolder.list.Count;

        PressShopCard(Bed);

        Assert.Equal(MainGUI.MODE_NORMAL, GameManager.instance.GUI.currentGameMode);
        Assert.Null(GameManager.instance.background.currentlySelected);
        Assert.Equal(buildings, GameRun.State.buildingsHolder.list.Count);
        Assert.Equal(5, GameRun.State.getItemCount(ItemConfiguration.ITEM_MONEY));
    }

    [Fact]
    public void ShopCardDescriptionClosedWhileItFadesInShowsTheCardAgain()
    {
        Open();
        var coop = GameConfiguration.GetBuilding(110);
        Press(Gui.normalMode.shopButton);
        Transform info = Gui.GetWindow(MainGUI.WINDOW_SHOP).transform.Find("ScrollView/Viewport/Content/" + coop.IconName + "/infoCard");
        Press(info.Find("infoButton").GetComponent<Button>());
        // The description is pressed again right after it opened; the second of waiting lets any
        // fade finish before the check.
        Press(info.Find("descriptionGroup").GetComponent<Button>());
        GameRun.Wait(1);

        Assert.True(info.Find("mainGroup").gameObject.activeSelf);
        Assert.False(info.Find("descriptionGroup").gameObject.activeSelf);
    }

    [Fact]
    public void OneSwipeOverTwoBedsPlantsBothAndOneSickleSwipeHarvestsBoth()
    {
        Open();
        // The two beds must not be growing yet, so that each can take a seed from one drag.
        BedBuilding[] beds = GameManager.instance.location.PlacedBuildings.Values.OfType<BedBuilding>().Where(b => !b.IsGrowing).Take(2).ToArray();
        SeedConfiguration wheat = GameConfiguration.seedConfiguration.list[0];
        int seeds = State.getItemCount(wheat.id);

        Tap(beds[0]);
        // One drag passes over both beds in turn, so one gesture plants two and spends two seeds.
        Player.Drag(Items()[0].gameObject, beds[0].gameObject, beds[1].gameObject);
        Assert.All(beds, bed => Assert.True(bed.IsGrowing));
        Assert.Equal(seeds - 2, State.getItemCount(wheat.id));

        // One second past the seed's time makes both beds ready before the same drag harvests
        // them.
        GameRun.Wait(wheat.time + 1);
        Tap(beds[0]);
        Player.Drag(Items()[0].gameObject, beds[0].gameObject, beds[1].gameObject);
        GameRun.Frames(2);
        Assert.All(beds, bed => Assert.False(bed.IsGrowing || bed.IsReady));
        // The crop is the sum of the seed's rewards of its own item, given once per bed; with a
        // crop of 2 the count ends 2 above the start.
        int crop = GameConfiguration.GetSeedReward(wheat.id).Where(r => r.item_id == wheat.id).Sum(r => r.item_count);
        Assert.Equal(seeds - 2 + 2 * crop, State.getItemCount(wheat.id));
    }

    [Fact]
    public void TapOnTheGroundClosesTheOpenPanelButATapOnItsOwnBedKeepsIt()
    {
        Open();
        BedBuilding bed = Placed<BedBuilding>();
        Tap(bed);
        Assert.True(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));

        // A second tap on the same bed does not toggle the items panel off.
        Tap(bed);
        Assert.True(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));
        // A tap with no target object, only the point of cell 30,30, closes the panel.
        Player.Tap(null, Scenes.CellPosition(30, 30));
        Assert.False(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));
    }

    /// <summary>In edit mode the player drags the bed to the point given, then presses Apply.</summary>
    static Building MoveBed(Vector3 to)
    {
        Press(Gui.normalMode.editorButton);
        Building bed = GameManager.instance.location.PlacedBuildings.Values.OfType<BedBuilding>().First();
        // The drag names no target object, only a world point, so the building is let go wherever
        // that point falls.
        Player.Drag(bed.gameObject, ((GameObject)null, to));
        Press(Gui.editMode.applyButton);
        return bed;
    }

    [Fact]
    public void BuildingDraggedInEditModeStandsOnTheNewCellAtTheNextStart()
    {
        Open();
        UserBuilding bed = MoveBed(Scenes.CellPosition(30, 30)).userBuilding;
        Assert.Equal((30, 30), (bed.coords_x, bed.coords_y));
        // The quit message makes the game save before the restart reads the kept data.
        PlayerLoop.Broadcast("OnApplicationQuit");

        GameRun.Start(keepData: true);
        // Looked up by id in the reloaded state, since the earlier UserBuilding belongs to the
        // previous run.
        Assert.Equal((30, 30), (GameRun.State.buildingsHolder.dict[bed.id].coords_x, GameRun.State.buildingsHolder.dict[bed.id].coords_y));
    }

    [Fact]
    public void BuildingDraggedOntoAnotherGoesBackToItsCellAndTheChiefHouseCannotBeStored()
    {
        Open();
        var chief = GameManager.instance.location.PlacedBuildings.Values.First(b => b.name.StartsWith("chief_house"));
        Building bed = GameManager.instance.location.PlacedBuildings.Values.OfType<BedBuilding>().First();
        var from = (bed.userBuilding.coords_x, bed.userBuilding.coords_y);
        // A drop onto the chief house is refused, so the stored cell stays as captured before the
        // move.
        MoveBed(chief.transform.position);
        Assert.Equal(from, (bed.userBuilding.coords_x, bed.userBuilding.coords_y));

        Press(Gui.normalMode.editorButton);
        Play.Tap(chief);
        Assert.Same(chief, GameManager.instance.background.currentlySelected);
        // The chief house can be selected in edit mode, but its storage button stays hidden.
        Assert.False(GameManager.instance.GUI.editMode.storageButton.gameObject.activeSelf);
    }
}
