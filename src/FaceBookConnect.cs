using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Exemple of use of Facebook Connect (+ screenshot)
/// </summary>
public sealed class FacebookConnect : FBBase
{
    public bool isShowHeader = true;
    public bool isShowFooter = true;

    public GoogleAnalyticsV3 googleAnalytics;
    public PanelMap panelMap;

    //DATA
    private PanelAlert alert;
    private PanelFloorComplete panelComplete;

    //VARS
    private string screenShootMessage;
    private int totalCoinsForSharing;

    private int counterSharing;
    // set while a screenshot is being shared, so only its answer shows the published alert
    private bool isSharing;
    // flag to know if user has logged in by loggin or through call to init method
    private bool byLogin = true;

    protected override void Awake()
    {
        base.Awake();
    }

    #region CALL CLASS SetAlert
    /// <summary>
    /// SET alert panel instance
    /// and configurate events
    /// </summary>
    /// <param name="panel">Panel.</param>
    public void SetAlert(PanelAlert panel)
    {
        alert = panel;
    }

    /// <summary>
    /// Sets the panel complete.
    /// </summary>
    /// <param name="panel">Panel.</param>
    public void SetPanelComplete(PanelFloorComplete panel)
    {
        panelComplete = panel;
    }
    #endregion


    #region INIT From GamePanel Event, must be called first
    /// <summary>
    /// Inits the facebook
    /// </summary>
    public void ExecFBInit()
    {
        Debug.Log("=== ExecFBInit: FB.IsLoggedIn: " + FB.IsLoggedIn);
        if (!FB.IsLoggedIn)
        {
            // set flag that not called by login
            byLogin = true;
            FB.Init(this.OnInitComplete, this.OnHideUnity);
            status = "Init";
        }
        else
        {
            ShowAlertToPublish();
            status = "Reinit";
        }
    }

    /// <summary>
    /// Raises the init complete event.
    /// </summary>
    private void OnInitComplete()
    {
        Debug.Log("FB.Init completed: Is user logged in? " + FB.IsLoggedIn);

        status = "FB.Init completed: Is user logged in. " + FB.IsLoggedIn;

        if (!FB.IsLoggedIn)
        {
            ExecFBLogin();
        }
        else
        {
            if (byLogin){
                ShowAlertToPublish();
            }
            else
            {
                ExecFBFriendLogged();
            }
        }
    }

    /// <summary>
    /// Raises the hide unity event.
    /// </summary>
    /// <param name="isGameShown">If set to <c>true</c> is game shown.</param>
    private void OnHideUnity(bool isGameShown)
    {
        Debug.Log("Is game showing? " + isGameShown);
        if (isGameShown)
        {
            status = "Game Showing Again.";
        }
    }
    #endregion


    #region LOGIN
    /// <summary>
    /// Calls the login method
    /// </summary>
    public void ExecFBLogin()
    {
        var call = new FBLogin();
        call.Permissions = "publish_actions";
        call.LoginCallback = this.LoginCallback;
        call.CallFBLogin();

        status = "Login";
    }
    // -----------------------------------------
    #endregion



    #region LOGOUT
    /// <summary>
    /// Releases the token from the app.
    /// </summary>
    public void ExecFBLogout()
    {
        FB.Logout();
    }
    // -----------------------------------------
    #endregion

    #region Active
    /// <summary>
    /// Calls the facebook active.
    /// </summary>
    public void ExecFBActivate()
    {
        var call = new FBActivate();
        call.Message = "Check Insights section for your app in the App Dashboard under \"Mobile App Installs\"";
        call.Callback = this.Callback;
        call.CallFBActivateApp();

        status = "Install Published";
    }
    #endregion

    #region SCREEN SHOOT
    /// <summary>
    /// Takes screenshot and share it.
    /// </summary>
    /// <param name="message">Message.</param>
    public void ExecFBScreenshot(string message)
    {
        GameSets.Instance.breakWhileSharing = true;
        Debug.Log("ExecFBScreenshot: " + message);

        screenShootMessage = message;

        CheckConnection();   
    }

    private void ExecFBScreenshotCheckInternet()
    {
        Debug.Log("Taking Screenshot");
        status = "Take screenshot";

        var call = new FBScreenShoot();
        call.ImageName = "Image.png";
        call.Message = screenShootMessage;
        call.Callback = this.Callback;
        isSharing = true;
        StartCoroutine(call.TakeScreenshot());

        Invoke("ShowAlertWait", 0.5f);
    }

