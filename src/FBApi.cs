using Facebook;

/// <summary>
/// Example script of FB.API() method usage.
/// </summary>
public class FBApi
{
    public FacebookDelegate Callback;
    public string ApiQuery = string.Empty;

    public void CallFBAPI()
    {
        FB.API(ApiQuery, HttpMethod.GET, Callback);
    }
}
