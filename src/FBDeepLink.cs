using Facebook;

/// <summary>
/// Example script of FB.GetDeepLink() method usage.
/// </summary>
public class FBDeepLink
{
    public FacebookDelegate Callback;

    public void CallFBGetDeepLink()
    {
        FB.GetDeepLink(Callback);
    }
}
