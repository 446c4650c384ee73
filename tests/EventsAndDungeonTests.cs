/*
 * Plays the ufo event and the dungeon's collection rooms through the player's own controls, then
 * checks the game state and the texts and images in the windows that open. Each test starts a new
 * game with Open and gives items straight into State before pressing buttons by their paths in the
 * windows. The ufo tests run the virtual clock past the whole event with GameRun.Wait. The dungeon
 * tests first reach the dungeon through GoDown. Expected payouts come from the event's and rooms'
 * own configuration, so the asserts follow the data and not fixed numbers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

public class EventsAndDungeonTests
{
    [Fact]
    public void FinishedUfoEventOffersWhatItsUnsentVisitOwesOnceThenItsSummary()
    {
        Open();
        var userEvent = State.GetCurrentEvent();
        // Only the cost boxes with index 0 are kept, so the items given below fill just the first
        // line of the single visit. With two boxes in that line, the loop presses Place1 and
        // Place2 of Shelf1.
        var line = userEvent.ufos.Single().cost.Where(box => box.index == 0).ToList();
        // Giving exactly that line's items lets each load press succeed while the other lines stay
        // empty.
        State.AddItems(line.Select(box => new UserItem(box.item_id, box.item_count)).ToList(), "Test");
        Press(Gui.normalMode.eventButton);
        for (int place = 1; place <= line.Count; place++)
        {
            Press(MainGUI.WINDOW_EVENT, "ItemPlaceMask/ItemPlace2/Shelf1/Place" + place + "/Item");
            Press(MainGUI.WINDOW_EVENT, "LoadPanel/GreenButton");
        }
        // The event window is closed by tapping the overlay, so the visit is never sent.
        TapOverlay();
        // This runs the clock through every ufo's stay and flight, past the event's end. For
        // example, 3 ufos with a 60 s stay and a 10 s flight wait 3 × 70 = 210 s.
        GameRun.Wait(UFOGenerator.UfoCount * (UFOGenerator.UfoStayTime + UFOGenerator.UfoFlyTime));
        Assert.False(State.HasActiveEvent);
        // The finish window comes when the event ends, after the windows queued before it (the rate-me window comes on a timer).
        for (int i = 0; i < 5 && !Gui.IsWindowVisible(MainGUI.WINDOW_EVENT_FINISH); i++)
            TapOverlay();
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_EVENT_FINISH));
        var finish = Window<EventFinishWindow>(MainGUI.WINDOW_EVENT_FINISH);
        // The first visit left unsent with its first line loaded: it owes that line's tier.
        int owedCoins = userEvent.ufos[0].result.Single(r => r.index == 0 && r.item_id == ItemConfiguration.ITEM_MONEY).item_count;
        int owedEnergy = userEvent.ufos[0].result.Single(r => r.index == 0 && r.item_id == ItemConfiguration.ITEM_ENERGY).item_count;
        // Balances are read before the award button, so the asserts below measure only what that
        // press adds.
        int coins = State.getItemCount(ItemConfiguration.ITEM_MONEY), energy = State.getItemCount(ItemConfiguration.ITEM_ENERGY);
        // The owed coins are shown before anything is paid.
        Assert.Equal(owedCoins.ToString(), finish.transform.Find("BubbleAvard/TextIncome/CountSC/Text").GetComponent<Text>().text);

        // The award press pays the owed tier and switches the window to its final bubble, whose
        // count is expected to equal UfoCount.
        Press(MainGUI.WINDOW_EVENT_FINISH, "BubbleAvard/GreenButtonBig");
        Assert.Equal(coins + owedCoins, State.getItemCount(ItemConfiguration.ITEM_MONEY));
        Assert.Equal(energy + owedEnergy, State.getItemCount(ItemConfiguration.ITEM_ENERGY));
        Assert.True(finish.transform.Find("BubbleFinal").gameObject.activeSelf);
        Assert.Equal(UFOGenerator.UfoCount.ToString(), finish.transform.Find("BubbleFinal/TextSent/Count/Text").GetComponent<Text>().text);
        Press(MainGUI.WINDOW_EVENT_FINISH, "BubbleFinal/GreenButtonBig");
        Assert.True(userEvent.all_rewards_taken);
        Assert.False(Gui.IsWindowVisible(MainGUI.WINDOW_EVENT_FINISH));

        // A second event check must neither queue the finish window again nor pay the coins a
        // second time.
        UFOGenerator.CheckEvents();
        Assert.False(Gui.IsWindowQueuedOrShown(MainGUI.WINDOW_EVENT_FINISH));
        Assert.Equal(coins + owedCoins, State.getItemCount(ItemConfiguration.ITEM_MONEY));
    }

    [Fact]
    public void VisitSentWithEveryLineLoadedPaysItsRandomBonusOnce()
    {
        Open();
        // The event holds a single visit. Giving its whole cost lets all three lines of two places
        // each be loaded by the loop below.
        var ufo = State.GetCurrentEvent().ufos.Single();
        State.AddItems(ufo.cost.Select(box => new UserItem(box.item_id, box.item_count)).ToList(), "Test");
        Press(Gui.normalMode.eventButton);
        for (int line = 0; line < 3; line++)
            for (int place = 1; place <= 2; place++)
            {
                Press(MainGUI.WINDOW_EVENT, "ItemPlaceMask/ItemPlace2/Shelf" + (line + 1) + "/Place" + place + "/Item");
                Press(MainGUI.WINDOW_EVENT, "LoadPanel/GreenButton");
            }
        int energy = State.getItemCount(ItemConfiguration.ITEM_ENERGY);
        // This is the send button. The clock then runs ten seconds before energy is counted.
        Press(MainGUI.WINDOW_EVENT, "GreenButton");
        GameRun.Wait(10);
        // Every tier's energy, and the bonus of one to three that only the top (mystery) tier holds.
        int bonus = State.getItemCount(ItemConfiguration.ITEM_ENERGY) - energy - ufo.result.Where(r => r.item_id == ItemConfiguration.ITEM_ENERGY).Sum(r => r.item_count);
        // InRange is inclusive, so bonuses of 1, 2 and 3 pass and a bonus of 0 fails.
        Assert.InRange(bonus, 1, 3);
    }

    /// <summary>
    /// Gives the experience the dungeon level asks for, presses the elevator, and runs clock and
    /// frames until atDungeon is set. CompleteSetInARoom adds its room items before calling it.
    /// </summary>
    static void GoDown()
    {
        Give(ItemConfiguration.ITEM_EXP, GameConfiguration.levels.dict[Building.DUNGEON_LEVEL].exp);
        Press(Gui.normalMode.elevatorIndicator.GetComponent<Button>());
        GameRun.Wait(2);
        GameRun.Frames(10);
        Assert.True(GameManager.instance.atDungeon);
    }

    [Fact]
    public void DungeonRoomShowsItsCollectionItemsAndItsPrize()
    {
        Open();
        GoDown();
        // Room1 and GetRoomItems(1) name the same room, so the first item's image name finds its
        // button among the room's children.
        var room = GameManager.instance.dungeon.transform.Find("Room1");
        var item = GameConfiguration.GetRoomItems(1)[0];

        Press(room.Find(item.image).GetComponent<Button>());
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_COLLECTION_ITEM));
        Assert.Equal(GameConfiguration.GetTranslation(item.name), Gui.GetWindow(MainGUI.WINDOW_COLLECTION_ITEM).transform.Find("ItemName").GetComponent<Text>().text);
        CloseWindows();

        Press(room.Find("Prize").GetComponent<Button>());
        Assert.True(Gui.IsWindowVisible(MainGUI.WINDOW_COLLECTION_PRIZE));
        // Single throws, and so fails the test, unless room 1 has exactly one building reward.
        var prize = GameConfiguration.GetBuilding(GameConfiguration.collectionRewardConfiguration.list.Single(r => r.room_id == 1 && r.reward_type == CollectionRewardConfiguration.TYPE_BUILDING).reward_id);
        Assert.Equal(prize.IconName, Gui.GetWindow(MainGUI.WINDOW_COLLECTION_PRIZE).transform.Find("PrizeCircle/PrizeIcon").GetComponent<Image>().sprite.name);
    }

    [Fact]
    public void CompleteSetInARoomGivesItsNextRewardAndTheBadgeFalls()
    {
        Open();
        // One of each room 1 item completes its set before the descent.
        State.AddItems(GameConfiguration.GetRoomItems(1).Select(item => new UserItem(item.id, 1)).ToList(), "Test");
        GoDown();
        // The reward with reward_number 1 is the one the completed set owes first.
        var reward = GameConfiguration.collectionRewardConfiguration.list.Single(r => r.room_id == 1 && r.reward_number == 1);
        int before = State.getItemCount(reward.reward_id);
        // The badge counts rewards not yet taken: one before the press, zero after it.
        Assert.Equal(1, State.GetCollectionNotTakenRewards());

        var take = GameManager.instance.dungeon.transform.Find("Room1/Reward");
        Press(take.GetComponent<Button>());
        Assert.Equal(before + reward.reward_count, State.getItemCount(reward.reward_id));
        Assert.True(State.HasCollectionReward(reward.id));
        Assert.Equal(0, State.GetCollectionNotTakenRewards());
        // The take button hides once the reward is held.
        Assert.False(take.gameObject.activeSelf);
    }
}
