using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's steps the tests share: a new game on the farm, a tap on a building, a window's
/// component, a press of a button, the items of the bottom panel, and the items, orders and windows
/// (settings, friends, shop) several test files reach the same way.
/// </summary>
public static class Play
{
    public static MainGUI Gui => GameManager.instance.GUI;

    /// <summary>The level from which the friends button shows.</summary>
    public const int FriendsLevel = 7;

    public static GameState State => GameRun.State;

    /// <summary>A new game (keepData: on the data folder already set) with the daily bonus closed and the tutorial's comix tapped away.</summary>
    public static void Open(bool keepData = false)
    {
        GameRun.Start(keepData);
        Gui.CloseAllWindowsNow();
        GameRun.Frames(2);
        for (ComixWindow comix; (comix = Gui.GetComponentInChildren<ComixWindow>()) != null; GameRun.Frames(2))
            Press(comix.closeButton);
    }

    /// <summary>The player's tap on a building, an animal or a button.</summary>
    public static void Tap(Component target)
    {
        Player.Tap(target.gameObject);
        GameRun.Frames(2);
    }

    public static T Placed<T>(string prefab = null) where T : Building
    {
        return GameManager.instance.location.PlacedBuildings.Values.OfType<T>().First(b => prefab == null || b.name.StartsWith(prefab));
    }

    public static T Window<T>(string name) where T : Component
    {
        return Gui.GetWindow(name).GetComponent<T>();
    }

    /// <summary>The player's tap on a button: its listeners run, the editor's first.</summary>
    public static void Press(Button button)
    {
        Tap(button);
    }

    /// <summary>Presses the button at path under the window.</summary>
    public static void Press(string window, string path)
    {
        Press(Gui.GetWindow(window).transform.Find(path).GetComponent<Button>());
    }

    public static Draggable[] Items()
    {
        return Gui.Panels[MainGUI.BOTTOM_ITEMS_PANEL].GetComponentsInChildren<Draggable>();
    }

    /// <summary>The player's drag of a bottom-panel item over buildings, let go on the last.</summary>
    public static void Swipe(Draggable item, params Component[] targets)
    {
        Player.Drag(item.gameObject, targets.Select(target => target.gameObject).ToArray());
        GameRun.Frames(2);
    }

    /// <summary>Adds items and closes the windows they bring (a level-up's).</summary>
    public static void Give(int itemId, int count)
    {
        State.AddItems(new List<UserItem> { new UserItem(itemId, count) }, "Test");
        GameRun.Frames(2);
        Gui.CloseAllWindowsNow();
        GameRun.Frames(2);
    }

    /// <summary>The orders window opened with the truck button, the order's pin pressed on its map.</summary>
    public static OrdersWindow OpenOrder(UserOrder order)
    {
        Press(Gui.normalMode.truckButton);
        var orders = Window<OrdersWindow>(MainGUI.WINDOW_ORDERS);
        Press(orders.regions[order.region].pins[order.pin].pinObject.GetComponentInChildren<Button>());
        return orders;
    }

    /// <summary>Adds the order's items, sends it and unloads the truck when it is back.</summary>
    public static void Deliver(UserOrder order)
    {
        State.AddItems(order.cost.Select(cost => new UserItem(cost.item_id, cost.item_count)).ToList(), "Test");
        OpenOrder(order);
        Press(MainGUI.WINDOW_ORDERS, "ButtonActive");
        Gui.CloseAllWindowsNow();
        GameRun.Wait(OrdersWindow.ORDER_TRIP_TIME / 1000 + 1);
        Press(Gui.normalMode.truckButton);
        GameRun.Wait(3);
    }

    public static SettingsWindow OpenSettings()
    {
        Press(Gui.normalMode.transform.Find("BottomGUI/Buttons/SettingsButton").GetComponent<Button>());
        return Window<SettingsWindow>(MainGUI.WINDOW_SETTINGS);
    }

    /// <summary>A new game at the level that shows the friends button, whose game server's store setUp fills, and its
    /// friends window with the rows the server sends.</summary>
    public static Transform OpenFriends(System.Action<GameServer.ServerStore> setUp)
    {
        Open();
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[FriendsLevel].exp);
        var store = GameServer.ServerStore.Load();
        setUp(store);
        store.Save();
        // The game asks the server for the friends' info every FRIENDS_UPDATE_TIME seconds.
        GameRun.Wait(GameManager.FRIENDS_UPDATE_TIME);
        Gui.CloseAllWindowsNow();
        Press(Gui.normalMode.friendsButton);
        GameRun.Frames(3);
        return Window<FriendsWindow>(MainGUI.WINDOW_FRIENDS).friendsContainer;
    }

    /// <summary>Opens the shop (on the tab given) and presses the building's card.</summary>
    public static void PressShopCard(BuildingConfiguration building, int tab = ShopWindow.TabIndexYard)
    {
        Press(Gui.normalMode.shopButton);
        Press(MainGUI.WINDOW_SHOP, "ShopTab" + tab);
        Press(Gui.GetWindow(MainGUI.WINDOW_SHOP).GetComponentsInChildren<ShopCard>().First(c => c.name == building.IconName).GetComponent<Button>());
    }

    /// <summary>The player's taps beside the windows on screen until none is left.</summary>
    public static void CloseWindows()
    {
        for (int i = 0; i < 10 && Gui.CurrentVisibleWindow != null; i++)
            TapOverlay();
    }

    /// <summary>The player's tap beside the open window, on the overlay, a second after it opened.</summary>
    public static void TapOverlay()
    {
        GameRun.Wait(1);
        Press(Gui.backgroundOverlay.GetComponent<Button>());
    }
}
