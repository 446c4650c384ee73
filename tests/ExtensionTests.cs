/*
 * Follows an extension of the farm's land from its purchase, through building across a restart, to
 * its finalizing, and checks that its land then holds a bed. A bed bought in the shop is dragged
 * onto the extension's cell both before and after. The x it ends on tells whether that land is
 * open. The first four other extensions are opened for video before the tested one is bought.
 * OnMap looks the extension up by its configuration name, because after Open(keepData: true) the
 * test must find it again on the new map.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class ExtensionTests
{
    static Transform Finalize => Gui.GetWindow(MainGUI.WINDOW_FINALIZE).transform;

    static Extension OnMap(int name)
    {
        // SingleOrDefault returns null once the extension is gone from the map, which the test
        // asserts after finalizing.
        return GameManager.instance.location.Extensions.SingleOrDefault(e => e.configuration.name == name);
    }

    /// <summary>
    /// The cell a bed bought in the shop, dragged onto the given cell and applied, is left on; the next bed
    /// the shop then brings while the level allows more is discarded.
    /// </summary>
    static int BedBroughtTo(int x, int y)
    {
        PressShopCard(GameConfiguration.GetBuilding(1));
        Building bed = GameManager.instance.background.currentlySelected;
        Player.Drag(bed.gameObject, ((GameObject)null, Scenes.CellPosition(x, y)));
        Press(Gui.editMode.applyButton);
        if (Gui.currentGameMode == MainGUI.MODE_EDIT)
            Press(Gui.editMode.discardButton);
        return bed.userBuilding.coords_x;
    }

    [Fact]
    public void ExtensionIsBoughtBuiltAndFinalizedAfterARestartAndItsLandThenTakesABuilding()
    {
        Open();
        var extension = GameManager.instance.location.Extensions[0];
        int name = extension.configuration.name, x = extension.coordsX, y = extension.coordsY;
        // While the land is closed, the bed cannot stay on the extension's cell, so its x differs.
        Assert.NotEqual(x, BedBroughtTo(x, y));
        // The first four extensions open for a video, the next ones for their cost.
        foreach (var other in GameManager.instance.location.Extensions.Skip(1).Take(4).ToList())
        {
            Tap(other);
            Press(MainGUI.WINDOW_FINALIZE, "Buttons/VideoAdButton");
        }

        Tap(extension);
        var cost = GameConfiguration.GetExtensionCost(name).Single();
        // The single cost item's count is the text shown in the window's items block.
        Assert.Equal(cost.item_count.ToString(), Finalize.Find("ItemsBlock").GetComponentInChildren<Text>().text);
        int coins = State.getItemCount(cost.item_id);
        Press(MainGUI.WINDOW_FINALIZE, "Buttons/GreenButtonBig");
        Assert.Equal(coins - cost.item_count, State.getItemCount(cost.item_id));
        Assert.True(State.GetUserExtension(name).isBuilding);

        // The run ends as a quit would, and the game then opens again on the same data folder.
        PlayerLoop.Broadcast("OnApplicationQuit");
        Open(keepData: true);
        extension = OnMap(name);
        Tap(extension);
        Assert.True(Gui.IsPanelVisible("SpeedUpPanel"));

        // One second past the building time. The next tap then pays the finalize cost and gives
        // the reward.
        GameRun.Wait(extension.configuration.time + 1);
        var finalizeCost = GameConfiguration.GetExtensionFinalizeCost(name).Single();
        var reward = GameConfiguration.GetExtensionFinalizeReward(name).Single();
        int tools = State.getItemCount(finalizeCost.item_id), rewards = State.getItemCount(reward.item_id);
        Tap(extension);
        Assert.Equal(tools - finalizeCost.item_count, State.getItemCount(finalizeCost.item_id));
        Assert.Equal(rewards + reward.item_count, State.getItemCount(reward.item_id));
        Assert.True(State.GetUserExtension(name).isReady);
        Assert.Null(OnMap(name));
        // Unity's bool conversion of a destroyed object is false, so this checks that the old
        // extension's object was destroyed.
        Assert.False(extension);
        // With the land finalized, the bed stays on the extension's cell.
        Assert.Equal(x, BedBroughtTo(x, y));
    }
}
