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
        }
    }
}
