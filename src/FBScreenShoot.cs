/*
 * Captures the screen as a PNG and posts it with Message to me/photos through FB.API;
 * TakeScreenshot is a coroutine and must run under StartCoroutine, with Callback receiving the
 * result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;

public class FBScreenShoot
{
	public FacebookDelegate Callback;

	public string ImageName = "InteractiveConsole.png";
	public string Message = "Photo";

	public IEnumerator TakeScreenshot()
	{
		// Reading waits until this frame is fully rendered.
		yield return new WaitForEndOfFrame();
		
		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D (width, height, TextureFormat.RGB24, false);
		
		// Read screen contents into the texture
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply ();
		
		byte[] screenshot = tex.EncodeToPNG();
		Object.Destroy(tex);
		
		var wwwForm = new WWWForm();
			wwwForm.AddBinaryData("image", screenshot, ImageName);
			wwwForm.AddField("message", Message);

        Debug.Log ("SavePhoto");
		FB.API("me/photos", HttpMethod.POST, Callback, wwwForm);
	}
}
