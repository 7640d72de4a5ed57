// Stand-in for the notification plug-in's icon enum (Assets.SimpleAndroidNotifications).
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon { Bell }
}
