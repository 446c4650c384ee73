/*
 * Checks the speed-up panel of a growing crop: it shows the wait and its crystal price, its button
 * finishes the crop for that price, and with too few crystals it opens the bank instead.
 * GrowingBedTapped gives both tests a bed planted and tapped so the panel is up.
 */
using GlobalHelpers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class SpeedUpTests
{
    static Transform Panel => Gui.Panels["SpeedUpPanel"].transform;

    /// <summary>Plants the first seed on the first bed and taps it while it grows.</summary>
    static BedBuilding GrowingBedTapped()
    {
        var bed = Placed<BedBuilding>();
        // The first tap opens the bed's item list, the swipe plants the first item, and the second
        // tap shows the panel.
        Tap(bed);
        Swipe(Items()[0], bed);
        Tap(bed);
        return bed;
    }

    [Fact]
    public void PanelShowsTheWaitAndItsPriceAndItsButtonFinishesTheCropForIt()
    {
        Open();
        int crystals = State.getItemCount(ItemConfiguration.ITEM_DIAMONDS);
        var bed = GrowingBedTapped();
        // Seconds left to grow, from which both the timer text and the price are derived.
        int left = bed.seed.finishTime - Helpers.GetCurrentTime();
        Assert.True(Gui.IsPanelVisible("SpeedUpPanel"));
        Assert.Equal(Helpers.SecondsToHHMMSS(left), Panel.Find("Timer/Text").GetComponent<Text>().text);
        Assert.Equal(Helpers.GetSpeedUpCost(left).ToString(), Panel.Find("GreenButton/Count").GetComponent<Text>().text);

        Press(Panel.Find("GreenButton").GetComponent<Button>());
        Assert.True(bed.IsReady);
        Assert.Equal(crystals - Helpers.GetSpeedUpCost(left), State.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
        Assert.False(Gui.IsPanelVisible("SpeedUpPanel"));
    }

    [Fact]
    public void WithTooFewCrystalsTheBankOpensAndNothingIsFinished()
    {
        Open();
        // Removes every crystal the farm has.
        State.DecreaseItems(Helpers.CrystalsToCost(State.getItemCount(ItemConfiguration.ITEM_DIAMONDS)), "Test", "0");
        var bed = GrowingBedTapped();

        Press(Panel.Find("GreenButton").GetComponent<Button>());
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_BANK));
        // The crop keeps growing and the panel stays open.
        Assert.True(bed.IsGrowing);
        Assert.True(Gui.IsPanelVisible("SpeedUpPanel"));
    }
}
