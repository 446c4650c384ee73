/*
 * Each test seeds the game server's store with users and friend or help rows through OpenFriends,
 * presses buttons in the friends list, and compares the row names the list then holds. A row name
 * joins a kind and a user id, such as Request51 or Player50. One array of names therefore checks
 * both the order of the rows and each row's state.
 */
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>
/// The friends panel's rows and their server actions, on rows put in the game server's store.
/// </summary>
public class FriendsTests
{
    /// <summary>
    /// These are the names of the list's children in sibling order.
    /// </summary>
    static string[] Rows(Transform list)
    {
        return Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i).name).ToArray();
    }

    static void Press(Transform list, string row, string button)
    {
        // Single throws unless the named row has exactly one button with that name.
        Play.Press(list.GetChild(Rows(list).ToList().IndexOf(row)).GetComponentsInChildren<Button>().Single(b => b.name == button));
        // Three frames pass before the rows are read again.
        GameRun.Frames(3);
    }

    [Fact]
    public void RandomPlayerIsAskedAndAnAcceptedRequestMakesAFriend()
    {
        var list = OpenFriends(store =>
        {
            store.Users.Add(new JsonObject { ["id"] = 50, ["device"] = "random", ["exp"] = 40, ["save"] = "save" });
            store.Users.Add(new JsonObject { ["id"] = 51, ["device"] = "asker", ["exp"] = 0 });
            // This is an unaccepted request from user 51 to user 1, the player in these tests. It
            // gives the Request51 row, listed before Player50.
            store.Friends.Add(new JsonObject { ["from"] = 51, ["to"] = 1, ["accepted"] = false });
        });
        Assert.Equal(new[] { "Request51", "Player50" }, Rows(list));

        Press(list, "Player50", "Add");
        Assert.Equal(new[] { "Request51", "Sent50" }, Rows(list));
        Press(list, "Request51", "Accept");
        Assert.Equal(new[] { "Friend51", "Sent50" }, Rows(list));
    }

    [Fact]
    public void HelpRewardIsTakenFromTheServerAsATicket()
    {
        var list = OpenFriends(store =>
        {
            store.Users.Add(new JsonObject { ["id"] = 50, ["device"] = "friend", ["exp"] = 40 });
            store.Helps.Add(new JsonObject { ["in_user_id"] = 50, ["out_user_id"] = 1, ["help_type"] = "boat", ["help_id"] = 1, ["help_sub_id"] = 0, ["accepted"] = 1 });
        });
        int tickets = GameRun.State.getItemCount(ItemConfiguration.ITEM_TICKET);

        Press(list, "HelpReward0", "Take");
        // Taking the help reward pays HELP_REWARD_TICKETS tickets and empties both the game's help
        // rewards and the list.
        Assert.Equal(tickets + FriendsWindow.HELP_REWARD_TICKETS, GameRun.State.getItemCount(ItemConfiguration.ITEM_TICKET));
        Assert.Empty(GameManager.instance.helpRewards);
        Assert.Empty(Rows(list));
    }
}
