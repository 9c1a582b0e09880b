// Stand-in for the Facebook SDK: a sign-in and social service; no network. A stand-in user (id "1000")
// signs in; every call answers its callback at once (a photo upload a second later) with an FBResult built from the request, in the
// service's JSON form, and logs it.
using System.Collections.Generic;
using System.Linq;
using Facebook;
using Facebook.MiniJSON;
using UnityEngine;

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Error { get; private set; }
    public string Text { get; private set; }
    public Texture2D Texture { get; private set; } // no call here answers with a picture
}

public static class FB
{
    private const string UserId = "1000";

    // Stand-in setting: ids of the stand-in user's friends (the friend selector offers these).
    public static List<string> friends = new List<string> { "1001", "1002", "1003" };

    private static int lastId = 100;

    public static bool IsLoggedIn { get; private set; }

    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
    {
        Debug.Log("FB.Init");
        // This stub calls onInitComplete at once and ignores onHideUnity and authResponse. The SDK
        // calls back only after its initialization finishes.
        onInitComplete();
    }

    public static void Login(string scope = "", FacebookDelegate callback = null)
    {
        // This stub signs in without the SDK's login dialog, so the player can't cancel or refuse
        // permissions. The scope is only logged.
        IsLoggedIn = true;
        Answer("Login(" + scope + ")", callback, Json.Serialize(new Dictionary<string, object>
        {
            { "is_logged_in", true }, { "user_id", UserId }, { "access_token", "stand-in-token" }
        }));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        Debug.Log("FB.Logout");
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback = null, WWWForm formData = null)
    {
        if (!SignedIn("API(" + method + " " + query + ")", callback))
        {
            return;
        }
        // No request reaches the Graph API: the answer is built from the method and path. formData
        // is used only to delay the answer; its fields are not read.
        string path = query.Split('?')[0].Trim('/');
        var answer = new Dictionary<string, object>();
        if (method == HttpMethod.POST)
        {
            answer["id"] = NewId();
            if (path.EndsWith("photos"))
            {
                answer["post_id"] = UserId + "_" + NewId();
            }
        }
        else if (path == "me")
        {
            answer["id"] = UserId;
            answer["name"] = "Stand-in User";
        }
        else
        {
            answer["data"] = new List<object>();
        }
        if (formData != null)
        {
            // An upload takes a while: its answer comes a second (30 frames) later.
            int frames = 30;
            System.Action tick = null;
            tick = () =>
            {
                if (--frames > 0)
                {
                    return;
                }
                Engine.Ticking -= tick;
                Answer("API(" + method + " " + query + ")", callback, Json.Serialize(answer));
            };
            Engine.Ticking += tick;
            return;
        }
        Answer("API(" + method + " " + query + ")", callback, Json.Serialize(answer));
    }

    public static void Feed(
        string toId = "",
        string link = "",
        string linkName = "",
        string linkCaption = "",
        string linkDescription = "",
        string picture = "",
        string mediaSource = "",
        string actionName = "",
        string actionLink = "",
        string reference = "",
        Dictionary<string, string[]> properties = null,
        FacebookDelegate callback = null)
    {
        if (!SignedIn("Feed", callback))
        {
            return;
        }
        // This stub shows no feed dialog, and it ignores every argument except toId and linkName.
        string owner = string.IsNullOrEmpty(toId) ? UserId : toId;
        Answer("Feed(" + owner + ", " + linkName + ")", callback, Json.Serialize(new Dictionary<string, object>
        {
            { "post_id", owner + "_" + NewId() }
        }));
    }

    // To the given ids, or (to == null, a friend selector) to the stand-in user's friends, capped by maxRecipients.
    public static void AppRequest(
        string message,
        string[] to = null,
        List<object> filters = null,
        string[] excludeIds = null,
        int? maxRecipients = null,
        string data = "",
        string title = "",
        FacebookDelegate callback = null)
    {
        if (!SignedIn("AppRequest", callback))
        {
            return;
        }
        // This stub shows no request dialog, and it ignores filters, data and title.
        IEnumerable<string> ids = to ?? friends.Where(f => excludeIds == null || !excludeIds.Contains(f));
        List<object> recipients = ids.Where(id => !string.IsNullOrEmpty(id)).Take(maxRecipients ?? int.MaxValue).Cast<object>().ToList();
        var answer = new Dictionary<string, object>();
        if (recipients.Count == 0)
        {
            answer["cancelled"] = true; // nobody to send to: the dialog can only be closed
        }
        else
        {
            answer["request"] = NewId();
            answer["to"] = recipients;
        }
        Answer("AppRequest(" + message + ")", callback, Json.Serialize(answer));
    }

    public static void GetDeepLink(FacebookDelegate callback)
    {
        Answer("GetDeepLink", callback, ""); // the app was not opened from a link
    }

    public static void ActivateApp()
    {
        Debug.Log("FB.ActivateApp: app activation logged for the stand-in app");
    }

    public static class Canvas
    {
        public static void Pay(
            string product,
            string action = "purchaseitem",
            int quantity = 1,
            int? quantityMin = null,
            int? quantityMax = null,
            string requestId = null,
            string pricepointId = null,
            string testCurrency = null,
            FacebookDelegate callback = null)
        {
            // This stub always fails and shows no payment dialog, whatever the arguments are.
            Answer("Canvas.Pay(" + product + ")", callback, null, "Payments are only made on Facebook's canvas: no payment made");
        }
    }

    public static class AppEvents
    {
        public static void LogEvent(string eventName, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            // This stub only logs the event, where the SDK sends it to Facebook's analytics.
            Debug.Log("FB.AppEvents.LogEvent: " + eventName + " " + valueToSum + " "
                + (parameters == null ? "" : Json.Serialize(parameters)));
        }
    }

    private static string NewId()
    {
        lastId++;
        return lastId.ToString();
    }

    // The user's calls need a sign-in; without one the service answers with its error.
    private static bool SignedIn(string call, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            Answer(call, callback, Json.Serialize(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", "An active access token must be used" }, { "type", "OAuthException" }, { "code", 2500 } } }
            }), "400 Bad Request");
        }
        return IsLoggedIn;
    }

    private static void Answer(string call, FacebookDelegate callback, string text, string error = null)
    {
        Debug.Log("FB." + call + ": " + (error == null ? text : "error " + error + " " + text));
        if (callback != null)
        {
            callback(new FBResult(text, error));
        }
    }
}

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);

    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod
    {
        GET,
        POST
    }

    public static class FBAppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class FBAppEventParameterName
    {
        // named by the game's using-alias only
    }
}
