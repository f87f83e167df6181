// Stand-in for the "__Internal" native calls (lib__Internal.so): the iOS notifications functions that
// NotificationsManager declares under UNITY_IOS. Local notifications are not available:
// nothing is scheduled or shown.
#define EXPORT __attribute__((visibility("default")))

EXPORT void Notifications_Initialise(void) {}
EXPORT void Notifications_Deinitialise(void) {}
EXPORT void Notifications_SetNotificationsEnabled(int enabled) {}
EXPORT void Notifications_ScheduleNotification(const char *sku, const char *body, const char *action, int timeLeft) {}
EXPORT void Notifications_CancelNotification(const char *sku) {}
EXPORT void Notifications_CancelAllNotifications(void) {}
EXPORT void Notifications_SetNotificationIcons(const char *icon, const char *smallIcon, unsigned argb) {}
