using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friends panel: one row per friend with name and level, then the friend requests to the
/// player, those the player sent, the random players and the help rewards, each with its server
/// action; redrawn when the friends' info arrives while the window is open.
/// </summary>
public class FriendsWindow : Window
{
    /// <summary>A help the friend accepted pays the helper one ticket.</summary>
    public const int HELP_REWARD_TICKETS = 1;

    public Transform friendsContainer;

    public override void Init(object payload, Action callback)
    {
        base.Init(payload, callback);
        DrawFriends();
    }

    public void DrawFriends()
    {
        for (int i = friendsContainer.childCount - 1; i >= 0; i--)
        {
            Transform row = friendsContainer.GetChild(i);
            Destroy(row.gameObject);
            row.SetParent(null);
        }

        ServerActions serverActions = GameManager.instance.ServerActions;
        foreach (JSONObject friend in GameManager.instance.userFriends)
        {
            JSONObject visited = friend;
            GameObject row = AddRow("Friend" + Id(friend), friend);
            row.AddComponent<Button>().onClick.AddListener(() => Visit(visited));
            AddButton(row, "Remove", () => serverActions.RemoveFriend(Id(visited), OnFriendsChanged));
        }
        foreach (JSONObject request in GameManager.instance.inRequests)
        {
            JSONObject asker = request;
            AddButton(AddRow("Request" + Id(request), request), "Accept", () => serverActions.AddFriend(Id(asker), OnFriendsChanged));
        }
        foreach (JSONObject request in GameManager.instance.outRequests)
        {
            AddRow("Sent" + Id(request), request);
        }
        foreach (JSONObject player in GameManager.instance.randomFriends)
        {
            JSONObject added = player;
            AddButton(AddRow("Player" + Id(player), player), "Add", () => serverActions.AddFriend(Id(added), OnFriendsChanged));
        }
        for (int i = 0; i < GameManager.instance.helpRewards.Count; i++)
        {
            JSONObject help = GameManager.instance.helpRewards[i];
            GameObject row = AddRow("HelpReward" + i, help);
            AddButton(row, "Take", () => TakeHelpReward(help, row.transform));
        }
    }

    private GameObject AddRow(string name, JSONObject user)
    {
        var row = new GameObject(name);
        row.transform.SetParent(friendsContainer, false);
        row.AddComponent<Text>().text = SocialHelpers.GetUsername(user) + " " + GameManager.instance.gameState.getUserLevel((int)user["exp"].i);
        return row;
    }

    private static void AddButton(GameObject row, string name, UnityEngine.Events.UnityAction action)
    {
        var button = new GameObject(name).AddComponent<Button>();
        button.transform.SetParent(row.transform, false);
        button.onClick.AddListener(action);
    }

    private static string Id(JSONObject user)
    {
        return user["id"].i.ToString();
    }

    private static void OnFriendsChanged(UnityEngine.Networking.DownloadHandler downloadHandler)
    {
        GameManager.instance.GetFriends(() => { });
    }

    /// <summary>
    /// The server hands the reward over once; the tickets then go to the player's items.
    /// </summary>
    private void TakeHelpReward(JSONObject help, Transform row)
    {
        GameManager.instance.ServerActions.AcceptReward(Id(help), help["help_type"].str, help["help_id"].i.ToString(), help["help_sub_id"].i.ToString(), downloadHandler =>
        {
            if (downloadHandler.text != "ok")
            {
                return;
            }
            var reward = new List<UserItem> { new UserItem(ItemConfiguration.ITEM_TICKET, HELP_REWARD_TICKETS) };
            GameManager.instance.gameState.AddItems(reward, "HelpReward");
            FlyingIcon.AnimateIcons(reward, row);
            GameManager.instance.GetHelpRequests();
        });
    }

    /// <summary>
    /// A pressed row visits that friend: the visit window shows while the friend's save comes from
    /// the server, then their farm loads.
    /// </summary>
    public void Visit(JSONObject friend)
    {
        string friendId = friend["id"].i.ToString();
        GameManager.instance.GUI.showWindow(MainGUI.WINDOW_FRIEND_VISIT, FriendVisitWindow.TO_FRIEND, null);
        GameManager.instance.ServerActions.GetUserLocation(friendId, downloadHandler =>
            GameManager.instance.changeUser(friendId, friend, downloadHandler.text, true));
    }
}
