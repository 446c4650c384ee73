/*
 * Plays through the main GUI: windows shown over the overlay and queued one after another, the
 * bottom items panel for beds and animal houses, and the orders window from the truck button. The
 * class's own Open wraps Play.Open and also asserts that no tutorial is running. Close asserts
 * that the given window is the one on top before tapping the overlay, so a wrong window order
 * fails at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class GuiTests
{
    /// <summary>A new game opened on the farm, with no tutorial left running.</summary>
    static void Open()
    {
        Play.Open();
        Assert.False(GameManager.instance.TutorialEngine.HasWorkingTutorials);
    }

    static void Close(string windowName)
    {
        Assert.Same(Gui.GetWindow(windowName), Gui.CurrentVisibleWindow);
        TapOverlay();
    }

    [Fact]
    public void WindowOpensOverTheOverlayAndClosesThroughMainGUI()
    {
        Open();
        // Every window in AlwaysWindows exists from the start, before any is opened.
        Assert.All(MainGUI.AlwaysWindows, name => Assert.NotNull(Gui.GetWindow(name)));

        OpenSettings();
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_SETTINGS));
        Assert.Same(Gui.GetWindow(MainGUI.WINDOW_SETTINGS), Gui.CurrentVisibleWindow);
        Assert.True(Gui.backgroundOverlay.activeSelf);

        Close(MainGUI.WINDOW_SETTINGS);
        Assert.False(Gui.AnyWindowIsVisible());
        Assert.False(Gui.backgroundOverlay.activeSelf);
        Assert.Null(Gui.CurrentVisibleWindow);
    }

    [Fact]
    public void QueuedWindowsOpenOneAfterAnother()
    {
        Open();
        Gui.QueueWindow(MainGUI.WINDOW_ABOUT);
        Gui.QueueWindow(MainGUI.WINDOW_RATE_ME);
        // After two frames the first queued window shows, while the second only counts as queued.
        GameRun.Frames(2);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_ABOUT));
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_RATE_ME));
        Assert.True(Gui.IsWindowQueuedOrShown(MainGUI.WINDOW_RATE_ME));

        // Closing the top window brings up the next one in the queue.
        Close(MainGUI.WINDOW_ABOUT);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_RATE_ME));
        Close(MainGUI.WINDOW_RATE_ME);
        Assert.False(Gui.AnyWindowIsVisible());
    }

    [Fact]
    public void BedShowsItsSeedsAndASeedDraggedOntoItIsPlanted()
    {
        Open();
        BedBuilding bed = GameManager.instance.location.PlacedBuildings.Values.OfType<BedBuilding>().First(b => !b.IsGrowing);
        Tap(bed);

        Assert.True(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));
        Draggable[] items = Items();
        // There is one draggable per seed configuration, in the same order as the list.
        Assert.Equal(GameConfiguration.seedConfiguration.list.Count, items.Length);

        // Dragging the second seed leaves the bed empty. The first seed then plants it, and the
        // panel hides.
        Swipe(items[1], bed);
        Assert.False(bed.IsGrowing);
        Swipe(items[0], bed);
        Assert.True(bed.IsGrowing);
        Assert.Equal(GameConfiguration.seedConfiguration.list[0].id, bed.seed.seedId);
        Assert.False(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));
    }

    [Fact]
    public void AnimalHouseToolFeedsItsHungryAnimals()
    {
        Open();
        AnimalBuilding coop = GameManager.instance.location.PlacedBuildings.Values.OfType<AnimalBuilding>().First();
        Animal[] animals = coop.GetComponentsInChildren<Animal>();
        AnimalConfiguration animal = GameConfiguration.GetAnimal(animals[0].userAnimal.animal_id);
        // One food per animal, so feeding them all uses the stock up exactly, which the zero count
        // checks.
        GameRun.State.AddItems(new List<ItemWithCount> { new ItemWithCount { item_id = animal.eat_item_id, item_count = animals.Length } }, "test", 0);

        Tap(coop);
        // Single asserts that the coop shows exactly one item.
        Swipe(Items().Single(), coop);

        Assert.All(animals, a => Assert.False(a.userAnimal.isHungry));
        Assert.Equal(0, GameRun.State.getItemCount(animal.eat_item_id));
        Assert.False(Gui.IsPanelVisible(MainGUI.BOTTOM_ITEMS_PANEL));
    }

    [Fact]
    public void TruckButtonOpensTheOrdersWithAPinPerOrder()
    {
        Open();
        Press(Gui.normalMode.truckButton);

        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_ORDERS));
        Transform orders = Gui.GetWindow(MainGUI.WINDOW_ORDERS).transform;
        // Pins are TabSwitchers whose parent is named pinObject. Their count must match the orders
        // whose finish is not -1.
        int pins = orders.GetComponentsInChildren<TabSwitcher>().Count(p => p.transform.parent.name == "pinObject");
        Assert.Equal(GameRun.State.ordersHolder.list.Count(o => o.finish != -1), pins);
    }
}