    private void ShowAlertWait()
    {
        alert.ShowGuy();
        alert.SetMessage(Lang.Translate(Lang.FBWaitForSharing), false);
        alert.SetLoading(true);
        GameSets.Instance.breakWhileSharing = false;
    }
    // -----------------------------------------
    #endregion


    #region INVITES
    void SendFeedsToFriends(Dictionary<string,object> responseObject)
    {
        List<object> to = responseObject["to"] as List<object>;
        Debug.Log("FRIENDS SHARED : " + to.Count);
        totalCoinsForSharing = 0;
        counterSharing = to.Count;

        for(int i = 0; i < to.Count; i++)
        {
            object o = to[i];

            ExecFBFeed(o.ToString());
        }
    }


    /// <summary>
    /// Execute the FB feed.
    /// </summary>
    /// <param name="toID">To ID. Destination id</param>
    public void ExecFBFeed(string toID)
    {
        Debug.Log("ExecFBFeed: " + toID);
        try
        {
            //Nos aseguramos que para cada destinatario se realice una notificacion en su feed de notificaciones
            var call = new FBFeed();
            call.Callback = this.CallbackFeed;
            call.FeedToId = toID;
            call.FeedLinkName = Lang.Translate(Lang.FBMayanTemple2);
            call.FeedLinkCaption = "Mayan Temple 2";

            #if UNITY_IPHONE || UNITY_IOS
            call.FeedLink = Lang.Translate(Lang.FBSharedLinkIPhone);
            call.FeedLinkDescription = Lang.Translate(Lang.FBSharedGameForIPhone);
            #elif UNITY_ANDROID
            call.FeedLink = Lang.Translate(Lang.FBSharedLinkAndroid);
            call.FeedLinkDescription = Lang.Translate(Lang.FBSharedGameForAndroid);
            call.FeedPicture = "http://www.gamestudio.example/mayantemple/v2/images/fb/icon512.jpg";
            #endif
            call.CallFBFeed();

            Debug.Log("ExecFBFeed.Try");
            status = "Feed dialog called";
        }
        catch (Exception e)
        {
            status = e.Message;
            Debug.Log("ExecFBFeed.Exception");
        }


        Debug.Log("ExecFBFeed.END");
    }


    /// <summary>
    /// Callbacks the feed.
    /// </summary>
    /// <param name="result">Result.</param>
    public void CallbackFeed(FBResult result)
    {
        Debug.Log("CallbackFeed()");
        Debug.Log(result.Error);
        Debug.Log(result.Text);

        counterSharing--;

        Dictionary<string, object> responseObj = Json.Deserialize(result.Text) as Dictionary<string, object>;

        object parsedJsonObject;
        bool statusError = responseObj != null && responseObj.TryGetValue("cancelled", out parsedJsonObject);
        if (!statusError && responseObj != null)
        {
            statusError = responseObj.TryGetValue("error_code", out parsedJsonObject);
        }

        Debug.Log("statusError: " + statusError);

        if (!String.IsNullOrEmpty(result.Error))
        {
            lastResponse = "Error Response:\n" + result.Error;
            Debug.Log("Shared Feed ERROR.");
        }
        else if (!String.IsNullOrEmpty(result.Text))
        {
            if (statusError)
            {
                Debug.Log("+++ CANCELLED ++++");
            }
            else
            {
                Debug.Log("+++ OK ++++");
                totalCoinsForSharing += GameData.FACEBOOK_SHARE_FRIENDS_COINS;
            }
            lastResponse = "Success Response:\n" + result.Text;
        }
        else
        {
            lastResponse = "Empty Response\n";
            Debug.Log("Shared Feed ERROR.");
        }


        if (counterSharing <= 0)
        {
            Debug.Log("ShowAlertFriendsInvoke.INVOKE");
            Invoke("ShowAlertFriendsInvoke", 1f);
        }
    }

    

	#endregion

    /// <summary>
    /// Callback ShowAlertFriends to be called by Invoke()
    /// </summary>
    private void ShowAlertFriendsInvoke()
    {
        Debug.Log("ShowAlertFriendsInvoke AA");
        ShowAlertFriends(totalCoinsForSharing);
        UserData.Instance.coins += totalCoinsForSharing;
        Debug.Log("ShowAlertFriendsInvoke BB");
    }


