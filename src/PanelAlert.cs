/*
 * Modal alert panel. SetMessage picks which buttons appear and then shows the panel; each click
 * handler hides the panel before calling its callback. Callers must assign OnACCEPT before calling
 * SetMessage to get the accept/cancel pair. Cancel and Hide clear OnACCEPT, so the next message
 * falls back to the OK layout.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PanelAlert : MonoBehaviour {

	public Text title;
	public Text message;

	public Action OnOK;
	public Action OnACCEPT;
	public Action OnCANCEL;

	public Button buttonOK;
	public Button buttonACCEPT;
	public Button buttonCANCEL;

	public Sprite girl;
	public Sprite guy;
	public GameObject loading;

	public Image people;

	public void ShowGirl(){
		people.sprite = girl;
	}

	public void ShowGuy(){
		people.sprite = guy;
	}

	public void SetLoading(bool status){
		loading.SetActive (status);
	}

	public void SetMessage(string str, bool statusButtonOK = true){

		// Both buttons are switched off first so an earlier accept/cancel layout does not linger
		// on an OK-only message.
		buttonACCEPT.gameObject.SetActive (false);
		buttonCANCEL.gameObject.SetActive (false);

		if (OnACCEPT != null) {
			
			buttonACCEPT.gameObject.SetActive (true);
			buttonCANCEL.gameObject.SetActive (true);
			buttonOK.gameObject.SetActive (false);
		} else {
			// Passing false shows a message with no buttons at all, which suits pairing it with
			// SetLoading(true).
			buttonOK.gameObject.SetActive (statusButtonOK);
		}

		gameObject.SetActive(true);
		message.text = str;

	}
	
	public void OnClickOK(){
		gameObject.SetActive(false);
		if(OnOK != null)
			OnOK();
	}

	public void OnClickCANCEL(){
		gameObject.SetActive(false);
		// Clearing OnACCEPT here makes the next SetMessage default to OK unless a caller sets
		// OnACCEPT again.
		OnACCEPT = null;
		if(OnCANCEL != null)
			OnCANCEL();
	}

	public void OnClickACCEPT(){
		gameObject.SetActive(false);
		if(OnACCEPT != null)
			OnACCEPT();
	}

	public void Hide(){
		OnACCEPT = null;
		OnCANCEL = null;
		gameObject.SetActive(false);
	}

}
