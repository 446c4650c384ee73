/*
 * Schedules local Android notifications and mirrors each one into the game state's
 * userNotifications list. The list is used to skip duplicates and to drop entries whose call time
 * has passed.
 */
using System;
using System.Linq;
using UnityEngine;
using Helpers = GlobalHelpers.Helpers;
using Assets.SimpleAndroidNotifications;

public class NotificationHelper {
    public static void RegisterForNotifications () {}
    /// <summary>
    /// Cancels every scheduled system notification and empties the stored list, keeping the two in
    /// step.
    /// </summary>
    public static void ClearNotifications () {
        NotificationManager.CancelAll();
        GameManager.instance.gameState.userNotifications.clear();
    }

    /// <summary>
    /// callTime is an absolute time in seconds, the same units as Helpers.GetCurrentTime. The
    /// notification is sent after callTime minus now. An identical title, message and callTime
    /// already stored makes this a no-op.
    /// </summary>
    public static void CreateNotification (string title, string message, int callTime) {
        if (HasNotification(title, message, callTime)) {
            return;
        }
        var callDelay = callTime - Helpers.GetCurrentTime();
        GameManager.instance.gameState.userNotifications.add(new UserNotification {
            title = title,
            message = message,
            callTime = callTime
        });
        // The accent color is given as 8-bit RGB channels scaled to Unity's 0–1 range.
        NotificationManager.SendWithAppIcon(TimeSpan.FromSeconds(callDelay), title, message, new Color(96f/255f, 125f/255f, 139f/255f), NotificationIcon.Custom);
    }

    public static void ClearOldNotifications () {
        if (GameManager.instance.gameState.userNotifications.list.Count == 0) {
            return;
        }
        var timestamp = Helpers.GetCurrentTime();
        Func<UserNotification, bool> oldNotificationCheck = notification => notification.callTime < timestamp;
        // The matches are copied with ToList before deleting, so the list is not changed while it
        // is being enumerated.
        var oldNotifications = GameManager.instance.gameState.userNotifications.list.Where(oldNotificationCheck).ToList();
        foreach (var oldNotification in oldNotifications) {
            GameManager.instance.gameState.userNotifications.delete(oldNotification);
        }
    }

    public static bool HasNotification(string title, string message, int callTime) {
        return GameManager.instance.gameState.userNotifications.list.Any(notification =>
            notification.callTime == callTime &&
            notification.title == title &&
            notification.message == message
        );
    }
}
