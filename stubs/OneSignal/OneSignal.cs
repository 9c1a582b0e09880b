// Stand-in for the OneSignal push service: keeps the game's handler; the host delivers notifications to it.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public delegate void NotificationReceived(string message, Dictionary<string, object> additionalData, bool isActive);

    private static NotificationReceived handler;

    public static void Init(string appId, string googleProjectNumber, NotificationReceived inNotificationDelegate)
    {
        handler = inNotificationDelegate;
        Debug.Log("OneSignal.Init: " + appId);
    }

    // Stand-in only: a notification as the push server would send it (isActive false: the player opened it).
    public static void Deliver(string message, Dictionary<string, object> additionalData, bool isActive)
    {
        Debug.Log("OneSignal.Deliver: " + message);
        if (handler != null)
        {
            handler(message, additionalData, isActive);
        }
    }
}
