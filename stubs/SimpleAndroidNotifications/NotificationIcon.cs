// Stand-in for Simple Android Notifications' Assets.SimpleAndroidNotifications.NotificationIcon (the plugin is not
// here): the small icon kinds the game names.
namespace Assets.SimpleAndroidNotifications
{
    public enum NotificationIcon
    {
        Custom
    }
}
