/*
 * Drives the game's lifecycle through simulated host messages and player input. It checks that a
 * pause writes the local save and schedules the return notifications, that the autosave and the
 * exit window's confirmation both keep the farm, and that a lost network ends in a quit without
 * saving. It also checks that timed effects on screen expire and that corner taps do not open the
 * cheats window. Each test starts a fresh game with Play's Open, then acts through Pause, Resume
 * and HostQuits, which broadcast the messages the host would send.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using GameServer;
using GlobalHelpers;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class LifecycleTests
{
    /// <summary>
    /// Path of the file the game saves to; tests delete it first, so its return proves the step
    /// under test wrote it.
    /// </summary>
    static string LocalSave => Path.Combine(Application.persistentDataPath, GameState.SAVE_NAME);

    // The player's pause and resume, in the order Android sends them.
    static void Pause()
    {
        PlayerLoop.Broadcast("OnApplicationFocus", false);
        PlayerLoop.Broadcast("OnApplicationPause", true);
    }

    static void Resume()
    {
        PlayerLoop.Broadcast("OnApplicationPause", false);
        PlayerLoop.Broadcast("OnApplicationFocus", true);
        // Two frames give components that react on a later Update time to run before the caller
        // asserts.
        GameRun.Frames(2);
    }

    /// <summary>The local day and hour each scheduled return notification is due at, in day order.</summary>
    static List<(int days, int hour)> ReturnNotifications()
    {
        // Day offsets count from the server's date, so a notification due tomorrow at 10 gives (1,
        // 10).
        var today = Helpers.GetServerDateTime().Date;
        // The five localized return texts identify which scheduled notifications are return ones;
        // any other scheduled notification is filtered out below.
        var messages = Enumerable.Range(1, 5).Select(day => LanguageManager.Instance.GetTextValue("notification_return_day" + day)).ToList();
        // Each due time is the current Unix time plus the delay in whole seconds, turned back into
        // a DateTime; Where and Select keep the scheduler's order, so comparing lists also checks
        // that day order.
        return NotificationManager.Scheduled.Where(n => messages.Contains(n.Message))
            .Select(n => Helpers.UnixTimeStampToDateTime(Helpers.GetCurrentTime() + (int)n.Delay.TotalSeconds))
            .Select(due => ((due.Date - today).Days, due.Hour)).ToList();
    }

    [Fact]
    public void PauseSavesAndSchedulesTheReturnNotificationsEveryTimeAndResumeUpdatesTheOpenWindow()
    {
        Open();
        File.Delete(LocalSave);
        State.AddItems(new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, 50) }, "Test");
        Pause();
        Assert.True(File.Exists(LocalSave));
        var expected = new List<(int, int)> { (GameManager.NOTIFICATION_DAY_1, GameManager.NOTIFICATION_DAY_1_HOURS),
            (GameManager.NOTIFICATION_DAY_2, GameManager.NOTIFICATION_DAY_2_HOURS), (GameManager.NOTIFICATION_DAY_3, GameManager.NOTIFICATION_DAY_3_HOURS),
            (GameManager.NOTIFICATION_DAY_4, GameManager.NOTIFICATION_DAY_4_HOURS), (GameManager.NOTIFICATION_DAY_5, GameManager.NOTIFICATION_DAY_5_HOURS) };
        Assert.Equal(expected, ReturnNotifications());

        Tap(Placed<WarehouseBuilding>());
        Press(MainGUI.WINDOW_STORAGE, "GreenButtonBig");
        var storage = Gui.GetWindow(MainGUI.WINDOW_FINALIZE).transform.Find("StorageProgressBlock/StorageProgress/Label").GetComponent<Text>();
        // These items are added while the window is already open, so only a refresh on resume can
        // bring the label to the new count, as in 12/50.
        State.AddItems(new List<UserItem> { new UserItem(100, 3) }, "Test");
        Resume();
        Assert.StartsWith(State.GetWarehouseItemsCount() + "/", storage.text);

        Pause();
        // A second pause must give the same five entries, not ten, so rescheduling has to replace
        // the earlier return notifications.
        Assert.Equal(expected, ReturnNotifications());
    }

    /// <summary>The program ends as the game asked (Application.Quit): the host sends OnApplicationQuit.</summary>
    static void HostQuits()
    {
        // The game must already have asked to quit before the host's message is simulated, so a
        // button that did not request it fails here.
        Assert.True(Application.QuitRequested);
        PlayerLoop.Broadcast("OnApplicationQuit");
    }

    [Fact]
    public void FarmIsSavedEveryTwentySecondsAndWhenThePlayerLeavesThroughTheExitWindow()
    {
        Open();
        File.Delete(LocalSave);
        // Twenty-one seconds cover one full autosave period with a second to spare.
        GameRun.Wait(21);
        Assert.True(File.Exists(LocalSave));

        // Escape brings up the exit window; the wait lets it appear before its button is pressed.
        Player.Key(KeyCode.Escape);
        GameRun.Wait(1);
        Press(MainGUI.WINDOW_EXIT, "cancelButton");
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_EXIT));
        Assert.False(Application.QuitRequested);
        State.AddItems(new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, 7) }, "Test");
        // The snapshot includes the money added after the cancel, so equality after the restart
        // shows the quit path saved the latest state.
        string farm = StateTests.Farm(State);
        GameRun.Wait(1);
        Player.Key(KeyCode.Escape);
        GameRun.Wait(1);
        Press(MainGUI.WINDOW_EXIT, "okButton");
        HostQuits();
        // The restart loads the kept save file, not the game still in memory.
        GameRun.Start(keepData: true);
        Assert.Equal(farm, StateTests.Farm(State));
    }

    [Fact]
    public void WithoutNetworkTheErrorWindowStaysUntilItsButtonClosesTheGameWithoutSaving()
    {
        Open();
        Player.Network(false);
        // Six seconds without network pass before the error window is expected.
        GameRun.Wait(6);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_ERROR));
        // The file's content now is the baseline that the money added next must not reach.
        string saved = File.ReadAllText(LocalSave);
        State.AddItems(new List<UserItem> { new UserItem(ItemConfiguration.ITEM_MONEY, 7) }, "Test");

        // CloseWindows uses this same overlay tap to dismiss windows, but it leaves the error
        // window open.
        TapOverlay();
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_ERROR));
        Press(MainGUI.WINDOW_ERROR, "okButton");
        HostQuits();
        // The file is unchanged, so neither the error button nor OnApplicationQuit saved the added
        // money.
        Assert.Equal(saved, File.ReadAllText(LocalSave));
    }

    [Fact]
    public void IdleMillSleepsAndTheWarehouseBarCostIconsAndMessagesGoAfterTheirTime()
    {
        Open();
        var mill = Placed<CraftBuilding>();
        // Searched with inactive objects included, since the indicator is switched off while the
        // mill works.
        var zzz = mill.GetComponentInChildren<ZzzIndicator>(true);
        Assert.True(zzz.gameObject.activeSelf);
        Tap(mill);
        // Three swipes of the first item; the message assertion shows that one of them found no
        // space.
        for (int press = 0; press < 3; press++)
            Swipe(Items()[0], mill);
        Assert.False(zzz.gameObject.activeSelf);
        Assert.Equal(LanguageManager.Instance.GetTextValue("craft_no_space"), Gui.GetComponentInChildren<AnimTextMessage>().text);
        Tap(Placed<BedBuilding>());
        Swipe(Items()[0], Placed<BedBuilding>());
        // The bed swipe spends one of the item, shown by the icon as -1.
        Assert.Equal("-1", Gui.transform.Find("DecreasingIcon/Text").GetComponent<Text>().text);

        // After two recipe times the indicator is back, so the mill is idle again.
        GameRun.Wait(2 * GameConfiguration.GetRecipe(401).time);
        Assert.True(zzz.gameObject.activeSelf);
        Tap(mill);
        Tap(Gui.Panels[MainGUI.CRAFT_PANEL].GetComponentsInChildren<CraftCard>().First(c => c.name.EndsWith("_ready")));
        GameRun.Frames(2);
        Assert.True(Gui.FlyStorage.activeSelf);
        // Capacity is specific_1 of the first warehouse's building configuration.
        int capacity = GameConfiguration.GetBuilding(State.GetBuildingsByType(Building.WAREHOUSE)[0].building_id).specific_1;
        Assert.Equal(State.GetWarehouseItemsCount() + "/" + capacity, Gui.FlyStorage.transform.Find("Image/Text").GetComponent<Text>().text);

        // Five seconds later every transient effect is gone; the searches include inactive
        // objects, so hidden leftovers still fail.
        GameRun.Wait(5);
        Assert.False(Gui.FlyStorage.activeSelf);
        Assert.Empty(Gui.GetComponentsInChildren<AnimTextMessage>(true));
        Assert.Empty(Gui.GetComponentsInChildren<DecreasingIcon>(true));
        Assert.Empty(Gui.GetComponentsInChildren<FlyingIcon>(true));
    }

    [Fact]
    public void CheatsWindowStaysClosedWhilePlaying()
    {
        Open();
        // GameManager.Update opens it after this sequence of corner taps, but only past a hash check nothing sets.
        var corners = new[] { new Vector2(0, 0), new Vector2(Screen.width, 0), new Vector2(0, Screen.height), new Vector2(Screen.width, Screen.height) };
        // Indexes into corners in Unity screen coordinates with the origin at bottom left: 0 is
        // bottom left, 1 bottom right, 2 top left, 3 top right.
        foreach (int corner in new[] { 0, 0, 3, 3, 0, 1, 0, 2 })
        {
            Player.Touch(TouchPhase.Began, corners[corner], null);
            Player.Touch(TouchPhase.Ended, corners[corner], null);
        }
        // Five frames give the Update that watches the taps time to act.
        GameRun.Frames(5);
        Assert.False(Gui.GetWindow(MainGUI.WINDOW_CHEATS).activeSelf);
    }
}
