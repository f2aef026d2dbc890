// Stand-in for Unity's Android local notifications package: keeps what is scheduled (read it
// through AndroidNotificationCenter.Scheduled) and logs every call.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Unity.Notifications.Android
{
    public enum Importance
    {
        Default,
        High
    }

    public struct AndroidNotificationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Importance Importance { get; set; }
        public string Description { get; set; }

        public AndroidNotificationChannel(string id, string name, string description, Importance importance)
        {
            Id = id;
            Name = name;
            Description = description;
            Importance = importance;
        }
    }

    public struct AndroidNotification
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime FireTime { get; set; }

        public AndroidNotification(string title, string text, DateTime fireTime)
        {
            Title = title;
            Text = text;
            FireTime = fireTime;
        }
    }

    public static class AndroidNotificationCenter
    {
        private static readonly SortedDictionary<int, AndroidNotification> _scheduled = new SortedDictionary<int, AndroidNotification>();
        private static int _nextId = 1;

        public static IReadOnlyList<AndroidNotification> Scheduled
        {
            get { return new List<AndroidNotification>(_scheduled.Values).AsReadOnly(); }
        }

        /// <summary>
        /// Only logs: the channel is not kept, unlike the package, which registers it with Android,
        /// so SendNotification here accepts any channelId.
        /// </summary>
        public static void RegisterNotificationChannel(AndroidNotificationChannel channel)
        {
            Debug.Log("Notifications: RegisterNotificationChannel(" + channel.Id + ", " + channel.Name + ", "
                + channel.Description + ", " + channel.Importance + ")");
        }

        public static int SendNotification(AndroidNotification notification, string channelId)
        {
            int id = _nextId++;
            _scheduled[id] = notification;
            Debug.Log("Notifications: SendNotification(" + notification.Title + ", " + notification.Text + ", "
                + notification.FireTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + ", "
                + channelId + ") = " + id);
            return id;
        }

        public static void CancelNotification(int id)
        {
            Debug.Log("Notifications: CancelNotification(" + id + ")");
            _scheduled.Remove(id);
        }

        public static void CancelAllScheduledNotifications()
        {
            Debug.Log("Notifications: CancelAllScheduledNotifications()");
            _scheduled.Clear();
        }
    }
}
