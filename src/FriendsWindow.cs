using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The friends list: one row per friend with name and level, redrawn when the friends' info
/// arrives while the window is open.
/// </summary>
public class FriendsWindow : Window
{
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

        foreach (JSONObject friend in GameManager.instance.userFriends)
        {
            var row = new GameObject("Friend" + friend["id"].i);
            row.transform.SetParent(friendsContainer, false);
            var label = row.AddComponent<Text>();
            label.text = SocialHelpers.GetUsername(friend) + " " + GameManager.instance.gameState.getUserLevel((int)friend["exp"].i);
            JSONObject visited = friend;
            row.AddComponent<Button>().onClick.AddListener(() => Visit(visited));
        }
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
