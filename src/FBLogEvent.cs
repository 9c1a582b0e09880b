/*
 * Logs an AchievedLevel app event whose summed value is PlayerLevel, with Title stored under the
 * fb_level parameter; set both fields before calling CallAppEventLogEvent.
 */
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using AppEventName = Facebook.FBAppEventName;
using AppEventParameterName = Facebook.FBAppEventParameterName;

public class FBLogEvent
{
	public string Title = "Player Level";
	public float PlayerLevel = 1;

    public void CallAppEventLogEvent()
    {
        var parameters = new Dictionary<string, object>();
        parameters["fb_level"] = Title;
        FB.AppEvents.LogEvent(
            eventName: AppEventName.AchievedLevel,
            valueToSum: PlayerLevel, 
            parameters: parameters
        );
    }
}
