/*
 * Runs a message dialog offering either one OK button or an Accept/Cancel pair, chosen by whether
 * an accept callback is set. Callers assign callbacks, then call SetMessage, which lays out
 * buttons, sets text and activates the panel one second later. Each click handler hides the panel
 * before running its callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelHelp : MonoBehaviour {

	public Text title;
	public Text message;
	public Image image;
	public System.Action OnOK;
	public System.Action OnACCEPT;
	public System.Action OnCANCEL;
	public Button buttonOK,buttonACCEPT,buttonCANCEL;

	public PanelHelp()
	{
	}

	public void SetMessage(string str ,bool statusButtonOK = true)
	{
		buttonACCEPT.gameObject.SetActive (false);
		buttonCANCEL.gameObject.SetActive (false);

		if (OnACCEPT != null) {
			buttonACCEPT.gameObject.SetActive (true);
			buttonCANCEL.gameObject.SetActive (true);
			buttonOK.gameObject.SetActive (false);

		} else {
			buttonOK.gameObject.SetActive (statusButtonOK);
		}

		message.text = str;
		// Restarting the timer makes repeated calls within a second show the panel once.
		CancelInvoke ("ShowDelay");
		Invoke ("ShowDelay", 1f);

	}
	private void ShowDelay()
	{
		gameObject.SetActive (true);
	}

	public void SetImage(Sprite img )
	{
		image.sprite = img;
	}

	public void OnClickOK ()
	{
		gameObject.SetActive (false);
		if (OnOK != null)
			OnOK ();

	}

	public  void OnClickCANCEL ()
	{
		gameObject.SetActive (false);
		if (OnCANCEL != null)
			OnCANCEL ();
	}

	public void OnClickACCEPT ()
	{
		gameObject.SetActive (false);
		if (OnACCEPT != null)
			OnACCEPT ();
	}

	public void Hide()
	{
		CancelInvoke ("ShowDelay");
		gameObject.SetActive (false);
	}



}