    #region INVITE ONLY FRIENDS
    /// <summary>
    /// Start a Friends Selector for a logged in user
    /// </summary>
    public void ExecFBFriendLogged()
    {
        Debug.Log("ExecFBFriend");
        var call = new FBFriend();
		call.FriendSelectorTitle = Lang.Translate(Lang.FBSelectFriend);
		call.FriendSelectorMessage = Lang.Translate(Lang.FBSelectFriend);
        call.FriendSelectorFilters = "[\"app_non_users\"]";
        call.FriendSelectorData = "{}";
        call.FriendSelectorExcludeIds = string.Empty;
        call.FriendSelectorMax = GameData.FACEBOOK_SHARE_FRIENDS.ToString();
        call.Callback = this.CallbackFriends;

        try
        {
            call.CallAppRequestAsFriendSelector();
            status = "Friend Selector called";
        }
        catch (Exception e)
        {
            status = e.Message;
        }
    }
    /// <summary>
    /// Start a Friends Selector
    /// </summary>
    public void ExecFBFriend()
    {
        if (!FB.IsLoggedIn)
        {
            // set flag that not called by login
            byLogin = false;
            FB.Init(this.OnInitComplete, this.OnHideUnity);
        }
        else
        {
            ExecFBFriendLogged();
        }
    }
    #endregion



    #region APP EVENTS
    /// <summary>
    /// Logs the level achieved app event.
    /// </summary>
    public void ExecAppLogEvent()
    {
        var call = new FBLogEvent();
        call.PlayerLevel = 1f;
        call.Title = "Player Level";
        call.CallAppEventLogEvent();
    }
    #endregion



    #region INVITE FRIENDS FOR INSTALLS
    /// <summary>
    /// Friends for install.
    /// </summary>
    public void ExecAppRequestAsDirectRequest(string title, string message, string to)
    {
        var call = new FBAppRequest();
        call.DirectRequestMessage = message;
        call.DirectRequestTitle = title;
        call.DirectRequestTo = to;
        call.Callback = this.Callback;
        call.CallAppRequestAsDirectRequest();
    }
    #endregion



    #region API
    /// <summary>
    /// Gets the facebook deep link.
    /// </summary>
    public void ExecFBGetDeepLink()
    {
        var call = new FBDeepLink();
        call.Callback = this.Callback;
        call.CallFBGetDeepLink();
    }
    // -----------------------------------------
    /// <summary>
    /// Calls the FB pay.
    /// </summary>
    public void ExecFBPay(string payProduct)
    {
        var call = new FBPay();
        call.PayProduct = payProduct;
        call.CallFBPay();
    }
    // -----------------------------------------
    /// <summary>
    /// Executes the FB API.
    /// </summary>
    public void ExecFBAPI(string apiQuery)
    {
        var call = new FBApi();
        call.ApiQuery = apiQuery;
        call.Callback = this.Callback;
        call.CallFBAPI();
    }
    #endregion


    /// <summary>
    /// Middle-man callback
    /// </summary>
    /// <param name="result">Result.</param>
    private void CallbackFriends(FBResult result)
    {
        Debug.Log("<<< CallbackFriends >>>");
        lastResponseTexture = null;

        Debug.Log("result.Text: " + result.Text);

        Dictionary<string, object> responseObj = Json.Deserialize (result.Text) as Dictionary<string, object>;

        object parsedJsonObject;
        bool statusError = responseObj != null && responseObj.TryGetValue("cancelled", out parsedJsonObject);
        if (!statusError && responseObj != null)
        {
            statusError = responseObj.TryGetValue("error_code", out parsedJsonObject);
        }

        Debug.Log("statusError: " + statusError);

		if (!String.IsNullOrEmpty(result.Error)){
			lastResponse = "Error Response:\n" + result.Error;
            ShowAlertNotFriends();

		} else if (!String.IsNullOrEmpty(result.Text)) {
            lastResponse = "Success Response:\n" + result.Text;
            if (statusError)
            {
                Debug.Log("+++ CANCELLED ++++");
            }
            else
            {
                Debug.Log("+++ OK ++++");
                SendFeedsToFriends(responseObj);
            }
		}
		else {
			lastResponse = "Empty Response\n";
            ShowAlertNotFriends();
		}
        status = lastResponse;
	}

