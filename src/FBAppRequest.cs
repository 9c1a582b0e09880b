using Facebook;

/// <summary>
/// Example script of FB.AppRequest() method usage, as a direct request.
/// </summary>
public class FBAppRequest
{
    public FacebookDelegate Callback;

    public string DirectRequestTitle = string.Empty;
    public string DirectRequestMessage = string.Empty;
    public string DirectRequestTo = string.Empty;

    public void CallAppRequestAsDirectRequest()
    {
        FB.AppRequest(
            message: DirectRequestMessage,
            to: DirectRequestTo.Split(','),
            filters: null,
            excludeIds: null,
            maxRecipients: null,
            data: string.Empty,
            title: DirectRequestTitle,
            callback: Callback
        );
    }
}
