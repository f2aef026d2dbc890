/*
 * Schedules a local Android reminder for the daily level on a channel that the lazily created
 * instance registers in its constructor, so going through Instance always registers the channel
 * before UpdateDailyLevelNotification sends anything. The channel's name and description and the
 * reminder's title and text come from the same two localized keys; the channel's are read only
 * once, when the instance is created.
 */
using Fillword.Utils;
using Fillwords.Models;
using Fillwords.Utils.Localization;
using Unity.Notifications.Android;

namespace Fillwords.Utils
{
    /// <summary>
    /// The local reminder that the next daily level is open.
    /// </summary>
    public class Notifications
    {
        private static readonly string DailyLevelChannelId = "daily_level";

        private static Notifications _instance;

        private Notifications()
        {
            AndroidNotificationCenter.RegisterNotificationChannel(new AndroidNotificationChannel(DailyLevelChannelId,
                LocalizedStringHelper.Instance.LocalizedString("Notification.DailyLevel.Title"),
                LocalizedStringHelper.Instance.LocalizedString("Notification.DailyLevel.Text"), Importance.Default));
        }

        public static Notifications Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Notifications();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Replaces the scheduled reminder with one at the time the next daily level opens.
        /// </summary>
        public void UpdateDailyLevelNotification()
        {
            // This cancels every scheduled notification of the app, not only this channel's, so
            // repeated calls leave just the one reminder sent below.
            AndroidNotificationCenter.CancelAllScheduledNotifications();
            AndroidNotificationCenter.SendNotification(new AndroidNotification(
                LocalizedStringHelper.Instance.LocalizedString("Notification.DailyLevel.Title"),
                LocalizedStringHelper.Instance.LocalizedString("Notification.DailyLevel.Text"),
                PlayerSettings.Instance.LastDailyLevelCompleteDate.AddHours(Consts.DailyLevelDelayHours)), DailyLevelChannelId);
        }
    }
}