    private void LoginCallback(FBResult result)
    {
        if (!String.IsNullOrEmpty(result.Error))
        {
            lastResponse = "Error Response:\n" + result.Error;

            alert.SetMessage(Lang.Translate(Lang.FBError), true);
            alert.ShowGirl();
            alert.buttonOK.gameObject.SetActive(true);
        }
        else if (!FB.IsLoggedIn)
        {
            lastResponse = "Login cancelled by Player";

            alert.SetMessage(Lang.Translate(Lang.FBLoginCancelled), true);
            alert.ShowGirl();
            alert.buttonOK.gameObject.SetActive(true);
        }
        else
        {
            lastResponse = "Login was successful!";
            Debug.Log("LoginCallback.lastResponse: "+lastResponse);
            if (byLogin) ShowAlertToPublish(); else ExecFBFriendLogged();
        }
        status = lastResponse;

        Debug.Log(result.Text);
        Debug.Log(result.Error);
    }

    #region ALERTS
    /// <summary>
    /// Shows the alert to publish.
    /// </summary>
    private void ShowAlertToPublish()
    {
        Debug.Log("ShowAlertToPublish()");
        alert.ShowGuy();
        alert.OnACCEPT += OnStartPublish;
        alert.OnCANCEL += OnCancelPublish;

        alert.title.text = Lang.Translate(Lang.FBShare);
        alert.SetMessage(Lang.Translate(Lang.FBWantToShare), true);
    }
        /// <summary>
        /// Raises the start publish event.
        /// </summary>
        private void OnStartPublish()
    {
        alert.OnACCEPT -= OnStartPublish;
        alert.OnCANCEL -= OnCancelPublish;
        string messageAlert = string.Empty;
        if (GameSets.Instance.stage != 0)
        {
            messageAlert = string.Format(Lang.Translate(Lang.FBSharedMessageAndroid), GameSets.Instance.stage);
            if (panelComplete != null)
            {
                panelComplete.buttonOK.SetActive(false);
                panelComplete.buttonShare.SetActive(false);
            }
        }
        else
        {
            messageAlert = Lang.Translate(Lang.FBSharedMessageMapAndroid);
        }
        ExecFBScreenshot(messageAlert);
    }
        /// <summary>
        /// Raises the cancel publish event.
        /// </summary>
        private void OnCancelPublish()
    {
        alert.OnACCEPT -= OnStartPublish;
        alert.OnCANCEL -= OnCancelPublish;
        alert.ShowGirl();
    }
    // -------------------------------------------------
    /// <summary>
    /// Shows the alert friends.
    /// </summary>
    private void ShowAlertFriends( int totalCoins)
    {
        Debug.Log("ShowAlertFriends: " + totalCoins);
        string messageAlert = string.Empty;
        if (totalCoins > 0)
        {
            messageAlert = string.Format(Lang.Translate(Lang.FBSharingCoins), totalCoins);
        }
        else
        {
            messageAlert = Lang.Translate(Lang.FBSharingCoinsNone);
        }

        Debug.Log("ShowAlertFriends.msg: " + messageAlert);

        Debug.Log("Alert: " + alert);
        if (alert == null)
        {
            Debug.Log("Alert.Null");
            return;
        }
        alert.OnOK += this.OnOKAlert;
        alert.SetMessage(messageAlert, true);
        alert.SetLoading(false);
        if (panelComplete != null)
        {
            panelComplete.buttonOK.SetActive(true);
            panelComplete.buttonShare.SetActive(true);
        }
    }

    /// <summary>
    /// Shows the alert not friends.
    /// </summary>
    private void ShowAlertNotFriends()
    {
        string messageAlert = Lang.Translate(Lang.FBCancelled);

        alert.SetMessage(messageAlert, true);
        alert.buttonOK.gameObject.SetActive(true);
        alert.ShowGirl();
        alert.OnOK += this.OnOKAlert;
        alert.SetLoading(false);
        if (panelComplete != null)
        {
            panelComplete.buttonOK.SetActive(true);
            panelComplete.buttonShare.SetActive(true);
        }
    }
    /// <summary>
    /// Shows the alert published.
    /// </summary>
    private void ShowAlertPublished(){
        Debug.Log("ShowAlertPublished: OnOKAlertEarn");
        alert.title.text = Lang.Translate(Lang.Congratulations);
        alert.SetMessage(string.Format(Lang.Translate(Lang.FBSuccesfullyCoins),GameData.FACEBOOK_SHARE_COINS), true);
        totalCoinsForSharing = GameData.FACEBOOK_SHARE_COINS;
        alert.buttonOK.gameObject.SetActive(true);
        alert.OnOK += this.OnOKAlertEarn;
        alert.SetLoading(false);
        if (panelComplete != null)
        {
            panelComplete.buttonOK.SetActive(true);
            panelComplete.buttonShare.SetActive(true);
        }
    }
    /// <summary>
    /// Shows the alert not published.
    /// </summary>
    private void ShowAlertNotPublished()
    {
        string messageAlert = Lang.Translate(Lang.FBError);

        alert.SetMessage(messageAlert, true);
        alert.buttonOK.gameObject.SetActive(true);
        alert.ShowGirl();
        alert.OnOK += this.OnOKAlert;
        alert.SetLoading(false);
        if (panelComplete != null)
        {
            panelComplete.buttonOK.SetActive(true);
            panelComplete.buttonShare.SetActive(true);
        }
    }
    // called after click OK in a alert of any type
    /// <summary>
    /// Raises the OK alert event.
    /// </summary>
    private void OnOKAlert()
    {
        alert.OnOK -= this.OnOKAlert;
        alert.ShowGirl();
    }

