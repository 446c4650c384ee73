/*
 * Covers the production buildings through the player's gestures: the mill's recipe queue with
 * speed-ups and cancels, the workshop's timed gifts, the tree's harvests and axe, feeding a coop,
 * and an axe swipe that should change nothing. Each test opens a fresh game, taps a building to
 * show its panel, swipes a bottom-panel item onto it and reads the state. Timers are run out with
 * GameRun.Wait. Card picks the one craft card whose name ends in a state suffix such as _ready or
 * _active.
 */
using GlobalHelpers;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class ProductionTests
{
    static CraftCard Card(string state)
    {
        // Single throws when no card or more than one card has the suffix, so an unexpected count
        // fails here.
        return Gui.Panels[MainGUI.CRAFT_PANEL].GetComponentsInChildren<CraftCard>().Single(c => c.name.EndsWith(state));
    }

    [Fact]
    public void FeedMillCraftsTheRecipePressedInItsPanelAndItsProductIsTaken()
    {
        Open();
        var mill = Placed<CraftBuilding>();
        int wheat = State.getItemCount(100);
        Tap(mill);
        Assert.True(Gui.IsPanelVisible(MainGUI.CRAFT_PANEL));

        // The second item's swipe queues nothing; only the first item's swipe starts recipe 401
        // and costs two of item 100.
        Swipe(Items()[1], mill);
        Assert.Empty(mill.userBuilding.crafts);
        Swipe(Items()[0], mill);
        Assert.Equal(401, mill.userBuilding.crafts.Single().recipe_id);
        Assert.Equal(wheat - 2, State.getItemCount(100));

        // Waiting exactly the recipe time is enough for the craft to be ready.
        GameRun.Wait(GameConfiguration.GetRecipe(401).time);
        Tap(mill);
        Tap(Card("_ready"));
        Assert.Equal(1, State.getItemCount(401));
        Assert.Empty(mill.userBuilding.crafts);
    }

    [Fact]
    public void CraftSpedUpWithCrystalsMovesTheQueueAndACancelledOneIsDroppedForACrystal()
    {
        Open();
        var mill = Placed<CraftBuilding>();
        Tap(mill);
        Swipe(Items()[0], mill);
        Swipe(Items()[0], mill);
        var crafts = mill.userBuilding.crafts.ToArray();
        int secondFinish = crafts[1].finish_time, crystals = State.getItemCount(ItemConfiguration.ITEM_DIAMONDS);
        Press(Card("_active").button);
        // The time left on the first craft sets both the crystal cost and the shift of the second
        // craft: with 30 seconds left, the second finishes 30 seconds earlier.
        int left = crafts[0].finish_time - Helpers.GetCurrentTime();
        Press(Card("_active").finishButton);
        Assert.True(crafts[0].IsReady);
        Assert.Equal(secondFinish - left, crafts[1].finish_time);
        Assert.Equal(crystals - Helpers.GetSpeedUpCost(left), State.getItemCount(ItemConfiguration.ITEM_DIAMONDS));

        // After the speed-up the active card is the second craft; cancelling it leaves the first
        // craft alone and costs one more crystal.
        Press(Card("_active").button);
        Press(Card("_active").cancelButton);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_CANCEL_CRAFT));
        Press(MainGUI.WINDOW_CANCEL_CRAFT, "Buttons/GreenButton");
        GameRun.Frames(2);
        Assert.Same(crafts[0], mill.userBuilding.crafts.Single());
        Assert.Equal(crystals - Helpers.GetSpeedUpCost(left) - 1, State.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
    }

    [Fact]
    public void WorkshopGivesABuildingMaterialThenShowsTheWaitThatCrystalsCut()
    {
        Open();
        var workshop = Placed<WorkshopBuilding>();
        // The gift comes from nextWorkshopItem; the first tap gives one, picks a building material
        // as the next item and sets a wait in the future.
        int first = State.nextWorkshopItem, had = State.getItemCount(first);
        Tap(workshop);
        Assert.Equal(had + 1, State.getItemCount(first));
        Assert.Equal(ItemConfiguration.ITEM_TYPE_FOR_BUILD, GameConfiguration.GetItem(State.nextWorkshopItem).item_type);
        Assert.True(State.nextWorkshopTime > Helpers.GetCurrentTime());

        // A tap during the wait opens the window whose green button pays the speed-up cost of the
        // seconds left.
        Tap(workshop);
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_WORKSHOP));
        int crystals = State.getItemCount(ItemConfiguration.ITEM_DIAMONDS);
        int cost = Helpers.GetSpeedUpCost(State.nextWorkshopTime - Helpers.GetCurrentTime());
        Press(Gui.GetWindow(MainGUI.WINDOW_WORKSHOP).transform.Find("GreenButton").GetComponent<Button>());
        Assert.Equal(crystals - cost, State.getItemCount(ItemConfiguration.ITEM_DIAMONDS));
        GameRun.Wait(1);
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_WORKSHOP));

        int next = State.nextWorkshopItem;
        had = State.getItemCount(next);
        Tap(workshop);
        Assert.Equal(had + 1, State.getItemCount(next));
    }

    [Fact]
    public void AppleTreeGivesItsHarvestsUntilItDiesAndIsThenCutWithTheAxe()
    {
        Open();
        var tree = Placed<TreeBuilding>();
        Tap(tree);
        Assert.True(Gui.IsPanelVisible("SpeedUpPanel"));
        // Each harvest waits the grow time and adds two of item 150, so after harvest n the count
        // is 2n; after maxGrowCount harvests the tree is dead.
        for (int harvest = 1; harvest <= tree.maxGrowCount; harvest++)
        {
            GameRun.Wait(tree.growTime);
            Tap(tree);
            Assert.Equal(2 * harvest, State.getItemCount(150));
        }
        Assert.True(tree.isDead);

        int axes = State.getItemCount(480);
        Tap(tree);
        // The swipe of Item480 costs one, gives one of item 1100 and removes the tree from both
        // the tree records and the building list.
        Swipe(Items().Single(b => b.name == "Item480"), tree);
        Assert.Equal(axes - 1, State.getItemCount(480));
        Assert.Equal(1, State.getItemCount(1100));
        Assert.Null(State.GetUserTree(tree.userBuilding.id));
        Assert.DoesNotContain(tree.userBuilding, State.buildingsHolder.list);
    }

    [Fact]
    public void FeedSwipedOverABedAndThenTheCoopFeedsOnlyTheChickensThatGiveTheirEggsToTheCollectingTool()
    {
        Open();
        var coop = Placed<AnimalBuilding>();
        Animal[] animals = coop.GetComponentsInChildren<Animal>();
        AnimalConfiguration chicken = GameConfiguration.GetAnimal(animals[0].userAnimal.animal_id);
        // One feed per animal; the bed first on the swipe path takes none and shows no error, so
        // all of it reaches the coop.
        Give(chicken.eat_item_id, animals.Length);
        Tap(coop);
        Swipe(Items().Single(), Placed<BedBuilding>(), coop);
        Assert.False(Placed<BedBuilding>().HasSeed);
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_ERROR));
        Assert.All(animals, a => Assert.False(a.userAnimal.isHungry));
        // After the animal's time the tool swipe gives one of item 210 per animal and leaves each
        // one hungry again.
        GameRun.Wait(chicken.time);

        Tap(coop);
        Swipe(Items().Single(), coop);
        Assert.Equal(animals.Length, State.getItemCount(210));
        Assert.All(animals, a => Assert.True(a.userAnimal.isHungry));
    }

    [Fact]
    public void AxeSwipedOverOtherBuildingsOpensNothingSpendsNothingAndClearsNothing()
    {
        Open();
        var bush = Placed<Building>("bush");
        int axes = State.getItemCount(480);
        // The tap on the bush shows the items panel the swiped item comes from; the path then
        // crosses four buildings the item does not act on.
        Tap(bush);
        Swipe(Items().Single(b => b.name == "Item480"), Placed<WarehouseBuilding>(), Placed<MineBuilding>(), Placed<BedBuilding>(), Placed<Building>("chief_house"));
        Assert.Null(Gui.CurrentVisibleWindow);
        Assert.Equal(axes, State.getItemCount(480));
        Assert.Contains(bush.userBuilding, State.buildingsHolder.list);
    }
}
