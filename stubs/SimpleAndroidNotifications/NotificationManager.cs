// Stand-in for Simple Android Notifications' Assets.SimpleAndroidNotifications.NotificationManager (no Android device
// here): keeps the scheduled notifications in a list instead of handing them to the system.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
    public static class NotificationManager
    {
        static readonly List<NotificationParams> scheduled = new List<NotificationParams>();
        static int lastId;

        public static IReadOnlyList<NotificationParams> Scheduled => scheduled;

        public static int SendWithAppIcon(TimeSpan delay, string title, string message, Color smallIconColor, NotificationIcon smallIcon)
        {
            NotificationParams notification = new NotificationParams
            {
                Id = ++lastId,
                Delay = delay,
                Title = title,
                Message = message,
                SmallIcon = smallIcon,
                SmallIconColor = smallIconColor
            };
            scheduled.Add(notification);
            return notification.Id;
        }

        public static void CancelAll()
        {
            scheduled.Clear();
        }
    }
}
