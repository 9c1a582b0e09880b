/*
 * Opens a friend-selector app request through FB.AppRequest with no fixed recipients.
 * CallAppRequestAsFriendSelector turns the string fields into typed arguments: FriendSelectorMax
 * becomes an optional count, FriendSelectorExcludeIds an id array, FriendSelectorFilters a list
 * parsed from JSON; the result goes to Callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Facebook;
using Facebook.MiniJSON;

public class FBFriend
{
    public FacebookDelegate Callback;

    public string FriendSelectorTitle = string.Empty;
	public string FriendSelectorMessage = "Derp";
    public string FriendSelectorFilters = "[\"all\"]";
    public string FriendSelectorData = "{}";
    public string FriendSelectorExcludeIds = string.Empty;
    public string FriendSelectorMax = string.Empty;

    public void CallAppRequestAsFriendSelector()
    {
        int? maxRecipients = null;
        // An empty string means no limit; text that fails to parse is only logged, so "abc" sends
        // no limit and "5" sends 5.
        if (FriendSelectorMax != string.Empty)
        {
            try
            {
                maxRecipients = Int32.Parse(FriendSelectorMax);
            }
            catch(Exception e)
            {
                Debug.Log(e.Message);
            }
        }

        // "1,2" becomes ["1","2"]; pieces are not trimmed, so "1, 2" keeps a leading space on the
        // second id.
        string[] excludeIds = (FriendSelectorExcludeIds == "") ? null : FriendSelectorExcludeIds.Split(',');
        List<object> filters = null;
        if (!String.IsNullOrEmpty (FriendSelectorFilters)) {
            try {
                // JSON that parses to anything but an array yields null through as, so no filters
                // are sent; any exception while parsing stops the call before FB.AppRequest.
                filters = Json.Deserialize (FriendSelectorFilters) as List<object>;
            } catch {
                throw new Exception ("JSON Parse error");
            }
        }

        FB.AppRequest(
            message: FriendSelectorMessage,
            to: null,
            filters: filters,
            excludeIds: excludeIds, 
            maxRecipients: maxRecipients,
            data: FriendSelectorData,
            title: FriendSelectorTitle,
            callback: Callback
        );
    }
}
