/*
 * Registers a notification handler with OneSignal at Start and turns notifications received while
 * isActive is false that carry earnCoins into a reward. HandleNotification adds the amount and
 * shows the alert; OnEarnCoinsEvent, on OK, credits coins, logs to analytics, refreshes the map
 * and resets the pending amount.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameThriveController : MonoBehaviour
{
    public string AppID = "YOUR_ONESIGNAL_APP_ID";

    public PanelAlert alert;
    public PanelMap panelMap;
    public GoogleAnalyticsV3 googleAnalytics;
    // Use this for initialization
    void Start()
    {
		OneSignal.Init (AppID, "YOUR_GOOGLE_PROJECT_NUMBER", HandleNotification);
    }

    private void OnEarnCoinsEvent()
    {
        // Unsubscribes itself so a later OK on the same alert does not credit again.
        alert.OnOK -= OnEarnCoinsEvent;
        UserData.Instance.coins += earnCoins;
        googleAnalytics.LogEvent("Notification", "Accepted", "EarnCoins", UserData.Instance.coins);
        panelMap.AddCoinsPoints(UserData.Instance.coins);
        earnCoins = 0;
    }

    /// <summary>
    /// Accumulates across notifications until OK is pressed; amounts 50 and 20 leave 70, credited
    /// once.
    /// </summary>
    private int earnCoins = 0;
    private void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
    {

        Debug.Log("HandleNotification(isActive): "+ isActive);
        Debug.Log("HandleNotification(message): " + message);
        Debug.Log("HandleNotification(additionalData): " + additionalData);

        if(isActive) {
        } else {
            if(additionalData != null) {
                if(additionalData.ContainsKey("earnCoins")){
                    object earn;
                    if(additionalData.TryGetValue("earnCoins", out earn)){
                        earnCoins += int.Parse(earn.ToString());
                        // Removing before adding keeps at most one subscription, so repeated
                        // notifications never credit the total twice.
                        alert.OnOK -= OnEarnCoinsEvent;
                        alert.OnOK += OnEarnCoinsEvent;
                        Debug.Log("Total Coins Earned: " + earnCoins);
                        alert.title.text = Lang.Translate(Lang.Congratulations);
                        alert.ShowGuy();
                        alert.SetMessage(message, true);
                    } else {
                        Debug.Log("Other KEY");
                    }
                }
            }
        }
    }
}
