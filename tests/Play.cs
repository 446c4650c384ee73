using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's steps the tests share: a new game on the farm, a tap on a building, a window's
/// component, a press of a button and the items of the bottom panel.
/// </summary>
public static class Play
{
    static MainGUI Gui => GameManager.instance.GUI;

    /// <summary>A new game (keepData: on the data folder already set) with the daily bonus closed and the tutorial's comix tapped away.</summary>
    public static void Open(bool keepData = false)
    {
        GameRun.Start(keepData);
        Gui.CloseAllWindowsNow();
        GameRun.Frames(2);
        for (ComixWindow comix; (comix = Gui.GetComponentInChildren<ComixWindow>()) != null; GameRun.Frames(2))
            comix.closeButton.onClick.Invoke();
    }

    public static void Tap(Building building)
    {
        building.ProcessTouch();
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

    /// <summary>Presses a button: its listeners run, the editor's first.</summary>
    public static void Press(Button button)
    {
        button.onClick.Invoke();
        GameRun.Frames(2);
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

    /// <summary>The player's drag of a bottom-panel item onto a building.</summary>
    public static void Swipe(Draggable item, Component target)
    {
        Player.Drag(item.gameObject, target.gameObject, target.transform.position);
        GameRun.Frames(2);
    }
}