    /// <summary>
    /// Raises the OK alert earn event.
    /// </summary>
    private void OnOKAlertEarn()
    {
        alert.OnOK -= this.OnOKAlertEarn;
        Debug.Log("OnOKAlertEarn()");
        Debug.Log("totalCoinsForSharing: " + totalCoinsForSharing);
        Debug.Log("* UserData.Instance.coins: " + UserData.Instance.coins);
        UserData.Instance.coins += totalCoinsForSharing;
        googleAnalytics.LogEvent("Facebook", "Sharing", "EarnCoins", UserData.Instance.coins);
        Debug.Log("* UserData.Instance.coins: " + UserData.Instance.coins);
        totalCoinsForSharing = 0;// I Dont know if yo go back to buy map, this value may be wrong
        panelMap.AddCoinsPoints(UserData.Instance.coins); // I Dont know if yo go back to buy map, this value may be wrong
        alert.ShowGirl();
    }
    #endregion



    #region MAIN CALLBACK
    /// <summary>
    /// Middle-man callback
    /// </summary>
    /// <param name="result">Result.</param>
    private void Callback(FBResult result)
	{
		lastResponseTexture = null;
        CancelInvoke("ShowAlertWait");
        GameSets.Instance.breakWhileSharing = false;
        bool shared = isSharing;
        isSharing = false;

		// Some platforms return the empty string instead of null.
        if (!String.IsNullOrEmpty(result.Error))
		{
			lastResponse = "Error Response:\n" + result.Error;
            ShowAlertNotPublished();
        }
		else if (!String.IsNullOrEmpty(result.Text))
		{

			//ESTE ES EL UNICO RESULTADO BUENO PARA CUANDO EL USER PUBLICA
			lastResponse = "Success Response:\n" + result.Text;

            if (shared) ShowAlertPublished();

		}
		else if (result.Texture != null)
		{
			lastResponseTexture = result.Texture;
			lastResponse = "Success Response: (texture)\n";
            if (shared) ShowAlertPublished();
        }
		else
		{
			lastResponse = "Empty Response\n";
            ShowAlertNotPublished();
        }

        Debug.Log("RESULT >>> Image Shared?: " + lastResponse);
        status = lastResponse;
    }
    #endregion

    #region COMMON
    void OnGUI()
    {
    if (isShowHeader )
    {
        AddCommonHeader();
    }
    if (isShowFooter)
    {
        AddCommonFooter();
    }
    }
    #endregion

    #region CONNECTION
    private void CheckConnection()
    {
        Connection conn = gameObject.GetComponent<Connection>();
        Debug.Log("conn: " + conn);
        if (conn != null)
        {
            conn.OnConnectionStatus -= this.HandleOnConnectionStatus;
            conn.OnConnectionStatus += this.HandleOnConnectionStatus;
            conn.CheckURL();
        }
        else
        {
            Debug.Log("CONNECTION COMPONENT NULL");
        }
    }

    private void HandleOnConnectionStatus(bool isConnected)
    {
        if (isConnected)
        {
            Debug.Log("CONNECTION OK");
            ExecFBScreenshotCheckInternet();
        }
        else
        {
            Debug.Log("CONNECTION ERROR");
            alert.ShowGirl();
            alert.SetMessage(Lang.Translate(Lang.InternetConnectionFail), true);
            GameSets.Instance.breakWhileSharing = false;
            if (panelComplete != null)
            {
                panelComplete.buttonOK.SetActive(true);
                panelComplete.buttonShare.SetActive(true);
            }
        }
    }
    #endregion
}
