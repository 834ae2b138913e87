// Stand-in for the OS local notification plugin (LocalNotification): keeps and prints the scheduled notifications.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
    public class Scheduled
    {
        public int id;
        public long delay;
        public long timeout;
        public string title;
        public string message;
    }

    /// <summary>Scheduled repeating notifications by id.</summary>
    public static Dictionary<int, Scheduled> Notifications = new Dictionary<int, Scheduled>();

    /// <summary>
    /// The colour, sound, vibration and lights arguments are ignored, and nothing reaches the
    /// device.
    /// </summary>
    public static void SendRepeatingNotification(int id, long delay, long timeout, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights)
    {
        Notifications[id] = new Scheduled { id = id, delay = delay, timeout = timeout, title = title, message = message };
        Debug.Log("LocalNotification " + id + " in " + delay + " every " + timeout + ": " + title + " - " + message);
    }

    public static void CancelNotification(int id)
    {
        Notifications.Remove(id);
        Debug.Log("LocalNotification cancel " + id);
    }
}
