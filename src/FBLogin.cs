using UnityEngine;
using Facebook;

//Example script of FB.Login() method usage.
public class FBLogin
{
	public FacebookDelegate LoginCallback;
	public string Permissions = "publish_actions";

	public void CallFBLogin() {
        Debug.Log (Permissions);
		FB.Login(Permissions, LoginCallback);
	}
}
