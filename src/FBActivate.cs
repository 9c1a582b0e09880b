using Facebook;

/// <summary>
/// Example script of FB.ActivateApp() method usage.
/// </summary>
public class FBActivate
{
    public FacebookDelegate Callback;
    public string Message = string.Empty;

    public void CallFBActivateApp()
    {
        FB.ActivateApp();
        if (Callback != null)
        {
            Callback(new FBResult(Message));
        }
    }
}
