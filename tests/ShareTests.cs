/*
 * Drives the game through the Play command runner to check the map's credits and more-games
 * panels, Facebook sharing and inviting, direct FacebookConnect calls, and push notifications that
 * grant coins. Each test starts a fresh game through Map, which passes prefs such as a coin
 * balance. It then taps, calls and waits by command strings. Results are read back from UserData,
 * the alert's message text, the map's coin label and the Play.Log lines written for outgoing URL
 * and Facebook calls. The tests expect share and push rewards to stay unpaid until the alert's OK
 * is tapped, while invites pay at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShareTests
{
    static int Coins => UserData.Instance.coins;
    static string Message => Scene.Alert.message.text;

    /// <summary>
    /// Starts a game with the given prefs plus level 4 and the help screen off, passes the optional
    /// settings callback on to Play.Start, and waits two seconds so the map is up before the test
    /// taps.
    /// </summary>
    static void Map(string prefs = "coins=500", System.Action settings = null)
    {
        Play.Start(prefs + " level=4 showHelp=0", settings: settings);
        Play.Run("wait 2");
    }

    [Fact]
    public void CreditsAndMoreGames_OpenAndClose_CodesOpenStorePages()
    {
        Map();
        // Both panels are held for the whole test, so the same objects are checked open and then
        // closed.
        GameObject credits = Commands.Find("Canvas/PanelCredits"), more = Commands.Find("Canvas/PanelMoreGames");
        Play.Run("tap Canvas/PanelMap/ButtonCredits");
        Assert.True(credits.activeSelf);
        Play.Run("tap Canvas/PanelCredits/ButtonClose");
        Assert.False(credits.activeSelf);

        Play.Run("call Canvas/PanelMap PanelMap.OnButtonMoreGames");
        Assert.True(more.activeSelf);
        var urls = new List<string>();
        foreach (string command in new[] { "tap Canvas/PanelMoreGames/ButtonICE", "tap Canvas/PanelMoreGames/ButtonMSK",
            "call Canvas/PanelMoreGames PanelMoreGames.GoURL ice" })
        {
            Play.Run(command);
            // Takes the newest OpenURL log line after each command and drops its 9-character
            // "OpenURL: " prefix, leaving only the URL that was opened.
            urls.Add(Play.Log.Last(l => l.StartsWith("OpenURL: ")).Substring(9));
        }
        Assert.StartsWith("https://", urls[0]);
        Assert.StartsWith("https://", urls[1]);
        Assert.NotEqual(urls[0], urls[1]);
        // GoURL called directly with this argument is expected to open an empty URL, unlike the
        // two buttons.
        Assert.Equal("", urls[2]);
        Play.Run("tap Canvas/PanelMoreGames/ButtonClose");
        Assert.False(more.activeSelf);
    }

    [Fact]
    public void ShareFromMap_PaysOnOK_FailedCheckAlerts_InvitePaysPerFriend()
    {
        Map();
        Play.Run("tap Canvas/PanelMap/ButtonShare");
        Assert.True(FB.IsLoggedIn);
        Assert.Equal(Lang.Translate(Lang.FBWantToShare), Message);
        // After Accept the alert switches to the waiting message; the photo post and its reward
        // alert follow within the next 1.5 seconds.
        Play.Run("tap Canvas/PanelAlert/ButtonAccept", "wait 0.7");
        Assert.Equal(Lang.Translate(Lang.FBWaitForSharing), Message);
        Play.Run("wait 1.5");
        Assert.Contains(Play.Log, l => l.StartsWith("FB.API(POST me/photos)"));
        Assert.Equal(string.Format(Lang.Translate(Lang.FBSuccesfullyCoins), GameData.FACEBOOK_SHARE_COINS), Message);
        // The reward is announced but not yet paid: coins stay at 500 until OK is tapped, and
        // after the two-second wait the map label must match the new balance.
        Assert.Equal(500, Coins);
        Play.Run("tap Canvas/PanelAlert/ButtonOK", "wait 2");
        Assert.Equal(500 + GameData.FACEBOOK_SHARE_COINS, Coins);
        Assert.Equal(Coins.ToString(), Scene.Map.coins.text);

        // A second game whose settings point the connection check at a missing file, so the share
        // stops at the connection-failure alert before any FB.API call is logged.
        Map(settings: () => Scene.ConnectionUrl = "file:///nonexistent/mt2");
        Play.Run("tap Canvas/PanelMap/ButtonShare", "tap Canvas/PanelAlert/ButtonAccept", "wait 1");
        Assert.Equal(Lang.Translate(Lang.InternetConnectionFail), Message);
        Assert.DoesNotContain(Play.Log, l => l.StartsWith("FB.API"));

        // From stage complete (time held at 0): a failed check leaves Map and Share; a share then pays and the map answers.
        PlayTimeTests.CompleteStage("coins=500 level=2", 1);
        // The Facebook object's Connection url is swapped for a missing file and restored after
        // the failed attempt, so the retry in the same stage can go through.
        Connection connection = Scene.Facebook.GetComponent<Connection>();
        string url = connection.url;
        connection.url = "file:///nonexistent/mt2";
        Play.Run("tap Canvas/PanelFloorComplete/ButtonShare", "tap Canvas/PanelAlert/ButtonAccept", "wait 1");
        Assert.Equal(Lang.Translate(Lang.InternetConnectionFail), Message);
        connection.url = url;
        // Coins are read after the stage rather than taken as 500; the later check adds one share
        // payout to this figure.
        int coins = Coins;
        // No "error:" in the text Play.Run returns means OK, the second share and its Accept ran
        // without a logged error.
        Assert.DoesNotContain("error:", Play.Run("tap Canvas/PanelAlert/ButtonOK", "tap Canvas/PanelFloorComplete/ButtonShare", "tap Canvas/PanelAlert/ButtonAccept", "wait 2"));
        Assert.Equal(string.Format(Lang.Translate(Lang.FBSuccesfullyCoins), GameData.FACEBOOK_SHARE_COINS), Message);
        Assert.DoesNotContain("error:", Play.Run("tap Canvas/PanelAlert/ButtonOK", "tap Canvas/PanelFloorComplete/ButtonMap", "wait 2", "tap Canvas/PanelMap/ButtonCredits"));
        Assert.Equal(coins + GameData.FACEBOOK_SHARE_COINS, Coins);
        // After OK, going back to the map and opening credits, the alert must be closed and the
        // credits panel open.
        Assert.False(Scene.Alert.gameObject.activeSelf);
        Assert.True(Commands.Find("Canvas/PanelCredits").activeSelf);

        Map();
        // With two friends the invite must log two FB.Feed calls and pay 2 ×
        // FACEBOOK_SHARE_FRIENDS_COINS, shown in the alert and added to the 500 coins without an
        // OK tap.
        FB.friends = new List<string> { "7", "8" };
        Play.Run("tap Canvas/PanelMap/ButtonInvite", "wait 2");
        Assert.Equal(FB.friends.Count, Play.Log.Count(l => l.StartsWith("FB.Feed(")));
        int earned = FB.friends.Count * GameData.FACEBOOK_SHARE_FRIENDS_COINS;
        Assert.Equal(string.Format(Lang.Translate(Lang.FBSharingCoins), earned), Message);
        Assert.Equal(500 + earned, Coins);
    }

    [Fact]
    public void FacebookCalls_ReachTheServiceAndComeBackThroughTheirCallbacks()
    {
        Map();
        FacebookConnect fb = Scene.Facebook;
        // Runs a FacebookConnect method on the Facebook object by name, with any arguments after a
        // space, and returns the lastResponse it left behind.
        string Call(string command)
        {
            Play.Run("call Facebook FacebookConnect." + command);
            return fb.lastResponse;
        }
        Assert.Equal("Login was successful!", Call("ExecFBLogin"));
        Assert.Contains("\"name\"", Call("ExecFBAPI me"));
        Assert.StartsWith("Success Response", fb.lastResponse);
        Assert.Contains("Mobile App Installs", Call("ExecFBActivate"));
        Assert.Contains(Play.Log, l => l.StartsWith("FB.ActivateApp"));
        Assert.NotEqual(string.Format(Lang.Translate(Lang.FBSuccesfullyCoins), GameData.FACEBOOK_SHARE_COINS), Message); // nothing was shared
        Assert.Equal("Empty Response\n", Call("ExecFBGetDeepLink"));
        // Recipient ids given as a comma list must come back as a JSON "to" array in the response.
        Assert.Contains("\"to\":[\"1001\",\"1002\"]", Call("ExecAppRequestAsDirectRequest Join Play 1001,1002"));
        Call("ExecAppLogEvent");
        Assert.Contains(Play.Log, l => l.StartsWith("FB.AppEvents.LogEvent: fb_mobile_level_achieved 1") && l.Contains("Player Level"));
        Call("ExecFBPay coins100");
        Assert.Contains(Play.Log, l => l.StartsWith("FB.Canvas.Pay(coins100): error"));
        Call("ExecFBLogout");
        Assert.False(FB.IsLoggedIn);
        // After logout the same API call that returned a name now yields an error response.
        Assert.StartsWith("Error Response", Call("ExecFBAPI me"));
    }

    [Fact]
    public void PushWithEarnCoins_AlertsItsMessage_OKAddsAndMapCountsUp()
    {
        Map();
        int gift = 250;
        Play.Run("notify Gift from the temple earnCoins=" + gift);
        Assert.Equal("Gift from the temple", Message);
        Assert.Equal(500, Coins);
        Play.Run("tap Canvas/PanelAlert/ButtonOK", "wait 0.2");
        Assert.Equal(500 + gift, Coins);
        // Read 0.2 s after OK, while the map label is still counting: with a 250 gift it must sit
        // between 501 and 749, then reach 750 after two more seconds.
        int counting = int.Parse(Scene.Map.coins.text);
        Play.Run("wait 2");
        Assert.InRange(counting, 501, 500 + gift - 1);
        Assert.Equal((500 + gift).ToString(), Scene.Map.coins.text);

        // A notification without earnCoins must not put its text in the alert.
        Play.Run("notify No coins here other=1");
        Assert.NotEqual("No coins here", Message);
    }
}
